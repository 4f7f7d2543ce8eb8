/*
 * Contract for the plugin's view of an Outlook mail. It gives the attachments in visible, hidden
 * and full lists, the sender and recipient contacts, the body, and the dialog position and size.
 * It also offers operations to insert, remove and flush attachments, and to save, display and
 * close the mail.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Interop.Outlook;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Wrapper.Attachment;

namespace SafeGuard.OutlookPlugin.Wrapper.MailItem
{
    public interface IMailItem : IDisposable
    {
        List<IAttachment> VisibleAttachments { get; }
        List<IAttachment> HiddenAttachments { get; }
        List<IAttachment> AllAttachments { get; }
        String Subject { get; }
        String Body { get; }
        String Id { get; }
        string BodyFormat { get; }
        ContactInfo FromContactInfo { get; }
        List<ContactInfo> ToContacts { get; }
        List<ContactInfo> CcContacts { get; }
        List<ContactInfo> BccContacts { get; }
        bool EditMode { get; }
        bool InspectorInvolved { get; set; }
        Point DialogLocation { get; }
        Size DialogSize { get; }
        void CloseInspector(OlInspectorClose save);
        void SaveAs(string filename);
        void Display();
        /// <summary>
        /// Takes the domains as an enumerable, the same shape that IConfig.GetInternalMailDomains
        /// returns.
        /// </summary>
        bool AllRecipientsArePartOfDomain(IEnumerable<string> domains);
        void RemoveAttachment(IAttachment attachment);
        IAttachment InsertAttachment(string filePath, EncryptionStatus status);
        IAttachment InsertAttachment(string filePath, EncryptionStatus status, string displayName);
        /// <summary>
        /// The fullest InsertAttachment overload. The other two omit position, and the first also
        /// omits displayName.
        /// </summary>
        IAttachment InsertAttachment(String filePath, Int32 position, EncryptionStatus status, string displayName);
        void FlushAttachments();
    }
}
