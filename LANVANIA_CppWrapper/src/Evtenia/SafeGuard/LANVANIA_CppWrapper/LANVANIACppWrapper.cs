/*
 * Declares the native entry points in sgmcbin.dll for initialization, finalization and key-store
 * access, writes a record of each sent mail to the log, and reports a file-size limit taken from
 * NativeModule. A single static instance can be released through Cleanup. Dispose and the
 * finalizer both go through Dispose(bool), which picks either the managed or the native release
 * path.
 */
namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    using Evtenia;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using Raldafen.SafeGuard.SGM_LogDotNet;

    public partial class LANVANIACppWrapper : IDisposable
    {
        /// <summary>
        /// Shared by the whole process. Cleanup disposes it and sets it back to null, so a second
        /// Cleanup call does nothing.
        /// </summary>
        private static LANVANIACppWrapper instance = null;
        private List<string> ignoreRules;
        private List<string> persistentIgnoreRules;

        /// <summary>
        /// CharSet.Unicode marshals the string parameters as UTF-16. The char* parameters are raw
        /// buffers that the caller must pin or allocate.
        /// </summary>
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIInitialize(void* initParams);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIFinalize();
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern uint CBIKeyStoreClose(uint keyStoreHdl, int fClearKeys);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreEnumKey(uint ksHdl, uint flags, char* keyWildcard, char* keyName, uint length);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreGetKey(uint keyStoreHdl, string strKeyName, uint* pKeyHdl);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreGetKeyGUID(uint keyStoreHdl, string strKeyName, char* keyGUID, uint length);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreGetKeyName(uint keyStoreHdl, char* strKeyName, char* keyName, uint length, uint* keyType);
        [DllImport("sgmcbin.dll", CharSet=CharSet.Unicode)]
        private static extern unsafe uint CBIKeyStoreOpen(string strStoreName, uint cryptoHdlCert, uint* pKeyStoreHdl);

        /// <summary>
        /// Not thread-safe. Two concurrent callers could both see a non-null instance and dispose
        /// it twice.
        /// </summary>
        public static void Cleanup()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        public virtual void LogSentMail(string sender, string to, string subject, string attachments, string encType)
        {
            // Each call creates, opens, closes and uninitializes its own log object, so no log
            // state is kept between mails.
            SGM_LogDotNet logNet = new SGM_LogDotNet();
            logNet.InitializeLog();
            logNet.OpenLog();
            // Truncate runs before SecurityElement.Escape, so an escaped value can end up longer
            // than the number passed here. Each '&' becomes '&amp;', which adds four characters.
            sender = Truncate(sender, 299);
            to = Truncate(to, 299);
            subject = Truncate(subject, 260);
            attachments = Truncate(attachments, 299);
            // Escape replaces <, >, &, " and ' with XML entities. encType is escaped but never
            // passed through Truncate.
            sender = SecurityElement.Escape(sender);
            to = SecurityElement.Escape(to);
            subject = SecurityElement.Escape(subject);
            attachments = SecurityElement.Escape(attachments);
            encType = SecurityElement.Escape(encType);
            // Three log entries are written for every mail, with three, four and five arguments.
            // Only the last one includes the recipients.
            logNet.LogMessage(0x5dc, "SGMailPlugin", new object[] { sender, subject, encType });
            logNet.LogMessage(0x5e3, "SGMailPlugin", new object[] { sender, subject, attachments, encType });
            logNet.LogMessage(0x5e4, "SGMailPlugin", new object[] { sender, to, subject, attachments, encType });
            // Closing happens before uninitializing, the reverse of the setup order above.
            logNet.CloseLog();
            logNet.UnInitializeLog();
        }

        /// <summary>
        /// When disposing is true, only DisposeManaged runs. When it is false, which is the
        /// finalizer's call, only DisposeNative runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeManaged();
            }
            else
            {
                this.DisposeNative();
            }
        }

        /// <summary>
        /// SuppressFinalize stops the finalizer's Dispose(false) path from running after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LANVANIACppWrapper()
        {
            this.Dispose(false);
        }

        public virtual int GetHtml5FileSizeLimit()
        {
            return NativeModule.Html5FileSizeLimit;
        }
    }
}
