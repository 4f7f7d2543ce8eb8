/*
 * Contract for HTML5 protection: Encrypt writes a protected copy of inputPath to outputPath under
 * a SecureString password.
 */
using System.Security;

namespace SafeGuard.OutlookPlugin.Encryption.HTML5
{
    public delegate IHtml5Wrapper CreateHtml5WrapperDelegate();

    public interface IHtml5Wrapper
    {
        void Encrypt(string inputPath, string outputPath, SecureString password);
        bool IsEncrypted(string path);
        int GetHtml5FileSizeLimit();
    }
}
