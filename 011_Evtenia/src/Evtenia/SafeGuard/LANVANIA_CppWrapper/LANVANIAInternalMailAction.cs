namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    public enum LANVANIAInternalMailAction
    {
        AlwaysAsk = 0,
        NextGenDP = 1,
        Unchanged = 2,
        Plain = 3
    }
}
