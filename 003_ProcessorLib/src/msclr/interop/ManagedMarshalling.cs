/*
 * Handles disposal of temporary native buffers made when passing strings to native code.
 * marshal_context collects objects in _clean_up_list and, when disposed, disposes each one that
 * implements IDisposable. Each node class owns one native buffer and frees it in Release. None of
 * these classes defines a finalizer, so buffers are released only through Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    class context_node_base
    {
        public static bool _Needs_Context = true;
    }

    class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void CleanUp()
        {
            // Nodes are disposed in list order, and entries that do not implement IDisposable are
            // skipped.
            foreach (object node in _clean_up_list)
            {
                IDisposable disposable = node as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Cleanup runs only on the disposing path.
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Holds a native narrow-char buffer, freed through Module1.FreeCharBuffer when disposed.
    /// </summary>
    unsafe class context_node_char : context_node_base, IDisposable
    {
        private sbyte* _ptr;

        private void Release()
        {
            Module1.FreeCharBuffer(_ptr);
        }

        protected virtual void Dispose(bool disposing)
        {
            Release();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    unsafe class context_node_wchar : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public context_node_wchar(char** _to_object, string _from_object)
        {
            // Copies the string into unmanaged memory as UTF-16 and writes the buffer address into
            // the caller's pointer. The address stays valid until this node is disposed. A null
            // string yields a zero address.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void Release()
        {
            // Skips the zero pointer that a null source string produces.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            Release();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
