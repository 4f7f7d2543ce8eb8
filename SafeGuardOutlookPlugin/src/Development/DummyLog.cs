/*
 * Logs a sent mail as telemetry only. Recipients and attachments are formatted through LANVANIALog
 * and the results are discarded. Then the count of attachments for each encryption status is sent.
 */
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Logging;
using SafeGuard.OutlookPlugin.Telemetry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafeGuard.OutlookPlugin.Development
{
    class DummyLog : ILog
    {
        public void LogSentMail(ContactInfo sender, List<ContactInfo> to, List<ContactInfo> cc, List<ContactInfo> bcc, string subject, List<AttachmentInfo> attachments, EncryptionStatus encryptionStatus)
        {
            LANVANIALog.FormatRecipients(to, cc, bcc);
            LANVANIALog.FormatAttachments(attachments);
            // Counts are passed in this order: LANVANIA-encrypted, self-encrypted, plain, unknown.
            // Send receives them as encrypted, HTML5, decrypted and key-missing.
            TelemetryFactory.GetTelemetry().Send((uint)attachments.Count(info => info.Status == EncryptionStatus.LANVANIAEncrypted), (uint)attachments.Count(info => info.Status == EncryptionStatus.SelfEncrypted),
                (uint)attachments.Count(info => info.Status == EncryptionStatus.Plain), (uint)attachments.Count(info => info.Status == EncryptionStatus.LANVANIAEncryptedUnknown));

        }
    }
}
