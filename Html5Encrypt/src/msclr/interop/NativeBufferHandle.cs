/*
 * Holds a native buffer pointer and releases it through Module1.DeleteArray when disposed.
 */
namespace msclr.interop
{
	using System;
	using System.Runtime.ExceptionServices;

	internal class NativeBufferHandle : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void FreeBuffer()
		{
			Module1.DeleteArray((void*)this._ptr);
		}

		/// <summary>
		/// Both branches hand _ptr to Module1.DeleteArray, either directly or through FreeBuffer.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose(bool disposing)
		{
			if (disposing)
			{
				Module1.DeleteArray((void*)this._ptr);
			}
			else
			{
				this.FreeBuffer();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// Disposal has already released the buffer, so finalization is skipped.
			GC.SuppressFinalize(this);
		}
	}
}
