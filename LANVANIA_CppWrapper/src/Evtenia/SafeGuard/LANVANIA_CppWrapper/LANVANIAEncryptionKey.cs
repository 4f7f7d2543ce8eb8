/*
 * Holds a key's GUID and name as public string fields, which stay null until they are assigned.
 */
namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    public class LANVANIAEncryptionKey
    {
        public string Guid;
        public string Name;

        public LANVANIAEncryptionKey()
        {
        }
    }
}
