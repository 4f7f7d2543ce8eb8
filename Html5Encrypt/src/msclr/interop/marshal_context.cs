/*
 * Owns a list of helper objects and disposes them together when it is disposed.
 */
namespace msclr.interop
{
	using System;
	using System.Collections.Generic;

	internal class marshal_context : IDisposable
	{
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		/// <summary>
		/// Walks the list in insertion order and disposes each entry that implements IDisposable.
		/// Other entries are skipped.
		/// </summary>
		private void CleanUp()
		{
			LinkedList<object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					IDisposable disposable = enumerator.Current as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				while (enumerator.MoveNext());
			}
		}

		/// <summary>
		/// Entries are disposed only on explicit disposal, not on the finalizer path.
		/// </summary>
		protected virtual void Dispose(bool disposing)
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
	}
}
