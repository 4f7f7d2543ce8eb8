/*
 * Declares the contract for talking to the encryption driver. It encrypts and decrypts files in
 * place by path with an EncryptionKey, and tells whether a file is encrypted and under which key.
 * It also manages ignore rules and reports sent mail and usage counts. Implementations are
 * disposable and are made through CreateDriverCommunicationDelegate.
 */
using System;
using System.Collections.Generic;

namespace SafeGuard.OutlookPlugin.Encryption.FileEncryption
{
    public delegate IDriverCommunication CreateDriverCommunicationDelegate();

    public interface IDriverCommunication : IDisposable
    {
        void Decrypt(string path);
        EncryptionKey GetKeplerEncryptionKey();
        IEnumerable<EncryptionKey> GetAllUserKeys();
        void Encrypt(string path, EncryptionKey key);
        bool IsEncrypted(string path, out EncryptionKey key);
        bool IsKeyringAccessible();
        bool IsApplicationInApp(string path);
        void CreateIgnoreRule(string path, bool persist = false);
        void ClearIgnoreRules(bool clearPersistent = false);
        string GetPluginTempPath();
        void LogSentMail(string sender, string to, string subject, string attachments, string encType);
        void SendUsageData(UInt32 encryptedFiles, UInt32 encryptedHtml5Files, UInt32 decryptedFiles, UInt32 keyMissingFiles);
    }
}
