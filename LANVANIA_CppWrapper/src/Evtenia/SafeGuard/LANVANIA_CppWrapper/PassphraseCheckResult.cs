namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    /// <summary>
    /// Outcome of a passphrase check. 0 means Passed, and each value from 1 to 11 names the single
    /// rule that failed.
    /// </summary>
    public enum PassphraseCheckResult
    {
        Passed = 0,
        TooShort = 1,
        TooLong = 2,
        Consecutives = 3,
        Blacklist = 4,
        Username = 5,
        UsernameAffinity = 6,
        MinChars = 7,
        MinNumbers = 8,
        MinSpecialChars = 9,
        SameKeyRows = 10,
        SameKeyColumns = 11
    }
}
