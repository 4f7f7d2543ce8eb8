/*
 * Rebuilds three wrapper collections from a source ICollection. Each Populate method clears its
 * own list, then wraps every source element in order: WMI ManagementObject instances become
 * WMIBitLockerProxy objects, and proxies become read-only or read-write BitLocker volume objects.
 * The volume collections need sources whose elements are already proxies.
 */
using System;
using System.Collections;
using System.Management;
using BitLockerOverseer;
using BelreFen;

namespace WmiHermes
{
	internal partial class BitLockerProxyCollection : IEnumerable, IDisposable
    {
        public void PopulateProxies(ICollection gpSourceCollection)
        {
            Clear();
            // A null source adds nothing after Clear and raises no error.
            if (gpSourceCollection != null)
            {
                IEnumerator oEnumerater = gpSourceCollection.GetEnumerator();
                // Calling MoveNext before the do/while means an empty source adds nothing.
                if (oEnumerater.MoveNext())
                {
                    do
                    {
                        // An element that is not a ManagementObject throws InvalidCastException,
                        // and the wrappers added before it stay in the list.
                        m_Collection.Add(new WMIBitLockerProxy((ManagementObject)oEnumerater.Current));
                    }
                    while (oEnumerater.MoveNext() == true);
                }
                // Runs only in Debug builds and confirms one wrapper per source element.
                System.Diagnostics.Debug.Assert(m_Collection.Count == gpSourceCollection.Count);
            }
        }
    }
	internal partial class ReadOnlyVolumeCollection : IEnumerable, IDisposable
    {
        public void PopulateReadOnlyVolumes(ICollection gpSourceCollection)
        {
            Clear();
            if (gpSourceCollection != null)
            {
                IEnumerator oEnumerater = gpSourceCollection.GetEnumerator();
                if (oEnumerater.MoveNext())
                {
                    do
                    {
                        // Each element must be a WMIBitLockerProxy or the cast throws.
                        m_Collection.Add(new BitLockerReadOnlyVolume((WMIBitLockerProxy)oEnumerater.Current));
                    }
                    while (oEnumerater.MoveNext() == true);
                }
                System.Diagnostics.Debug.Assert(m_Collection.Count == gpSourceCollection.Count);
            }
        }
    }
	internal partial class ReadWriteVolumeCollection : IEnumerable, IDisposable
    {
        public void PopulateReadWriteVolumes(ICollection gpSourceCollection)
        {
            Clear();
            if (gpSourceCollection != null)
            {
                IEnumerator oEnumerater = gpSourceCollection.GetEnumerator();
                if (oEnumerater.MoveNext())
                {
                    do
                    {
                        // Same cast rule as the read-only collection; only the wrapper type
                        // differs.
                        m_Collection.Add(new BitLockerReadWriteVolume((WMIBitLockerProxy)oEnumerater.Current));
                    }
                    while (oEnumerater.MoveNext() == true);
                }
                System.Diagnostics.Debug.Assert(m_Collection.Count == gpSourceCollection.Count);
            }
        }
    }
}
