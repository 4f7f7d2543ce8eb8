using System;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;
namespace SafeGuard.OutlookPlugin.Wrapper.Attachment
{
    /// <summary>
    /// This class acts as factory for Attachments.
    /// </summary>
    internal class AttachmentFactory : IAttachmentFactory
    {
        private static readonly Lazy<IAttachmentFactory> FactoryObject = new Lazy<IAttachmentFactory>(() => { return new AttachmentFactory(); });

        /// <summary>
        /// Gets the singleton instance of the attachment factory
        /// </summary>
        public static IAttachmentFactory Instance
        {
            get
            {
                return FactoryObject.Value;
            }
        }

        /// <summary>
        /// Gets a wrapper for an attachment
        /// </summary>
        /// <param name="parent"><see cref="IMailItem"/> wrapper for the mail item that is directly associated with the attachment.</param>
        /// <param name="attachment"><see cref="Microsoft.Office.Interop.Outlook.Attachment"/> for instance of the attachment.</param>
        /// <returns><see cref="IAttachment"/> wrapper for the Outlook attachment instance.</returns>
        public IAttachment Get(IMailItem parent, Microsoft.Office.Interop.Outlook.Attachment attachment)
        {
            return new Attachment(parent, attachment);
        }

        public IAttachment Get(IMailItem parent, Microsoft.Office.Interop.Outlook.Attachment attachment, EncryptionStatus status)
        {
            return new Attachment(parent, attachment, status);
        }
    }
}
