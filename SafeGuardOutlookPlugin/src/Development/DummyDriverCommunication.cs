/*
 * Stands in for driver communication with fixed answers that have no side effects. Encryption,
 * decryption, ignore rules, mail logging and usage data do nothing, and every key returned is the
 * same Kepler key. A file counts as encrypted only by its .enc extension. The in-app and keyring
 * answers come from the constructor flags.
 */
using SafeGuard.OutlookPlugin.Encryption.FileEncryption;
using System;
using System.Collections.Generic;

namespace SafeGuard.OutlookPlugin.Development
{
    public class DummyDriverCommunication : IDriverCommunication, IDisposable
    {
        private readonly bool isInApp;
        private readonly bool isKeyringAccessible;

        /// <summary>
        /// By default the keyring is accessible and the application is not in-app.
        /// </summary>
        public DummyDriverCommunication()
        {
            isInApp = false;
            isKeyringAccessible = true;
        }

        public DummyDriverCommunication(bool inApp, bool keyringAccessible)
        {
            isInApp = inApp;
            isKeyringAccessible = keyringAccessible;
        }

        public void Decrypt(string path)
        {
        }

        public EncryptionKey GetKeplerEncryptionKey()
        {
            return new EncryptionKey
            {
                Guid = "KEPLER_GUID",
                Name = "Kepler"
            };
        }

        public IEnumerable<EncryptionKey> GetAllUserKeys()
        {
            return new List<EncryptionKey>
            {
                new EncryptionKey
                {
                    Guid = "KEPLER_GUID",
                    Name = "Kepler"
                }
            };
        }

        public void Encrypt(string path, EncryptionKey key)
        {
        }

        public bool IsEncrypted(string path, out EncryptionKey key)
        {
            // For example, report.docx.enc is reported as encrypted with the Kepler key, while
            // report.docx gives false and a null key. The test is case-sensitive, so .ENC does not
            // match.
            if (path.EndsWith(".enc"))
            {
                key = new EncryptionKey
                {
                    Guid = "KEPLER_GUID",
                    Name = "Kepler"
                };
                return true;
            }
            key = null;
            return false;
        }

        public bool IsKeyringAccessible()
        {
            return isKeyringAccessible;
        }

        public bool IsApplicationInApp(string path)
        {
            // The path is ignored, so every application gets the same constructor flag.
            return isInApp;
        }

        public void CreateIgnoreRule(string path, bool persist)
        {
        }

        public void ClearIgnoreRules(bool clearAll)
        {
        }

        public string GetPluginTempPath()
        {
            return string.Empty;
        }

        public void LogSentMail(string sender, string to, string subject, string attachments, string encType)
        {
        }

        public void SendUsageData(uint encryptedFiles, uint encryptedHtml5Files, uint decryptedFiles, uint keyMissingFiles)
        {
        }

        public void Dispose()
        {
        }
    }
}
