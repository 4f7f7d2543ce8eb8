/*
 * Stands in for HTML5 encryption. Encrypt copies the input unchanged and ignores the password, no
 * file is reported as encrypted, and the size limit is a fixed 50.
 */
using SafeGuard.OutlookPlugin.Encryption.HTML5;
using System.IO;
using System.Security;

namespace SafeGuard.OutlookPlugin.Development
{
    public class DummyHtml5Wrapper : IHtml5Wrapper
    {
        public void Encrypt(string inputPath, string outputPath, SecureString password)
        {
            // Simply copy the input
            File.Copy(inputPath, outputPath);
        }

        public bool IsEncrypted(string path)
        {
            return false;
        }

        public int GetHtml5FileSizeLimit()
        {
            return 50;
        }
    }
}
