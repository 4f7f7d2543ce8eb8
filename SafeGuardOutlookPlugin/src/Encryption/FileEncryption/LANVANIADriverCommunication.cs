/*
 * Provides one cached IDriverCommunication and a managed key type, and adapts the
 * LANVANIACppWrapper singleton to that interface by converting between its key type and
 * EncryptionKey. GetDriverCommunication creates the instance on first use: from the
 * CreateDriverCommunication delegate when one is set, otherwise as LANVANIADriverCommunication.
 * Setting the delegate or calling Cleanup disposes the current instance, so the next call creates
 * a fresh one. Disposing the adapter calls the wrapper's static Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtenia.SafeGuard.LANVANIA_CppWrapper;

namespace SafeGuard.OutlookPlugin.Encryption.FileEncryption
{
    public class DriverCommunicationFactory
    {
        private static CreateDriverCommunicationDelegate createDriverCommunication;
        private static IDriverCommunication driverCommunicationInstance;

        /// <summary>
        /// Setting a delegate first disposes any existing instance so that the new delegate takes
        /// effect on the next GetDriverCommunication call. The getter is private, so only this
        /// class reads it.
        /// </summary>
        public static CreateDriverCommunicationDelegate CreateDriverCommunication
        {
            private get
            {
                return createDriverCommunication;
            }
            set
            {
                Cleanup();
                createDriverCommunication = value;
            }
        }

        /// <summary>
        /// Returns the cached instance, creating it on the first call or after Cleanup.
        /// </summary>
        public static IDriverCommunication GetDriverCommunication()
        {
            if (driverCommunicationInstance == null)
            {
                if (CreateDriverCommunication == null)
                {
                    driverCommunicationInstance = new LANVANIADriverCommunication();
                }
                else
                {
                    driverCommunicationInstance = CreateDriverCommunication();
                }
            }

            return driverCommunicationInstance;
        }

        public static void Cleanup()
        {
            if (driverCommunicationInstance != null)
            {
                driverCommunicationInstance.Dispose();
            }

            driverCommunicationInstance = null;
        }
    }

    /// <summary>
    /// Two keys are equal when their Guids match, whatever their Names. The keys.Contains check in
    /// Prepare relies on this.
    /// </summary>
    public class EncryptionKey
    {
        public string Guid { get; set; }
        public string Name { get; set; }

        protected bool Equals(EncryptionKey other)
        {
            return other != null && string.Equals(Guid, other.Guid);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EncryptionKey);
        }

        public override int GetHashCode()
        {
            // Hashes the Guid only, to stay consistent with Equals. A null Guid hashes to 0.
            return (Guid != null ? Guid.GetHashCode() : 0)*397;
        }

        public override string ToString()
        {
            return "EncryptionKey: " + Guid + "/" + Name;
        }
    }

    public class LANVANIADriverCommunication : IDriverCommunication
    {
        public void Decrypt(string path)
        {
            LANVANIACppWrapper.GetInstance().Decrypt(path);
        }

        public EncryptionKey GetKeplerEncryptionKey()
        {
            LANVANIAEncryptionKey lanvaniaKey = LANVANIACppWrapper.GetInstance().GetKeplerEncryptionKey();
            if (lanvaniaKey == null)
            {
                return null;
            }

            return new EncryptionKey
            {
                Guid = lanvaniaKey.Guid,
                Name = lanvaniaKey.Name
            };
        }

        /// <summary>
        /// Converts each wrapper key into an EncryptionKey and materializes the result with ToList.
        /// A null from the wrapper is passed on, and Prepare then marks every driver-encrypted
        /// attachment as unknown-key.
        /// </summary>
        public IEnumerable<EncryptionKey> GetAllUserKeys()
        {
            IEnumerable<LANVANIAEncryptionKey> lanvaniaKeys = LANVANIACppWrapper.GetInstance().GetAllUserKeys();
            if (lanvaniaKeys == null)
            {
                return null;
            }

            return lanvaniaKeys.Select(sgnkey => new EncryptionKey
            {
                Guid = sgnkey.Guid,
                Name = sgnkey.Name
            }).ToList();
        }

        public void Encrypt(string path, EncryptionKey key)
        {
            LANVANIACppWrapper LANVANIAWrapper = LANVANIACppWrapper.GetInstance();
            var lanvaniaKey = new LANVANIAEncryptionKey
            {
                Guid = key.Guid,
                Name = key.Name
            };
            LANVANIAWrapper.Encrypt(path, lanvaniaKey);
        }

        /// <summary>
        /// key is set only when the wrapper returns true and supplies a key. A true result without
        /// a key yields null, which matches no listed key in Prepare, so that attachment is marked
        /// unknown-key.
        /// </summary>
        public bool IsEncrypted(string path, out EncryptionKey key)
        {
            LANVANIAEncryptionKey lanvaniaKey;

            bool result = LANVANIACppWrapper.GetInstance().IsEncrypted(path, out lanvaniaKey);
            if (result && lanvaniaKey != null)
            {
                key = new EncryptionKey
                {
                    Guid = lanvaniaKey.Guid,
                    Name = lanvaniaKey.Name
                };
                return result;
            }

            key = null;
            return result;
        }

        /// <summary>
        /// Returns false without asking the wrapper when no current encryption key exists;
        /// otherwise the wrapper decides.
        /// </summary>
        public bool IsKeyringAccessible()
        {
            LANVANIACppWrapper LANVANIAWrapper = LANVANIACppWrapper.GetInstance();
            if (GetKeplerEncryptionKey() == null)
            {
                return false;
            }

            return LANVANIAWrapper.IsKeyringAccessible();
        }

        public bool IsApplicationInApp(string path)
        {
            return LANVANIACppWrapper.GetInstance().IsInApplication(path);
        }

        public void CreateIgnoreRule(string path, bool persist = false)
        {
            LANVANIACppWrapper.GetInstance().CreateIgnoreRule(path, persist);
        }

        public void ClearIgnoreRules(bool clearPersistent = false)
        {
            LANVANIACppWrapper.GetInstance().ClearIgnoreRules(clearPersistent);
        }

        public string GetPluginTempPath()
        {
            return LANVANIACppWrapper.GetInstance().GetPluginTempPath();
        }

        public void LogSentMail(string sender, string to, string subject, string attachments, string encType)
        {
            LANVANIACppWrapper.GetInstance().LogSentMail(sender, to, subject, attachments, encType);
        }

        public void SendUsageData(uint encryptedFiles, uint encryptedHtml5Files, uint decryptedFiles, uint keyMissingFiles)
        {
            LANVANIACppWrapper.GetInstance().SendUsageData(encryptedFiles, encryptedHtml5Files, decryptedFiles, keyMissingFiles);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls the wrapper's static Cleanup only when disposing is true, that is, from Dispose()
        /// and not from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                LANVANIACppWrapper.Cleanup();
            }
        }
    }
}
