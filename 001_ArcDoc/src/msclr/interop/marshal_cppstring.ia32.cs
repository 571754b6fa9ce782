/*
 * Copies a managed string into unmanaged memory as null-terminated UTF-16 and hands the pointer
 * back through the caller's char**. Dispose releases that memory with FreeHGlobal.
 */
using System.Runtime.InteropServices;
using msclr;
namespace msclr.interop
{
    internal unsafe class UnicodeStringHandle : msclr.interop.context_node_base, System.IDisposable
    {
        private System.IntPtr _ip;

        public UnicodeStringHandle( char** _to_object, string _from_object)
        {
            // A null string gives IntPtr.Zero, so the caller receives a null pointer and Dispose
            // has nothing to free.
            this._ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni( _from_object );
            *_to_object = (char*)this._ip.ToPointer();
        }

        protected virtual void Dispose( bool disposing )
        {
            this._free_lparam(  );
        }

        public void Dispose(  )
        {
            this.Dispose( true );
            System.GC.SuppressFinalize( this );
            return;
        }

        private void _free_lparam(  )
        {
            // Zero means nothing was allocated, so the free is skipped.
            if (this._ip != System.IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.FreeHGlobal( this._ip );
        }
    }
}
