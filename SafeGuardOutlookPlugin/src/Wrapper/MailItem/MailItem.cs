namespace SafeGuard.OutlookPlugin.Wrapper.MailItem
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;

    using SafeGuard.OutlookPlugin.DataTypes;
    using SafeGuard.OutlookPlugin.Tracing;
    using SafeGuard.OutlookPlugin.Wrapper.Attachment;
    using Microsoft.Office.Interop.Outlook;

    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The class MailItem
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    /// <seealso cref="IMailItem" />
    internal class MailItem : IMailItem, IDisposable
    {
        /// <summary>
        /// The property smtp address
        /// </summary>
        private const string PropertySmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

        /// <summary>
        /// The property smtp address 2
        /// </summary>
        private const string PropertySmtpAddress2 = "http://schemas.microsoft.com/mapi/proptag/0x39FE001F";

        /// <summary>
        /// The maximum recursion depth when unfolding distribution lists
        /// </summary>
        private const int MaxRecursionDepth = 10;

        /// <summary>
        /// An event to synchronize execution context of attachment lists between different outlook windows
        /// </summary>
        private readonly AutoResetEvent attachmentHandlerLock;

        /// <summary>
        /// The mail item associated with this wrapper
        /// </summary>
        private ComObjectWrapper<Outlook.MailItem> mailItem;

        /// <summary>
        /// Set to true if disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MailItem" /> class.
        /// </summary>
        /// <param name="mailItem">The mail item.</param>
        public MailItem(Outlook.MailItem mailItem)
        {
            if (mailItem == null)
            {
                throw new ArgumentNullException(Parameter.GetName(() => mailItem));
            }

            this.mailItem = mailItem.WithComCleanup();

            try
            {
                var inspector = this.mailItem.Resource.GetInspector;
                if (inspector != null)
                {
                    this.InspectorInvolved = true;
                    if (Marshal.IsComObject(inspector))
                    {
                        Marshal.ReleaseComObject(inspector);
                    }
                }
            }
            catch (COMException exception)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Exception getting inspector", exception);
            }

            this.attachmentHandlerLock = new AutoResetEvent(true);
        }

        /// <summary>
        /// Gets the attachments from native.
        /// </summary>
        /// <returns>List of attachments</returns>
        public List<IAttachment> GetAttachmentsFromNative()
        {
            var attachments = new List<IAttachment>();
            foreach (Outlook.Attachment attachment in this.mailItem.Resource.Attachments)
            {
                attachments.Add(AttachmentFactory.Instance.Get(this, attachment));
            }

            return attachments;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MailItem"/> class.
        /// </summary>
        ~MailItem()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        /// <value>
        /// The attachments.
        /// </value>
        public List<IAttachment> VisibleAttachments
        {
            get
            {
                this.CheckDisposed();

                var checkedAttachments = new List<IAttachment>();

                foreach (var attachment in this.AllAttachments)
                {
                    // Don't add contact objects nor embedded pictures from the body to the list
                    if (attachment.FileName != string.Empty &&
                        attachment.Mode != OlAttachmentType.olEmbeddeditem)
                    {
                        var filteredExtensions = new List<string> { ".vcf" };

                        if (!filteredExtensions.Contains(Path.GetExtension(attachment.FileName), StringComparer.OrdinalIgnoreCase))
                        {
                            // Don't add attachments linked to the body
                            var attContentID = attachment.ContentID;
                            if (!attContentID.Equals(string.Empty) && attachment.MailItem.Body.Contains("cid:" + attContentID))
                            {
                                continue;
                            }

                            checkedAttachments.Add(attachment);
                        }
                    }
                }

                return checkedAttachments;
            }
        }

        /// <summary>
        /// Gets the hidden attachments.
        /// </summary>
        public List<IAttachment> HiddenAttachments
        {
            get
            {
                this.CheckDisposed();

                return this.AllAttachments.Where(a => a.IsHidden()).ToList();
            }
        }

        /// <summary>
        /// Gets all attachments.
        /// </summary>
        public List<IAttachment> AllAttachments
        {
            get
            {
                this.CheckDisposed();

                return this.GetAttachmentsFromNative();
            }
        }

        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>
        /// The subject.
        /// </value>
        public string Subject
        {
            get
            {
                return this.mailItem.Resource.Subject ?? string.Empty;
            }

            set
            {
                this.mailItem.Resource.Subject = value;
            }
        }

        /// <summary>
        /// Gets the body.
        /// </summary>
        public string Body
        {
            get
            {
                if (Constants.BodyFormatHTML.Equals(this.BodyFormat))
                {
                    return this.mailItem.Resource.HTMLBody;
                }

                return this.mailItem.Resource.Body;
            }
        }

        /// <summary>
        /// Gets the body format.
        /// </summary>
        public string BodyFormat
        {
            get
            {
                try
                {
                    var format = this.mailItem.Resource.BodyFormat;

                    switch (format)
                    {
                        case OlBodyFormat.olFormatPlain:
                            return Constants.BodyFormatPlain;
                        case OlBodyFormat.olFormatHTML:
                            return Constants.BodyFormatHTML;
                        case OlBodyFormat.olFormatRichText:
                            return Constants.BodyFormatRTF;
                    }

                    return format.ToString();
                }
                catch (Exception)
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the information on the sender of the mail.
        /// </summary>
        public ContactInfo FromContactInfo
        {
            get
            {
                this.CheckDisposed();

                try
                {
                    string name;
                    string addr;

                    if (this.mailItem.Resource.SendUsingAccount != null)
                    {
                        name = this.mailItem.Resource.SendUsingAccount.DisplayName;
                        addr = this.mailItem.Resource.SendUsingAccount.SmtpAddress;
                    }
                    else
                    {
                        name = this.mailItem.Resource.Application.Session.CurrentUser.Name;
                        addr = this.GetSmtpAddress(
                            this.mailItem.Resource.Application.Session.CurrentUser,
                            this.mailItem.Resource.Application.Session.CurrentUser.AddressEntry);
                    }

                    return new ContactInfo(
                        name,
                        addr,
                        OlAddressEntryUserType.olSmtpAddressEntry);
                }
                catch (COMException cex)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Could not retrieve sender information", cex);

                    return new ContactInfo(
                        string.Empty,
                        string.Empty,
                        Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olSmtpAddressEntry);
                }
            }
        }

        /// <summary>
        /// Gets the contact information of all "To" recipients.
        /// </summary>
        public List<ContactInfo> ToContacts
        {
            get
            {
                this.CheckDisposed();

                return this.GetContactsOfField(OlMailRecipientType.olTo);
            }
        }

        /// <summary>
        /// Gets the contact information of all "Cc" recipients.
        /// </summary>
        public List<ContactInfo> CcContacts
        {
            get
            {
                this.CheckDisposed();

                return this.GetContactsOfField(OlMailRecipientType.olCC);
            }
        }

        /// <summary>
        /// Gets the contact information of all "Bcc" recipients.
        /// </summary>
        public List<ContactInfo> BccContacts
        {
            get
            {
                this.CheckDisposed();

                return this.GetContactsOfField(OlMailRecipientType.olBCC);
            }
        }

        /// <summary>
        /// Gets the position of the left - top corner of the mail dialog.
        /// </summary>
        public Point DialogLocation
        {
            get
            {
                this.CheckDisposed();

                using (var inspector = this.mailItem.Resource.GetInspector.WithComCleanup())
                {
                    return new Point(inspector.Resource.Left, inspector.Resource.Top);
                }
            }
        }

        /// <summary>
        /// Gets the size of the mail item area.
        /// </summary>
        public Size DialogSize
        {
            get
            {
                this.CheckDisposed();

                using (var inspector = this.mailItem.Resource.GetInspector.WithComCleanup())
                {
                    return new Size(inspector.Resource.Width, inspector.Resource.Height);
                }
            }
        }

        /// <summary>
        /// Closes the associated inspector.
        /// </summary>
        public void CloseInspector(OlInspectorClose save)
        {
            this.CheckDisposed();
            using (var inspector = this.mailItem.Resource.GetInspector.WithComCleanup())
            {
                inspector.Resource.Close(save);
            }
            this.mailItem.Resource.Delete();
        }

        /// <summary>
        /// Saves the mail as the specified file name.
        /// </summary>
        public void SaveAs(string filename)
        {
            this.CheckDisposed();
            this.mailItem.Resource.SaveAs(filename);
        }

        /// <summary>
        /// Displays the mail item in its associated inspector.
        /// </summary>
        public void Display()
        {
            this.CheckDisposed();
            this.mailItem.Resource.Display();
        }

        /// <summary>
        /// Gets the contacts of field.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The contact info of all recipients from the given field</returns>
        private List<ContactInfo> GetContactsOfField(Outlook.OlMailRecipientType type)
        {
            this.CheckDisposed();

            var contacts = new List<ContactInfo>();

            if (this.mailItem.Resource.Recipients != null)
            {
                foreach (Outlook.Recipient recipient in this.mailItem.Resource.Recipients)
                {
                    if (recipient.Type != (int)type)
                    {
                        continue;
                    }

                    recipient.Resolve();
                    var fullyExpanded = true;

                    var addresses = this.GetAddresses(recipient, recipient.AddressEntry, ref fullyExpanded, MaxRecursionDepth);
                    if (fullyExpanded)
                    {
                        contacts.AddRange(addresses);
                    }
                    else
                    {
                        contacts.Add(new ContactInfo(recipient.Name, this.GetSmtpAddress(recipient, recipient.AddressEntry), recipient.AddressEntry.AddressEntryUserType));
                    }
                }
            }

            return contacts;
        }

        /// <summary>
        /// Gets the addresses of member of respective exchange distribution list.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="addressEntry">The address entry.</param>
        /// <param name="fullyExpanded">
        /// A flag indicating whether nested distribution lists have been expanded completely. Can be false if the MaxRecursionDepth has been reached.
        /// </param>
        /// <param name="depth">The maximum recursion depth</param>
        /// <returns>List of contacts</returns>
        private IEnumerable<ContactInfo> GetAddresses(
            Outlook.Recipient recipient,
            Outlook.AddressEntry addressEntry,
            ref bool fullyExpanded,
            int depth = MaxRecursionDepth)
        {
            var contacts = new List<ContactInfo>();

            depth--;

            if (depth < 0)
            {
                if (!string.IsNullOrEmpty(addressEntry.Name))
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Maximum level of nested distribution lists reached; Stopping at: " + addressEntry.Name + " of type: " + addressEntry.AddressEntryUserType);
                }
                else
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Maximum level of nested distribution lists reached; Stopping at: addressEntry of type: " + addressEntry.AddressEntryUserType);
                }

                fullyExpanded = false;
                return contacts;
            }

            switch (addressEntry.AddressEntryUserType)
            {
                case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                    {
                        var offline = this.IsOffline();

                        try
                        {
                            var addressEntries = addressEntry.GetExchangeDistributionList()
                                                             .GetExchangeDistributionListMembers().WithComCleanup();

                            if (addressEntries.Resource != null)
                            {
                                foreach (Outlook.AddressEntry entry in addressEntries.Resource)
                                {
                                    contacts.AddRange(this.GetAddresses(recipient, entry, ref fullyExpanded, depth));
                                }
                            }
                        }
                        catch (COMException cex)
                        {
                            TraceFactory.GetTrace()
                                .Trace(
                                    TraceLevel.Minor,
                                    string.Format("Could not resolve exchange distribution list (offline: {0})", offline),
                                    cex);
                            fullyExpanded = false;
                        }

                        break;
                    }

                case OlAddressEntryUserType.olOutlookDistributionListAddressEntry:
                    {
                        foreach (AddressEntry member in addressEntry.Members)
                        {
                            contacts.AddRange(this.GetAddresses(recipient, member, ref fullyExpanded, depth));
                        }

                        break;
                    }

                default:
                    {
                        var addr = this.GetSmtpAddress(recipient, addressEntry);
                        if (string.IsNullOrEmpty(addr))
                        {
                            TraceFactory.GetTrace()
                                .Trace(
                                    TraceLevel.Minor,
                                    string.Format(
                                        "Unable to get mail address for AddressEntry {0}",
                                        addressEntry.Name));
                            addr = string.Empty;
                        }

                        contacts.Add(new ContactInfo(addressEntry.Name, addr, addressEntry.AddressEntryUserType));
                        break;
                    }
            }

            return contacts;
        }

        /// <summary>
        /// Determines whether the local outlook instance is offline or not.
        /// </summary>
        private bool IsOffline()
        {
            try
            {
                var session = Globals.AddInMain.Application.Session.WithComCleanup();

                var offlineStates = new List<OlExchangeConnectionMode>
                {
                    OlExchangeConnectionMode.olCachedDisconnected,
                    OlExchangeConnectionMode.olCachedOffline,
                    OlExchangeConnectionMode.olDisconnected,
                    OlExchangeConnectionMode.olNoExchange,
                    OlExchangeConnectionMode.olOffline
                };

                var offline = session.Resource.Offline;
                if (!offline)
                {
                    offline = offlineStates.Contains(session.Resource.ExchangeConnectionMode);
                }

                return offline;
            }
            catch (Exception ex)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Could not determine offline status", ex);
                return false;
            }
        }

        /// <summary>
        /// Checks whether the given email adress is valid.
        /// </summary>
        /// <param name="email">The email address to be checked.</param>
        /// <returns>true if the given string is a valid email address, false otherwise</returns>
        private bool IsValidEmailAddress(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Not a valid email address (null)");
                return false;
            }

            if (email.Contains("/") && email.Contains("="))
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Not a valid email address (contains / and =)");
                return false;
            }

            if (!email.Contains("@"))
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Not a valid email address (no @ char)");
                return false;
            }

            TraceFactory.GetTrace().Trace(TraceLevel.Notice, "valid email address");
            return true;
        }

        /// <summary>
        /// Get SMTP email address if available
        /// </summary>
        /// <param name="email">The email address</param>
        /// <param name="addressEntry">The address entry</param>
        /// <returns>string with email address string.Empty if not available</returns>
        private bool GetSmtpAddressFromExchangeUser(out string email, AddressEntry addressEntry)
        {
            email = string.Empty;
            try
            {
                var exchangeUser = addressEntry.GetExchangeUser();
                if (exchangeUser != null)
                {
                    if (string.IsNullOrEmpty(exchangeUser.PrimarySmtpAddress))
                    {
                        TraceFactory.GetTrace().Trace(TraceLevel.Minor, string.Format("PrimarySmtpAddress for contact {0} is null or empty - skipping contact.", addressEntry.Name));
                        return false;
                    }

                    email = exchangeUser.PrimarySmtpAddress;
                    return this.IsValidEmailAddress(email);
                }
                else
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Notice, "No Exchange user for email address");
                }
            }
            catch (COMException cex)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, string.Format("Could not resolve exhange user. Offline: {0}", this.IsOffline()), cex);
            }

            return false;
        }

        /// <summary>
        /// Get SMTP email address if available
        /// </summary>
        /// <param name="email">The email address</param>
        /// <param name="recipient">The recipient</param>
        /// <param name="addressEntry">The address entry</param>
        /// <returns>string with email address string.Empty if not available</returns>
        private bool GetSmtpAddressFromProperties(out string email, Recipient recipient, AddressEntry addressEntry)
        {
            email = string.Empty;

            if ((addressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                || addressEntry.AddressEntryUserType == OlAddressEntryUserType.olOutlookDistributionListAddressEntry)
            {
                return false;
            }

            try
            {
                email = addressEntry.PropertyAccessor.GetProperty(PropertySmtpAddress) as string;

                if (this.IsValidEmailAddress(email))
                {
                    return true;
                }
            }
            catch (COMException cex)
            {
                var message = string.Format("Unable to resolve address: Type: {0}, Offline: {1} by property {2}", addressEntry.AddressEntryUserType, this.IsOffline(), PropertySmtpAddress);
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, message, cex);
            }

            try
            {
                if ((recipient.AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                    || recipient.AddressEntry.AddressEntryUserType == OlAddressEntryUserType.olOutlookDistributionListAddressEntry)
                {
                    return false;
                }

                email = recipient.PropertyAccessor.GetProperty(PropertySmtpAddress2) as string;

                if (this.IsValidEmailAddress(email))
                {
                    return true;
                }
            }
            catch (COMException cex)
            {
                var message = string.Format("Unable to resolve address: Type: {0}, Offline: {1} by property {2}", addressEntry.AddressEntryUserType, this.IsOffline(), PropertySmtpAddress2);
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, message, cex);
            }

            return false;
        }

        /// <summary>
        /// Get SMTP email address if available
        /// </summary>
        /// <param name="email">The email address</param>
        /// <param name="addressEntry">The address entry</param>
        /// <returns>string with email address string.Empty if not available</returns>
        private bool GetSmtpAddressFromAddressEntry(out string email, AddressEntry addressEntry)
        {
            email = string.Empty;

            try
            {
                email = addressEntry.Address;

                if (this.IsValidEmailAddress(email))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                var message = string.Format("Unable to resolve address from address entry: Type: {0}, Offline: {1}", addressEntry.AddressEntryUserType, this.IsOffline());
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, message, ex);
            }

            return false;
        }

        /// <summary>
        /// Returns an SMTP email address based on the recipient and address entry information if available
        /// </summary>
        /// <param name="recipient">The recipient</param>
        /// <param name="addressEntry">The address entry</param>
        /// <returns>string with email address; in error cases string.Empty</returns>
        private string GetSmtpAddress(Recipient recipient, AddressEntry addressEntry)
        {
            try
            {
                // try to resolve via OutlookProperties
                string email;
                if (this.GetSmtpAddressFromProperties(out email, recipient, addressEntry))
                {
                    return email;
                }

                // try to resolve via ExchangeUser
                if (this.GetSmtpAddressFromExchangeUser(out email, addressEntry))
                {
                    return email;
                }

                // try to resolve via AddressEntryUserType
                if (this.GetSmtpAddressFromAddressEntry(out email, addressEntry))
                {
                    return email;
                }
            }
            catch (Exception ex)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Exception resolving email address", ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true if SMTP domain from "From" contact info is included in the passed domains.
        /// </summary>
        /// <param name="domains">The domains.</param>
        /// <returns>
        ///   <c>true</c> if [all recipients are part of domain]; otherwise, <c>false</c>.
        /// </returns>
        public bool AllRecipientsArePartOfDomain(IEnumerable<string> domains)
        {
            this.CheckDisposed();

            if (this.mailItem.Resource.Recipients == null)
            {
                return true;
            }

            if (domains == null || !domains.Any())
            {
                return false;
            }

            foreach (Outlook.Recipient recipient in this.mailItem.Resource.Recipients)
            {
                var fullyExpanded = true;

                var addresses = this.GetAddresses(recipient, recipient.AddressEntry, ref fullyExpanded, MaxRecursionDepth);
                if (!fullyExpanded)
                {
                    return false;
                }

                foreach (var addr in addresses)
                {
                    // Abort if no string available
                    if (string.IsNullOrEmpty(addr.Email))
                    {
                        return false;
                    }

                    var domain = addr.Email.Substring(addr.Email.IndexOf('@') + 1);

                    // Check domains
                    var isSafebootDomain = false;
                    foreach (var tdomain in domains)
                    {
                        if (domain.ToLower().Equals(tdomain.ToLower()))
                        {
                            isSafebootDomain = true;
                            break;
                        }
                    }

                    if (!isSafebootDomain)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a value indicating whether the mail has already been sent.
        /// </summary>
        /// <value><c>true</c> if the mail has been sent; otherwise, <c>false</c>.</value>
        public bool EditMode
        {
            get
            {
                this.CheckDisposed();

                return this.mailItem.Resource.Sent;
            }
        }

        /// <summary>
        /// Deletes an attachment
        /// </summary>
        /// <param name="attachment">The attachment.</param>
        /// <exception cref="System.ArgumentException">Cant get the exclusive lock</exception>
        public void RemoveAttachment(IAttachment attachment)
        {
            this.CheckDisposed();

            if (!this.attachmentHandlerLock.WaitOne())
            {
                throw new ArgumentException("Cant get the exclusive lock");
            }

            try
            {
                attachment.Delete();
            }
            finally
            {
                this.attachmentHandlerLock.Set();
            }
        }

        /// <summary>
        /// Inserts an attachment
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="status">The status.</param>
        public IAttachment InsertAttachment(string filePath, EncryptionStatus status)
        {
            var name = Path.GetFileName(filePath);
            return this.InsertAttachment(filePath, status, name);
        }

        /// <summary>
        /// Inserts an attachment
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="status">The status.</param>
        /// <param name="displayName">The displayed file name</param>
        public IAttachment InsertAttachment(string filePath, EncryptionStatus status, string displayName)
        {
            return this.InsertAttachment(filePath, -1, status, displayName);
        }

        /// <summary>
        /// Inserts an attachment
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="position">The position.</param>
        /// <param name="status">The status.</param>
        public IAttachment InsertAttachment(string filePath, int position, EncryptionStatus status)
        {
            var name = Path.GetFileName(filePath);
            return this.InsertAttachment(filePath, position, status, name);
        }

        /// <summary>
        /// Inserts an attachment.
        /// </summary>
        /// <param name="filePath">The file path</param>
        /// <param name="position">The position.</param>
        /// <param name="status">The status.</param>
        /// <param name="displayName">The displayed file name</param>
        /// <returns>The attachment.</returns>
        public IAttachment InsertAttachment(string filePath, int position, EncryptionStatus status, string displayName)
        {
            this.CheckDisposed();

            if (!this.attachmentHandlerLock.WaitOne())
            {
                throw new ArgumentException("Cant get the exclusive lock");
            }

            try
            {
                Outlook.Attachment attachment;
                if ((this.mailItem.Resource.BodyFormat == OlBodyFormat.olFormatRichText) && position > 0)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Adding attachment in rtf mode");

                    attachment = this.mailItem.Resource.Attachments.Add(
                        filePath,
                        OlAttachmentType.olByValue,
                        position,
                        displayName);

                    TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Adding attachment in rtf mode done");
                }
                else
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Adding attachment");
                    attachment = this.mailItem.Resource.Attachments.Add(filePath, OlAttachmentType.olByValue, Type.Missing, displayName);
                    TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Adding attachment done");
                }

                return AttachmentFactory.Instance.Get(this, attachment, status);
            }
            finally
            {
                this.attachmentHandlerLock.Set();
            }
        }

        /// <summary>
        /// Flushes the attachments sending an save request to the hosted outlook window workaround fo missing native interface
        /// </summary>
        public void FlushAttachments()
        {
            this.CheckDisposed();

            var tempFile = string.Concat(Path.GetTempPath(), Path.DirectorySeparatorChar, Path.GetRandomFileName());
            this.mailItem.Resource.SaveAs(tempFile);
            File.Delete(tempFile);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [inspector involved].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [inspector involved]; otherwise, <c>false</c>.
        /// </value>
        public bool InspectorInvolved { get; set; }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">Shows whether managed resources shall be free also</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (this.mailItem != null)
                {
                    this.mailItem.Dispose();
                    this.mailItem = null;
                }

                if (disposing)
                {
                    this.attachmentHandlerLock.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Checks if disposed.
        /// </summary>
        private void CheckDisposed()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }
    }
}
