/*
 * Stand-in for Outlook's object model, as far as the add-in calls it: the application (version, session,
 * ItemSend), a mail item over plain data (sender, To/Cc/Bcc recipients, subject, body, body format, file
 * attachments), its attachments, recipients, address entries, account and inspector window.
 * These objects reach the add-in as Outlook's COM objects do: as the interop interfaces the add-in embeds
 * (its own copies, which no other assembly can name, and Mono has no type equivalence), through ComObject,
 * this stand-in's runtime callable wrapper: a proxy of such an interface that calls the member of the same
 * name on the plain object, converting enums and wrapping returned objects in the declared interface.
 * The MAPI properties the add-in reads through PropertyAccessor are computed from the mail's data; an absent
 * property throws a COMException as Outlook does. Two Outlook behaviours are kept because the add-in reacts
 * to them: the maximum attachment size (Attachments.Add refuses a larger file) and, for a signed mail,
 * attachment data (PR_ATTACH_DATA_BIN) that differs from the file the attachment saves. SaveAs writes the
 * mail to a file of this stand-in's own text format, which OpenSharedItem reads back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;

namespace OutlookStandIn
{
    public enum OlBodyFormat
    {
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3
    }

    public enum OlMailRecipientType
    {
        olOriginator = 0,
        olTo = 1,
        olCC = 2,
        olBCC = 3
    }

    public enum OlInspectorClose
    {
        olSave = 0,
        olDiscard = 1,
        olPromptForSave = 2
    }

    /// <summary>Runtime callable wrapper: an object of an interop interface that calls the plain object's member of that name.</summary>
    public class ComObject : RealProxy
    {
        private readonly object target;

        private ComObject(Type type, object target) : base(type)
        {
            this.target = target;
        }

        /// <summary>The plain object as the add-in's interop interface of that name (Microsoft.Office.Interop.Outlook.*).</summary>
        public static object Wrap(object target, string interfaceName)
        {
            var interop = Type.GetType(AddInHost.EntryPoint, true).Assembly;
            return target == null ? null : new ComObject(interop.GetType("Microsoft.Office.Interop.Outlook." + interfaceName, true), target).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            var args = call.Args;
            var member = target.GetType().GetMethods().First(m => m.Name == method.Name && m.GetParameters().Length == args.Length);
            var parameters = member.GetParameters();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == Missing.Value)
                {
                    args[i] = null;
                }
                else if (args[i] is Enum && !parameters[i].ParameterType.IsInstanceOfType(args[i]))
                {
                    args[i] = parameters[i].ParameterType.IsEnum ? Enum.ToObject(parameters[i].ParameterType, args[i]) : Convert.ToInt32(args[i]);
                }
            }

            try
            {
                var result = member.Invoke(target, args);
                var type = method.ReturnType;
                if (result != null && type.IsInterface && !type.IsInstanceOfType(result))
                {
                    result = Wrap(result, type.Name);
                }
                else if (result != null && type.IsEnum)
                {
                    result = Enum.ToObject(type, Convert.ToInt32(result));
                }

                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException exception)
            {
                return new ReturnMessage(exception.InnerException, call);
            }
        }
    }

    /// <summary>A display name and an SMTP address, parsed from "Name &lt;address&gt;" or "address".</summary>
    public class Contact
    {
        public Contact(string text)
        {
            text = text.Trim();
            var open = text.LastIndexOf('<');
            Address = open >= 0 ? text.Substring(open + 1).TrimEnd('>').Trim() : text;
            Name = open > 0 ? text.Substring(0, open).Trim().Trim('"') : Address;
        }

        public string Name { get; private set; }

        public string Address { get; private set; }

        public override string ToString()
        {
            return Name + " <" + Address + ">";
        }
    }

    public class OutlookApp : IServiceProvider
    {
        private Delegate itemSend;

        public OutlookApp(string version, Contact currentUser)
        {
            Version = version;
            Session = new OutlookSession(this, currentUser);
            MaxAttachmentSizeKB = 20480;
        }

        public string Version { get; set; }

        public OutlookSession Session { get; private set; }

        /// <summary>Outlook's MaximumAttachmentSize (KB); 0 is no limit.</summary>
        public int MaxAttachmentSizeKB { get; set; }

        public bool HasItemSendHandler
        {
            get { return itemSend != null; }
        }

        public void add_ItemSend(Delegate handler)
        {
            itemSend = Delegate.Combine(itemSend, handler);
        }

        public void remove_ItemSend(Delegate handler)
        {
            itemSend = Delegate.Remove(itemSend, handler);
        }

        /// <summary>The VSTO runtime asks the host for its Application object here.</summary>
        public object GetService(Type serviceType)
        {
            return serviceType.FullName == "Microsoft.Office.Interop.Outlook.Application" ? ComObject.Wrap(this, "Application") : null;
        }

        /// <summary>Sends a mail as Outlook does: raises ItemSend and sends unless a handler set Cancel. Returns Cancel.</summary>
        public bool Send(OutlookMail mail)
        {
            var args = new object[] { ComObject.Wrap(mail, "MailItem"), false };
            if (itemSend != null)
            {
                itemSend.DynamicInvoke(args);
            }

            mail.Sent = !(bool)args[1];
            return (bool)args[1];
        }
    }

    public class OutlookSession
    {
        private readonly OutlookApp application;
        private readonly Contact currentUser;

        public OutlookSession(OutlookApp application, Contact currentUser)
        {
            this.application = application;
            this.currentUser = currentUser;
            OpenedItems = new List<OutlookMail>();
        }

        /// <summary>The items opened from files (OpenSharedItem), in order.</summary>
        public List<OutlookMail> OpenedItems { get; private set; }

        public MailRecipient CurrentUser
        {
            get { return new MailRecipient(currentUser, OlMailRecipientType.olOriginator); }
        }

        public bool Offline
        {
            // Always false here, whereas Outlook reports whether it is actually working offline.
            get { return false; }
        }

        /// <summary>olNoExchange: this Outlook has SMTP accounts only.</summary>
        public int ExchangeConnectionMode
        {
            get { return 0; }
        }

        public object OpenSharedItem(string Path)
        {
            var mail = OutlookMail.Load(application, Path);
            OpenedItems.Add(mail);
            Console.WriteLine("[outlook] opened {0}: \"{1}\"", Path, mail.Subject);
            return ComObject.Wrap(mail, "MailItem");
        }
    }

    public class OutlookMail
    {
        private readonly List<MailRecipient> recipients = new List<MailRecipient>();

        public OutlookMail(OutlookApp application, Contact from, string subject, string body, OlBodyFormat format)
        {
            Application = application;
            From = from;
            Subject = subject;
            Body = body;
            BodyFormat = format;
            Attachments = new OutlookAttachments(this);
            SendUsingAccount = from == null ? null : new MailAccount(from);
        }

        public Contact From { get; private set; }

        /// <summary>A signed mail: Outlook's MAPI data of its attachments is their encoded form, not the file.</summary>
        public bool Signed { get; set; }

        public bool Deleted { get; private set; }

        /// <summary>The file an opened item was read from.</summary>
        public string LoadedFrom { get; private set; }

        public MailInspector Inspector { get; set; }

        public IEnumerable<MailRecipient> RecipientList
        {
            get { return recipients; }
        }

        public List<MailAttachment> AttachmentList
        {
            get { return Attachments.Items; }
        }

        public void AddRecipient(Contact contact, OlMailRecipientType type)
        {
            recipients.Add(new MailRecipient(contact, type));
        }

        public OutlookApp Application { get; private set; }

        public OutlookAttachments Attachments { get; private set; }

        public string Body { get; set; }

        public MailInspector GetInspector
        {
            // Gives null until Display has created an inspector, whereas Outlook's GetInspector
            // always returns one and creates it when needed.
            get { return Inspector; }
        }

        public string Subject { get; set; }

        public object UserProperties
        {
            // Throws on every read, whereas Outlook returns the item's UserProperties collection.
            get { throw new NotSupportedException("user properties are not kept by this stand-in"); }
        }

        public void Delete()
        {
            // Only sets a flag and keeps the mail wherever it is, whereas Outlook moves the item
            // to Deleted Items.
            Deleted = true;
            Console.WriteLine("[outlook] mail \"{0}\" deleted", Subject);
        }

        public void Display(object Modal)
        {
            // Modal is ignored and no window appears, whereas Outlook opens the item's window and
            // blocks until it closes when Modal is true.
            if (Inspector == null)
            {
                Inspector = new MailInspector(this);
            }

            Console.WriteLine("[outlook] mail \"{0}\" displayed in an inspector", Subject);
        }

        public void SaveAs(string Path, object Type)
        {
            // Type is ignored and no Outlook file format is written.
            var text = new StringBuilder();
            text.AppendLine("From: " + From);
            foreach (var recipient in recipients)
            {
                text.AppendLine(recipient.Type + ": " + recipient.Name + " <" + recipient.Address + ">");
            }

            text.AppendLine("Subject: " + Subject);
            text.AppendLine("Format: " + (int)BodyFormat);
            text.AppendLine("Body: " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Body ?? string.Empty)));
            foreach (var attachment in AttachmentList)
            {
                text.AppendLine("Attachment: " + attachment.DisplayName + "\t" + attachment.FileName + "\t" + Convert.ToBase64String(attachment.Data));
            }

            File.WriteAllText(Path, text.ToString());
        }

        /// <summary>Reads a mail that SaveAs wrote.</summary>
        public static OutlookMail Load(OutlookApp application, string path)
        {
            var fields = File.ReadAllLines(path).Select(line => line.Split(new[] { ": " }, 2, StringSplitOptions.None)).ToList();
            Func<string, string> field = name => fields.Where(f => f[0] == name).Select(f => f[1]).First();
            var from = field("From");
            var mail = new OutlookMail(
                application,
                from.Length == 0 ? null : new Contact(from),
                field("Subject"),
                Encoding.UTF8.GetString(Convert.FromBase64String(field("Body"))),
                (OlBodyFormat)int.Parse(field("Format")));
            mail.LoadedFrom = path;
            foreach (var f in fields.Where(f => f[0].Length == 1))
            {
                mail.AddRecipient(new Contact(f[1]), (OlMailRecipientType)int.Parse(f[0]));
            }

            foreach (var f in fields.Where(f => f[0] == "Attachment").Select(f => f[1].Split('\t')))
            {
                mail.AttachmentList.Add(new MailAttachment(mail, f[1], f[0], Convert.FromBase64String(f[2]), 0));
            }

            return mail;
        }

        /// <summary>
        /// The setter stores the markup itself as Body and leaves BodyFormat unchanged, whereas
        /// Outlook switches the format to HTML and derives plain text for Body, so reading HTMLBody
        /// back here encodes the tags a second time.
        /// </summary>
        public string HTMLBody
        {
            get { return "<html><body>" + WebUtility.HtmlEncode(Body ?? string.Empty) + "</body></html>"; }
            set { Body = value; }
        }

        public MailRecipients Recipients
        {
            // Only enumeration is offered, with no Count, Item or Add as Outlook's Recipients has.
            get { return new MailRecipients(recipients); }
        }

        /// <summary>
        /// Settable here, whereas Outlook's Sent is read-only and reflects the send itself.
        /// </summary>
        public bool Sent { get; set; }

        public OlBodyFormat BodyFormat { get; set; }

        public MailAccount SendUsingAccount { get; set; }
    }

    public class MailInspector
    {
        private readonly OutlookMail mail;

        public MailInspector(OutlookMail mail)
        {
            this.mail = mail;
        }

        public int Left
        {
            // The window geometry is fixed, whereas Outlook reports the inspector window's actual
            // position and size.
            get { return 120; }
        }

        public int Top
        {
            get { return 80; }
        }

        public int Width
        {
            get { return 900; }
        }

        public int Height
        {
            get { return 700; }
        }

        public void Close(OlInspectorClose SaveMode)
        {
            // SaveMode is only printed: nothing is saved or discarded, as Outlook would do.
            mail.Inspector = null;
            Console.WriteLine("[outlook] inspector of \"{0}\" closed ({1})", mail.Subject, SaveMode);
        }
    }

    public class OutlookAttachments
    {
        private readonly OutlookMail mail;

        public OutlookAttachments(OutlookMail mail)
        {
            this.mail = mail;
            Items = new List<MailAttachment>();
        }

        public List<MailAttachment> Items { get; private set; }

        public MailAttachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // Type is ignored and Source is always read as a file path, whereas Outlook also
            // accepts other attachment types and sources.
            var path = (string)Source;
            var data = File.ReadAllBytes(path);
            var limit = mail.Application.MaxAttachmentSizeKB;
            if (limit > 0 && data.Length > limit * 1024L)
            {
                throw new COMException("The attachment size exceeds the allowable limit.", unchecked((int)0x80040610));
            }

            var fileName = System.IO.Path.GetFileName(path);
            var attachment = new MailAttachment(mail, fileName, DisplayName as string ?? fileName, data, Position is int ? (int)Position : 0);
            Items.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.Select(item => ComObject.Wrap(item, "Attachment")).ToList().GetEnumerator();
        }
    }

    public class MailAttachment
    {
        private readonly OutlookMail mail;

        public MailAttachment(OutlookMail mail, string fileName, string displayName, byte[] data, int position)
        {
            this.mail = mail;
            FileName = fileName;
            DisplayName = displayName;
            Data = data;
            Position = position;
        }

        public byte[] Data { get; private set; }

        public string DisplayName { get; private set; }

        public string FileName { get; private set; }

        public int Position { get; private set; }

        public int Size
        {
            get { return Data.Length; }
        }

        /// <summary>olByValue: a copy of a file.</summary>
        public int Type
        {
            get { return 1; }
        }

        public MapiProperties PropertyAccessor
        {
            get
            {
                return new MapiProperties(new Dictionary<string, Func<object>>
                {
                    // PR_ATTACH_METHOD: ATTACH_BY_VALUE
                    { "http://schemas.microsoft.com/mapi/proptag/0x37050003", () => 1 },
                    // PR_ATTACH_DATA_BIN
                    { "http://schemas.microsoft.com/mapi/proptag/0x37010102", () => mail.Signed ? Encoding.ASCII.GetBytes(Convert.ToBase64String(Data, Base64FormattingOptions.InsertLineBreaks)) : Data },
                    // PR_ATTACHMENT_HIDDEN: no attachment here is inline
                    { "http://schemas.microsoft.com/mapi/proptag/0x7FFE000B", () => false },
                });
            }
        }

        public string GetTemporaryFilePath()
        {
            throw new COMException("The attachment has not been opened.", unchecked((int)0x80004005));
        }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Data);
        }

        public void Delete()
        {
            mail.AttachmentList.Remove(this);
        }
    }

    /// <summary>MAPI properties by schema name; an absent one throws MAPI_E_NOT_FOUND.</summary>
    public class MapiProperties
    {
        private readonly Dictionary<string, Func<object>> properties;

        public MapiProperties(Dictionary<string, Func<object>> properties)
        {
            this.properties = properties;
        }

        public object GetProperty(string SchemaName)
        {
            Func<object> value;
            if (!properties.TryGetValue(SchemaName, out value))
            {
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));
            }

            return value();
        }

        public void SetProperty(string SchemaName, object Value)
        {
            // The value lives only in this accessor; because PropertyAccessor builds a new one on
            // each read, a later read no longer sees it, whereas Outlook's SetProperty changes the
            // item.
            properties[SchemaName] = () => Value;
        }
    }

    public class MailRecipients
    {
        private readonly List<MailRecipient> recipients;

        public MailRecipients(List<MailRecipient> recipients)
        {
            this.recipients = recipients;
        }

        public IEnumerator GetEnumerator()
        {
            return recipients.Select(recipient => ComObject.Wrap(recipient, "Recipient")).ToList().GetEnumerator();
        }
    }

    public class MailRecipient
    {
        private readonly Contact contact;

        public MailRecipient(Contact contact, OlMailRecipientType type)
        {
            this.contact = contact;
            Type = (int)type;
            AddressEntry = new SmtpAddressEntry(contact);
        }

        public string Address
        {
            get { return contact.Address; }
        }

        public SmtpAddressEntry AddressEntry { get; set; }

        public string Name
        {
            get { return contact.Name; }
        }

        public int Type { get; set; }

        public bool Resolve()
        {
            // True whenever the address contains "@", whereas Outlook checks the name against its
            // address books.
            return contact.Address.Contains("@");
        }

        public MapiProperties PropertyAccessor
        {
            get
            {
                // PR_SMTP_ADDRESS_W
                return new MapiProperties(new Dictionary<string, Func<object>> { { "http://schemas.microsoft.com/mapi/proptag/0x39FE001F", () => contact.Address } });
            }
        }
    }

    /// <summary>An SMTP (one-off) address entry: no Exchange user, no distribution list.</summary>
    public class SmtpAddressEntry
    {
        private readonly Contact contact;

        public SmtpAddressEntry(Contact contact)
        {
            this.contact = contact;
        }

        public string Address
        {
            get { return contact.Address; }
        }

        public string Name
        {
            get { return contact.Name; }
        }

        /// <summary>olSmtpAddressEntry</summary>
        public int AddressEntryUserType
        {
            get { return 30; }
        }

        public object Members
        {
            get { return null; }
        }

        public MapiProperties PropertyAccessor
        {
            get
            {
                // PR_SMTP_ADDRESS
                return new MapiProperties(new Dictionary<string, Func<object>> { { "http://schemas.microsoft.com/mapi/proptag/0x39FE001E", () => contact.Address } });
            }
        }

        public object GetExchangeUser()
        {
            return null;
        }

        public object GetExchangeDistributionList()
        {
            return null;
        }
    }

    public class MailAccount
    {
        private readonly Contact contact;

        public MailAccount(Contact contact)
        {
            this.contact = contact;
        }

        public string DisplayName
        {
            get { return contact.Name; }
        }

        public string SmtpAddress
        {
            get { return contact.Address; }
        }
    }
}
