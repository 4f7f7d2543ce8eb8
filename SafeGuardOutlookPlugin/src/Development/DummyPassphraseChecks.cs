/*
 * Stands in for passphrase checks. Any passphrase of at least four characters passes, and the
 * containment test searches the target for the plain-text form of the SecureString.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using SafeGuard.OutlookPlugin.Passphrase;

namespace SafeGuard.OutlookPlugin.Development
{
    class DummyPassphraseChecks : IPassphraseChecks
    {
        public bool StringContainsPassword(string target, SecureString password)
        {
            string str = ConvertToUnsecureString(password);

            // This is an ordinal, case-sensitive substring test, so an empty password matches any
            // target.
            return target.Contains(str);
        }
        
        public CheckResult CheckRules(SecureString passphrase, string subject, string body, out string message)
        {
            // For example, a three-character passphrase gives TooShort, while four or more give
            // Passed whatever the subject and body.
            if (passphrase.Length < 4)
            {
                message = "Minimum length not reached." +
                          "The password must be at least 4 characters long." +
                          "The passphrase contains a keyboardrow with more than two characters." +
                          "The passphrase must not contain three consecutive characters.";

                return CheckResult.TooShort;
            }

            message = string.Empty;
            return CheckResult.Passed;
        }

        private string ConvertToUnsecureString(SecureString securePassword)
        {
            if (securePassword == null)
            {
                throw new ArgumentNullException("securePassword");
            }

            IntPtr unmanagedString = IntPtr.Zero;

            try
            {
                // Copies the SecureString into unmanaged memory so it can be read into a managed
                // string.
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs even when the copy or the read throws, and zeroes the unmanaged buffer
                // before freeing it.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
