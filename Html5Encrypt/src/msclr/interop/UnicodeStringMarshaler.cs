/*
 * Copies a managed string into unmanaged UTF-16 memory, writes its address into the caller's char*
 * slot, and frees that memory on Dispose.
 */
namespace msclr.interop
{
	using System;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;

	internal class UnicodeStringMarshaler : context_node_base, IDisposable
	{
		private IntPtr _ip;

		/// <summary>
		/// The pointer written to *_to_object stays valid only until this object is disposed.
		/// </summary>
		public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
		{
			this._ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)this._ip.ToPointer();
		}

		private void FreeString()
		{
			// StringToHGlobalUni returns IntPtr.Zero for a null string, so freeing is skipped in
			// that case.
			if (this._ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(this._ip);
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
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
				this.FreeString();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
