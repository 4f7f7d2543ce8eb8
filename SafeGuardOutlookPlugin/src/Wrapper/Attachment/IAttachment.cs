/*
 * Contract for a wrapped attachment of an IMailItem: its EncryptionStatus, names, temporary path
 * and content, plus Delete and SaveAs.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;

namespace SafeGuard.OutlookPlugin.Wrapper.Attachment
{
    public interface IAttachment : IDisposable
    {
        EncryptionStatus EncryptionStatus { get; }
        IMailItem MailItem { get; }
        string FileName { get; }
        string TempFilePath { get; }
        string DisplayName { get; }
        /// <summary>
        /// Size is a long here, while the Outlook Attachment.Size is an int.
        /// </summary>
        long Size { get; }
        int Position { get; }
        OlAttachmentType Mode { get; }
        bool IsHidden();
        string ContentID { get; }
        byte[] GetContent();
        void Delete();
        void SaveAs(string filename);
    }
}
