/*
 * Specializes ManagementWrapper for Win32_Tpm instances in the namespace given by WmiPath, and
 * adds a release hook and a string-to-SecureString helper.
 */
using System.Management;
using System.Security;
using System.Runtime.ExceptionServices;

sealed class TpmWrapper : ManagementWrapper {
  public TpmWrapper(ManagementObject managementObject) : base(managementObject) {
  }
  void OnRelease() {
  }

  SecureString ToSecureString(string text) {
    int index;
    SecureString secure = new SecureString();
    index = 0;
    // An empty string gives an empty SecureString, and a null text throws when Length is read.
    if (0 < text.Length) {
      do {
        secure.AppendChar(text[index]);
        index = index + 1;
      } while (index < text.Length);
    }
    return secure;
  }

  [HandleProcessCorruptedStateExceptions]
  protected sealed override void Release(bool disposing) {
    if (disposing) {
      try {
        // The base release runs in finally, so the ManagementObject is disposed even if OnRelease
        // throws.
        this.OnRelease();
      } finally {
        base.Release(true);
      }
    } else {
      base.Release(false);
    }
  }
  public static string WmiPath = "\\root\\cimv2\\Security\\MicrosoftTpm:Win32_Tpm";
}
