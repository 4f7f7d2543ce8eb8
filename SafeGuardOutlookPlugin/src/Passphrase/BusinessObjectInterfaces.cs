/*
 * Contract for passphrase checks against the rules and against the mail's subject and body.
 * CheckRules reports its outcome as a CheckResult, with a text through its out message.
 */
using System.Security;

namespace SafeGuard.OutlookPlugin.Passphrase
{
    internal enum CheckResult
    {
        Passed, TooShort, TooLong, Consecutives, Blacklist, Username, UsernameAffinity, Chars, Numbers, SpecialChars, KeyRows,
        KeyColumns, SubjectContainsPassword, BodyContainsPassword
    }

    delegate IPassphraseChecks CreatePassphraseChecksDelegate();

    interface IPassphraseChecks 
    {
        bool StringContainsPassword(string body, SecureString password);
        CheckResult CheckRules(SecureString passphrase, string subject, string body, out string message);
    }
}
