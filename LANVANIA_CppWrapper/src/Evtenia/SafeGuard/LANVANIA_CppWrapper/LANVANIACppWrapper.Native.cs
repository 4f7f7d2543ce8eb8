/*
 * One shared wrapper reached through GetInstance. Policy reads, passphrase checks and HTML5
 * encryption go to NativeModule, with passwords first passed through NativeModule.ToPlain. File
 * encryption and ignore rules go to a DriverPort that the constructor creates and DisposeNative
 * releases, and keys come from the CBI key-store calls in ReadKeys. Ignore rules are also kept in
 * two lists, session and persistent, so ClearIgnoreRules can undo them.
 */
namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Pipes;
    using System.Linq;
    using System.Security;
    using System.Text;
    using LANVANIADriver;

    public partial class LANVANIACppWrapper
    {
        private const uint KeyTypeKepler = 2;
        private DriverPort driver;

        private LANVANIACppWrapper()
        {
            this.ignoreRules = new List<string>();
            this.persistentIgnoreRules = new List<string>();
            this.driver = new DriverPort();
        }

        /// <summary>
        /// Created on the first call and returned unchanged by every later one.
        /// </summary>
        public static LANVANIACppWrapper GetInstance()
        {
            if (instance == null)
            {
                instance = new LANVANIACppWrapper();
            }
            return instance;
        }

        private void DisposeManaged()
        {
            this.ignoreRules.Clear();
            this.persistentIgnoreRules.Clear();
            this.DisposeNative();
        }

        private void DisposeNative()
        {
            if (this.driver != null)
            {
                this.driver.Dispose();
                // Nulled so a second dispose does nothing; methods that use the driver afterwards
                // throw NullReferenceException.
                this.driver = null;
            }
        }

        private static string Truncate(string value, int maxLength)
        {
            if (value != null && value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }
            return value;
        }

        public virtual bool IsPluginEnabled()
        {
            return NativeModule.ReadPolicy("OutlookAddinEnabled", 1) != 0;
        }

        public virtual bool IsLocationBasedEncryption()
        {
            return NativeModule.ReadPolicy("LocationBasedEncryption", 0) != 0;
        }

        public virtual string GetInternalMailDomains()
        {
            return NativeModule.ReadPolicy("InternalMailDomains", string.Empty);
        }

        public virtual LANVANIAInternalMailAction GetInternalMailAction()
        {
            // The stored number is cast to the enum without checking that it names a member.
            return (LANVANIAInternalMailAction)NativeModule.ReadPolicy("InternalMailAction", (int)LANVANIAInternalMailAction.AlwaysAsk);
        }

        public virtual bool CheckBodyContainsPassword(string body, SecureString password)
        {
            string plain = NativeModule.ToPlain(password);
            // IndexOf with an empty string returns 0, so without the length check an empty
            // password would always count as found.
            return plain.Length > 0 && body != null && body.IndexOf(plain, StringComparison.Ordinal) >= 0;
        }

        public virtual PassphraseCheckResult CheckPassphraseRules(SecureString password, out string message)
        {
            return NativeModule.CheckPassphrase(NativeModule.ToPlain(password), out message);
        }

        public virtual void HTML5Encrypt(string inPath, string outPath, SecureString password)
        {
            NativeModule.Html5Encrypt(inPath, outPath, NativeModule.ToPlain(password));
        }

        public virtual bool IsHTML5Encrypted(string path)
        {
            return NativeModule.IsHtml5Encrypted(path);
        }

        public virtual List<LANVANIAEncryptionKey> GetAllUserKeys()
        {
            return this.ReadKeys(false, false);
        }

        public virtual LANVANIAEncryptionKey GetKeplerEncryptionKey()
        {
            List<LANVANIAEncryptionKey> keys = this.ReadKeys(true, false);
            // First Kepler key in enumeration order; null if the store can't be opened or has
            // none.
            return keys == null ? null : keys.FirstOrDefault();
        }

        public virtual bool IsKeyringAccessible()
        {
            List<LANVANIAEncryptionKey> keys = this.ReadKeys(true, true);
            // False when the store can't be opened or no key can be fetched.
            return keys != null && keys.Count > 0;
        }

        public virtual void Encrypt(string path, LANVANIAEncryptionKey key)
        {
            this.driver.Encrypt(path, key.Guid);
        }

        public virtual void Decrypt(string path)
        {
            this.driver.Decrypt(path);
        }

        public virtual bool IsEncrypted(string path, out LANVANIAEncryptionKey key)
        {
            string guid = this.driver.GetFileKeyGuid(path);
            key = null;
            if (guid == null)
            {
                return false;
            }
            List<LANVANIAEncryptionKey> keys = this.GetAllUserKeys();
            // GUIDs match case-insensitively; with no match a key holding only the GUID is
            // returned, so a file under a key the user lacks still reports true.
            key = (keys == null ? null : keys.FirstOrDefault(k => string.Equals(k.Guid, guid, StringComparison.OrdinalIgnoreCase)))
                ?? new LANVANIAEncryptionKey { Guid = guid };
            return true;
        }

        public virtual bool IsInApplication(string exePath)
        {
            return this.driver.IsInApp(exePath);
        }

        public virtual void CreateIgnoreRule(string path, bool persist)
        {
            // The driver goes first, so a rule it rejects by throwing is never recorded.
            this.driver.AddIgnoreRule(path, persist);
            (persist ? this.persistentIgnoreRules : this.ignoreRules).Add(path);
        }

        public virtual void ClearIgnoreRules(bool clearPersistent)
        {
            // Without clearPersistent only session rules leave the driver; the lists are emptied
            // only after every removal succeeds.
            foreach (string rule in clearPersistent ? this.ignoreRules.Concat(this.persistentIgnoreRules) : this.ignoreRules)
            {
                this.driver.RemoveIgnoreRule(rule);
            }
            this.ignoreRules.Clear();
            if (clearPersistent)
            {
                this.persistentIgnoreRules.Clear();
            }
        }

        public virtual string GetPluginTempPath()
        {
            return Path.Combine(Path.GetTempPath(), "LANVANIAOutlookPlugin");
        }

        // Sends one event with the four counts over the telemetry service's pipe; without a listener it gives up.
        public virtual void SendUsageData(uint encryptedFiles, uint encryptedHtml5Files, uint decryptedFiles, uint keyMissingFiles)
        {
            // Tab-separated lines between EVENT and END; counts 3, 1, 0, 2 give one M line each,
            // such as M EncryptedFiles 3.
            string message = "EVENT\tOutlookAddinUsage\n" + "M\tEncryptedFiles\t" + encryptedFiles + "\n" + "M\tEncryptedHtml5Files\t" + encryptedHtml5Files
                + "\n" + "M\tDecryptedFiles\t" + decryptedFiles + "\n" + "M\tKeyMissingFiles\t" + keyMissingFiles + "\nEND\n";
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", "SGTelemetry", PipeDirection.Out))
                {
                    // A timeout here, or any write error, ends in the empty catch, so callers
                    // never see a failure.
                    pipe.Connect(1000);
                    byte[] bytes = Encoding.UTF8.GetBytes(message);
                    pipe.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
            }
        }

        // Keys of the user's key store (only the Kepler key when keplerOnly, only keys it hands out when usableOnly),
        // null when the store can't be opened.
        private unsafe List<LANVANIAEncryptionKey> ReadKeys(bool keplerOnly, bool usableOnly)
        {
            List<LANVANIAEncryptionKey> keys = null;
            // Both buffers hold 260 characters, and that size is passed to each CBI call that
            // fills them.
            char* name = stackalloc char[260];
            char* text = stackalloc char[260];
            uint ks, keyType, keyHdl;
            // When initialization fails, null is returned without CBIFinalize; every later path
            // reaches CBIFinalize.
            if (CBIInitialize(null) != 0)
            {
                return null;
            }
            if (CBIKeyStoreOpen("UserKeyStore", 0, &ks) == 0)
            {
                keys = new List<LANVANIAEncryptionKey>();
                fixed (char* wildcard = "*")
                {
                    // The first enumeration call passes 0 and each later one 1; the loop ends at
                    // the first nonzero result.
                    for (uint flags = 0; CBIKeyStoreEnumKey(ks, flags, wildcard, name, 260) == 0; flags = 1)
                    {
                        string keyName = new string(name);
                        // A key is skipped when its name lookup fails, when keplerOnly and its
                        // type isn't KeyTypeKepler, or when usableOnly and CBIKeyStoreGetKey
                        // fails.
                        if (CBIKeyStoreGetKeyName(ks, name, text, 260, &keyType) != 0 || (keplerOnly && keyType != KeyTypeKepler)
                            || (usableOnly && CBIKeyStoreGetKey(ks, keyName, &keyHdl) != 0))
                        {
                            continue;
                        }
                        // Copied now because the GUID call below writes into the same text buffer.
                        string displayName = new string(text);
                        if (CBIKeyStoreGetKeyGUID(ks, keyName, text, 260) == 0)
                        {
                            // Keys whose GUID can't be read are left out.
                            keys.Add(new LANVANIAEncryptionKey { Guid = new string(text), Name = displayName });
                        }
                    }
                }
                CBIKeyStoreClose(ks, 0);
            }
            CBIFinalize();
            return keys;
        }
    }
}
