/*
 * Lists the encryption states that a mail or attachment can be classified into.
 */
namespace SafeGuard.OutlookPlugin
{
    public enum EncryptionStatus
    {
        Plain,
        SelfEncrypted,
        LANVANIAEncrypted,
        LANVANIAEncryptedUnknown,
        Invalid,
        Unchanged
    }
}
