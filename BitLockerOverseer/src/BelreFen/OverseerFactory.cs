/*
 * Creates one BitLockerOverseer.Overseer per factory on first use and returns it through all three
 * interface properties. A ReaderWriterLock guards creation, and only a null field upgrades to the
 * writer lock.
 */
#define DEBUG
using System.Management;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Diagnostics;
using Microsoft.Win32;
namespace BelreFen
{
  public sealed
  class OverseerFactory
  {
    public
      IConfigure Configure { get { return Instance; } }
    public
      IInfo Information { get { return Instance; } }
    public
      IRestore Restore { get { return Instance; } }
    private
    readonly System.Threading.ReaderWriterLock m_Lock =
             new System.Threading.ReaderWriterLock();
    private
    BitLockerOverseer.Overseer m_gpBitLocker;
    private
    BitLockerOverseer.Overseer Instance
    {
      get
      {
        m_Lock.AcquireReaderLock(System.Threading.Timeout.Infinite);
        try
        {
          if(m_gpBitLocker == null)
          {
            // Upgrading can let another writer in first, so the field is checked again below.
            var iCookie = m_Lock.UpgradeToWriterLock(System.Threading.Timeout.Infinite);
            if(m_gpBitLocker == null)
            {
              m_gpBitLocker = new BitLockerOverseer.Overseer();
            }
            // Back to a reader lock, which the finally block releases.
            m_Lock.DowngradeFromWriterLock(ref iCookie);
          }
          System.Diagnostics.Debug.Assert(m_gpBitLocker != null);
          return m_gpBitLocker;
        }finally
        {
          m_Lock.ReleaseLock();
        }
      }
    }
  }
}
