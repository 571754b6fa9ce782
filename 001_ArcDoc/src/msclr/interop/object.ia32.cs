/*
 * Gathers objects whose lifetime is tied to a single scope. When the context is disposed, it
 * disposes those entries that implement IDisposable, walking the list from first to last.
 */
using msclr;
namespace msclr.interop
{
    internal class marshal_context : System.IDisposable
    {
        internal readonly System.Collections.Generic.LinkedList<object>    _clean_up_list = new System.Collections.Generic.LinkedList<object>();

        protected virtual void Dispose( bool disposing )
        {
            // Cleanup happens only on an explicit Dispose; the class has no finalizer, so a
            // context that is never disposed releases nothing.
            if (disposing)
                this._cleanup_native_memory(  );
        }

        public void Dispose(  )
        {
            this.Dispose( true );
            System.GC.SuppressFinalize( this );
            return;
        }

        private void _cleanup_native_memory(  )
        {
            System.Collections.Generic.LinkedList<object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();
            // Entries that do not implement IDisposable are skipped. The list is not cleared
            // afterwards, so calling Dispose again disposes every entry a second time.
            if (enumerator.MoveNext())
            {
                do
                {
                    object current = enumerator.Current;
                    System.IDisposable disposable = current as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose(  );
                    }
                }
                while (enumerator.MoveNext());
            }
        }

        // default constructor
        public marshal_context(  )
        {
        }

        public class ContextMarker
        {
            public ContextMarker(  )
            {
            }
        }
    }
}
