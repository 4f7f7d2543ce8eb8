/*
 * Contract for recording one sent mail in a single call: the sender, the To, CC and BCC contacts,
 * the subject, the attachments and the resulting EncryptionStatus.
 */
using System.Collections.Generic;
using SafeGuard.OutlookPlugin.DataTypes;

namespace SafeGuard.OutlookPlugin.Logging
{
    delegate ILog CreateLogDelegate();

    interface ILog
    {
        void LogSentMail(ContactInfo sender, List<ContactInfo> to, List<ContactInfo> cc,
            List<ContactInfo> bcc, string subject, List<AttachmentInfo> attachments, EncryptionStatus encryptionStatus);
    }
}
