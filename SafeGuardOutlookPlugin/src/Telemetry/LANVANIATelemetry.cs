/*
 * Sends usage counts of encrypted, HTML5-encrypted, decrypted and key-missing files through the
 * driver communication object, and skips the call entirely when all four counts are zero.
 */
using System.Diagnostics.CodeAnalysis;

using SafeGuard.OutlookPlugin.Encryption.FileEncryption;

namespace SafeGuard.OutlookPlugin.Telemetry
{
  class LANVANIATelemetry : ITelemetry
  {
    public void Send(uint encryptedFiles, uint encryptedHTML5Files, uint decryptedFiles, uint keyMissingFiles)
    {
      if (encryptedFiles == 0 && decryptedFiles == 0 && encryptedHTML5Files == 0 && keyMissingFiles == 0)
        return;

      DriverCommunicationFactory.GetDriverCommunication().SendUsageData(encryptedFiles, encryptedHTML5Files, decryptedFiles, keyMissingFiles);
    }
  }
}
