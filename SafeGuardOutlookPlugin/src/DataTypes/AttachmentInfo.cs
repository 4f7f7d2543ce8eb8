/*
 * Holds a snapshot of an attachment's file name, size and encryption status, set only in the
 * constructor. FromAttachment copies these three values from an IAttachment.
 */
using SafeGuard.OutlookPlugin.Wrapper.Attachment;

namespace SafeGuard.OutlookPlugin.DataTypes
{
    public class AttachmentInfo
    {
        public AttachmentInfo(string fileName, long size, EncryptionStatus status)
        {
            FileName = fileName;
            Size = size;
            Status = status;
        }

        public string FileName { get; private set; }
        public long Size { get; private set; }
        public EncryptionStatus Status { get; private set; }

        public static AttachmentInfo FromAttachment(IAttachment attachment)
        {
            return new AttachmentInfo(attachment.FileName, attachment.Size, attachment.EncryptionStatus);
        }
    }
}
