/*
 * Choices for handling internal mail. AlwaysAsk is 0, which is also the value of an unset field.
 */
namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    public enum LANVANIAInternalMailAction
    {
        AlwaysAsk = 0,
        InternalMailEncrypt = 1,
        InternalMailConditional = 2,
        InternalMailPlain = 3
    }
}
