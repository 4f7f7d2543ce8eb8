/*
 * Factory contract that wraps an Outlook attachment for its parent IMailItem; the second overload
 * also takes an EncryptionStatus from the caller.
 */
using Microsoft.Office.Interop.Outlook;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;

namespace SafeGuard.OutlookPlugin.Wrapper.Attachment
{
    interface IAttachmentFactory
    {
        IAttachment Get(IMailItem parent, Microsoft.Office.Interop.Outlook.Attachment attachment);
        IAttachment Get(IMailItem parent, Microsoft.Office.Interop.Outlook.Attachment attachment, EncryptionStatus status);
    }
}
