namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    public enum PassphraseCheckResult
    {
        Passed = 0,
        TooShort = 1,
        TooLong = 2,
        Consecutives = 3,
        Blacklist = 4,
        Username = 5,
        UsernameAffinity = 6,
        Chars = 7,
        Numbers = 8,
        SpecialChars = 9,
        KeyRows = 10,
        KeyColumns = 11
    }
}
