/*
 * Collects unmanaged pointers and frees each with Marshal.FreeHGlobal on Dispose or
 * FreeUnmanagedExplicitly, so they must come from Marshal.AllocHGlobal. The list is then cleared,
 * so a repeat call frees nothing twice.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Raldafen.SafeGuard.SGM_CBIWrapper
{
    public class AutoDeletion : IDisposable
    {
        private ArrayList m_list;

        public AutoDeletion()
        {
            m_list = new ArrayList();
        }

        public void Add(IntPtr ptr)
        {

            // Stored as a long in the ArrayList and rebuilt as an IntPtr before freeing.
            m_list.Add(ptr.ToInt64());
        }

        public void FreeUnmanagedExplicitly()
        {
            for (int nCounter = 0; nCounter < m_list.Count; nCounter++)
            {
                IntPtr ptr = new IntPtr((long)m_list[nCounter]);

                Marshal.FreeHGlobal(ptr);
            }
            m_list.Clear();
        }

        /// <summary>
        /// With disposing false, nothing is freed.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                FreeUnmanagedExplicitly();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
