/*
 * Helpers that own unmanaged memory used in marshalling. marshal_context keeps a list of objects
 * and disposes every IDisposable one among them when it is itself disposed. UnmanagedString copies
 * a managed string into HGlobal memory and writes the pointer to a slot the caller provides.
 * NativeBuffer frees its pointer through NativeModule.DeleteArray. Both of these last two free
 * their memory either in Dispose or, if it was never called, in their finalizer.
 */
namespace msclr.interop
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// CleanUp disposes these objects in list order and skips any that are not IDisposable. The
        /// list itself is not cleared.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        { }

        /// <summary>
        /// Dispose(false) does nothing, because objects in the list release themselves through
        /// their own finalizers.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.CleanUp();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void CleanUp()
        {
            LinkedList<object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();
            // An empty list makes the first MoveNext return false, so nothing is disposed.
            if (enumerator.MoveNext())
            {
                do
                {
                    IDisposable current = enumerator.Current as IDisposable;
                    if (current != null)
                    {
                        current.Dispose();
                    }
                }
                while (enumerator.MoveNext());
            }
        }
    }

    internal class NativeBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        ~NativeBuffer()
        {
            this.ReleaseBuffer();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                NativeModule.DeleteArray((void*)_ptr);
            }
            else
            {
                this.ReleaseBuffer();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose the finalizer is suppressed, so DeleteArray runs once for
            // that path.
            GC.SuppressFinalize(this);
        }

        private unsafe void ReleaseBuffer()
        {
            NativeModule.DeleteArray((void*)_ptr);
        }
    }

    internal class UnmanagedString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        /// <summary>
        /// StringToHGlobalUni copies the string as UTF-16 with a terminating null. For a null
        /// string it returns IntPtr.Zero, so *_to_object becomes null and both free paths skip the
        /// free. The pointer written out is valid only until this object is disposed or finalized.
        /// </summary>
        public unsafe UnmanagedString(char** _to_object, string _from_object)
        {
            this._ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)this._ip.ToPointer();
        }

        ~UnmanagedString()
        {
            this.ReleaseString();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (this._ip != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(this._ip);
                }
            }
            else
            {
                this.ReleaseString();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The zero check covers a null source string, which never allocated any memory.
        /// </summary>
        private void ReleaseString()
        {
            if (this._ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this._ip);
            }
        }
    }
}
