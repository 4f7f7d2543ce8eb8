/*
 * Declares the part of the Outlook object model that the plugin calls: the application and its
 * session, mail items, recipients, attachments, address entries, user properties and property
 * accessors. It also declares the Outlook enumerations whose numbers cross the COM boundary. Each
 * interface is matched to Outlook's real type by its GUID and TypeIdentifier, so a COM object
 * handed over by Outlook can be cast to these types and called. The DispId on a member is the
 * dispatch number from Outlook's type library, and it must stay equal to that number. Strings
 * travel as BSTR and object parameters as VARIANT.
 */
namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>Represents a recipient for a Microsoft Outlook item, including a personal distribution list entry.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063045-0000-0000-C000-000000000046")]
    public interface Recipient
    {
        /// <summary>Gets or sets the AddressEntry object associated with the Recipient object. Read/write.</summary>
        [System.Runtime.InteropServices.DispIdAttribute(121)]
        AddressEntry AddressEntry
        {
            // Returns the entry as a COM interface pointer wrapped by the runtime. From it the
            // caller reaches Address, Name, the user type and the Exchange lookups declared on
            // AddressEntry.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(121)]
            get;

            // The getter and setter share DispId 121 because COM models a read/write property as
            // one dispatch member with get and put forms. The setter takes the entry In only, as
            // an interface pointer.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(121)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }

        /// <summary>Indicates the display name for the object. Read-only.</summary>
        [System.Runtime.InteropServices.DispIdAttribute(12289)]
        global::System.String Name
        {
            // Name arrives as a COM BSTR and is converted to a .NET string on each read. No setter
            // is declared, which matches the read-only property.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(12289)]
            get;
        }

        /// <summary>Gets or sets the type of the recipient. Read/Write.</summary>
        [System.Runtime.InteropServices.DispIdAttribute(3093)]
        global::System.Int32 Type
        {
            // Type is a plain Int32 rather than OlMailRecipientType, so callers compare or cast it
            // themselves. Following the enum below, 1 is olTo, 2 is olCC and 3 is olBCC, so a
            // recipient reading 2 is a carbon copy.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3093)]
            get;

            // Writing Type moves the recipient between To, CC and BCC by number. Nothing on this
            // side keeps the value within the range 1 to 3 of OlMailRecipientType.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(3093)]
            [param: System.Runtime.InteropServices.In]
            set;
        }


        /// <summary>Indicates whether the specified recipient can be resolved.</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(113)]
        bool Resolve();

        /// <summary>Provides access to properties that are not exposed directly by the Outlook object model.</summary>
        [System.Runtime.InteropServices.DispIdAttribute(64253)]
        PropertyAccessor PropertyAccessor
        {
            // Gives a PropertyAccessor bound to this recipient. Through it, MAPI properties with
            // no member here are read by schema name.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(64253)]
            get;
        }
    }

    /// <summary>Represents the properties of an item that are defined by the user.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("0006303D-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMemberAttribute("Item")]
    public interface UserProperties : System.Collections.IEnumerable
    {

        /// <summary>
        /// Creates a named user property of the given OlUserPropertyType. AddToFolderFields and
        /// DisplayFormat are Optional VARIANT parameters; if a C# caller omits them, Type.Missing
        /// is passed so that Outlook applies its defaults.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispIdAttribute(102)]
        UserProperty Add([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In] OlUserPropertyType Type, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object AddToFolderFields, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object DisplayFormat);
        /// <summary>
        /// Looks up a user property of this collection by Name. Custom is an optional VARIANT that
        /// may be omitted in the same way as the optional parameters of Add.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        [System.Runtime.InteropServices.DispIdAttribute(103)]
        UserProperty Find([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Custom);
    }

    /// <summary>Represents a property that has been added by the user.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063042-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMemberAttribute("Value")]
    public interface UserProperty
    {
        /// <summary>
        /// DispId 0 is the COM default member, which is why the interface names Value as its
        /// DefaultMember. Late-bound code that reads the object itself gets this property.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        object Value
        {
            // Value is marshalled as a VARIANT and comes back as object. For a property added as
            // olInteger, the caller unboxes the integer itself.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            get;

            // The setter passes the object In as a VARIANT. No conversion to the property's
            // OlUserPropertyType happens on this side of the boundary.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    ///     Represents an AppointmentItem
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063033-0000-0000-C000-000000000046")]
    public interface _AppointmentItem
    {
        /// <summary>
        /// The same DispId 63510 is used for UserProperties on appointment, contact, mail and task
        /// items. Dispatch calls therefore reach the collection the same way on each of these item
        /// kinds.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63510)]
        UserProperties UserProperties
        {
            // Returns the appointment's UserProperties collection as an interface pointer. It is
            // the only member declared for appointments.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(63510)]
            get;
        }
    }

    /// <summary>
    ///     Represents a ContactItem
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063021-0000-0000-C000-000000000046")]
    public interface _ContactItem
    {
        /// <summary>
        /// Contact items expose their user-defined fields through the same UserProperties type that
        /// mail, task and appointment items use.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63510)]
        UserProperties UserProperties
        {
            // This getter is the only member declared for contacts. A contact COM object has to be
            // cast to this interface, matched by its GUID, before the getter can be called.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(63510)]
            get;
        }
    }

    /// <summary>
    ///     Represents a MailItem
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063034-0000-0000-C000-000000000046")]
    public interface _MailItem
    {
        /// <summary>
        /// Leads from a mail item back to the Outlook Application, so Session, Version and the
        /// ItemSend event can be reached from an item alone.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61440)]
        Application Application
        {
            // Returned as an interface pointer and wrapped as Application, which combines
            // _Application with ApplicationEvents_11_Event.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(61440)]
            get;
        }

        /// <summary>
        /// The item's live attachment collection. Calling Attachments.Add or Attachment.Delete
        /// changes the mail itself, not a copy of it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63509)]
        Attachments Attachments
        {
            // The collection derives from IEnumerable, so callers walk it with foreach and receive
            // Attachment objects.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(63509)]
            get;
        }

        /// <summary>
        /// Body is the plain-text body and HTMLBody holds the HTML form. BodyFormat tells which of
        /// the two Outlook treats as the message format.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(37120)]
        string Body
        {
            // Read as a BSTR and converted to a .NET string. Every read calls into Outlook again,
            // so repeated reads are repeated COM calls.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(37120)]
            get;

            // Passes the new text In as a BSTR and replaces the plain-text body that Outlook holds
            // for the item.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(37120)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// GetInspector is a property despite its name. Reading it returns the Inspector window for
        /// the item.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(61502)]
        Inspector GetInspector
        {
            // Returned as an interface pointer. The Inspector it gives exposes the window bounds
            // Left, Top, Width and Height, and Close.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(61502)]
            get;
        }

        /// <summary>
        /// Subject is read and written as a BSTR under DispId 55. That number must match Outlook's
        /// exactly, as every DispId in this interface must.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(55)]
        string Subject
        {
            // Each read converts the BSTR to a new .NET string. Changing the returned string does
            // not change the mail.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(55)]
            get;

            // Writing Subject replaces the item's subject with the given text, passed In as a
            // BSTR.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(55)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// The mail item's UserProperties, under the same DispId 63510 used for appointments,
        /// contacts and tasks.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63510)]
        UserProperties UserProperties
        {
            // Returns the collection on which Add and Find create and look up named user
            // properties of this mail.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(63510)]
            get;
        }

        /// <summary>
        /// Removes the mail item from Outlook. Any wrapper that still holds this COM object
        /// afterwards refers to a deleted item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(61514)]
        void Delete();

        /// <summary>
        /// Opens the item in an inspector. Modal is an optional VARIANT; if it is omitted,
        /// Type.Missing is passed and Outlook uses its default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(61606)]
        void Display([System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Modal);

        /// <summary>
        /// Writes the item to Path. Type is an optional VARIANT naming the save format, and leaving
        /// it out lets Outlook choose. A .msg file saved this way can be opened again with
        /// NameSpace.OpenSharedItem.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(61521)]
        void SaveAs([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type);

        /// <summary>
        /// HTMLBody is the HTML form of the body, held beside Body under a different DispId, 62468.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(62468)]
        string HTMLBody
        {
            // Read as a BSTR, so the whole HTML document crosses the COM boundary on every read.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(62468)]
            get;

            // Replaces the HTML body with the given text, passed In as a BSTR.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(62468)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Holds the To, CC and BCC recipients together in one collection. Callers separate them by
        /// each Recipient's Type.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63508)]
        Recipients Recipients
        {
            // Enumerating the collection yields Recipient objects, whose AddressEntry leads to
            // addresses and to Exchange details.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(63508)]
            get;
        }

        /// <summary>
        /// Read-only flag telling whether the item has already been sent. Only a getter is
        /// declared, so the flag cannot be written through this interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(62466)]
        bool Sent
        {
            // Returned as a plain bool with no marshalling attribute, since a VARIANT_BOOL maps to
            // bool by default.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(62466)]
            get;
        }

        /// <summary>
        /// BodyFormat crosses COM as the integer value of OlBodyFormat: 1 is plain, 2 is HTML and 3
        /// is rich text.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(64073)]
        OlBodyFormat BodyFormat
        {
            // A value from Outlook outside 1 to 3 still converts to OlBodyFormat, because a C#
            // enum can hold any int, but it matches none of the named members.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(64073)]
            get;

            // The setter sends the enum's number unchanged. A value cast from an int outside 1 to
            // 3 reaches Outlook as that int.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(64073)]
            [param: System.Runtime.InteropServices.In]
            set;
        }

        /// <summary>
        /// The Account through which the mail goes out. Its DisplayName and SmtpAddress are
        /// declared on Account below.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(64209)]
        Account SendUsingAccount
        {
            // The getter and setter share DispId 64209 as the get and put forms of one property.
            // Both pass the account as an interface pointer.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(64209)]
            get;

            // Takes an Account object obtained from Outlook and passes it In as an interface
            // pointer.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispIdAttribute(64209)]
            [param: System.Runtime.InteropServices.In]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
    }

    /// <summary>
    ///     Represents a TaskItem
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063035-0000-0000-C000-000000000046")]
    public interface _TaskItem
    {
        /// <summary>
        /// Task items carry user-defined fields through the same UserProperties collection type,
        /// again under DispId 63510.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(63510)]
        UserProperties UserProperties
        {
            // Returns the task's UserProperties as an interface pointer. It is the only member
            // declared for tasks.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            [System.Runtime.InteropServices.DispIdAttribute(63510)]
            get;
        }
    }

    /// <summary>Represents the entire Microsoft Outlook application.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063001-0000-0000-C000-000000000046")]
    public interface _Application
    {
        /// <summary>Returns the NameSpace object for the current session. Read-only.</summary>
        NameSpace Session { get; }

        /// <summary>Returns the number of the version of Outlook. Read-only.</summary>
        string Version { get; }
    }

    /// <summary>Represents the handler of the ItemSend event: Cancel set to true stops the send.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_ItemSendEventHandler")]
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);

    /// <summary>The events of the Application object.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_Event")]
    public interface ApplicationEvents_11_Event
    {
        /// <summary>Occurs whenever an item is sent, through the Send method or when the user sends it in an inspector.</summary>
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
    }

    /// <summary>Represents the entire Microsoft Outlook application, with its events.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063001-0000-0000-C000-000000000046")]
    public interface Application : _Application, ApplicationEvents_11_Event
    {
    }

    /// <summary>Represents the messaging session ("MAPI").</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063002-0000-0000-C000-000000000046")]
    public interface NameSpace
    {
        /// <summary>Returns the currently logged-on user as a Recipient object. Read-only.</summary>
        Recipient CurrentUser { get; }

        /// <summary>Indicates whether the user is working offline. Read-only.</summary>
        bool Offline { get; }

        /// <summary>Returns the connection mode of the primary Exchange account. Read-only.</summary>
        OlExchangeConnectionMode ExchangeConnectionMode { get; }

        /// <summary>Opens a shared item from a file (for example a .msg file).</summary>
        object OpenSharedItem([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);
    }

    /// <summary>Represents a mail message.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063034-0000-0000-C000-000000000046")]
    public interface MailItem : _MailItem
    {
    }

    /// <summary>Represents the window in which an Outlook item is displayed.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063005-0000-0000-C000-000000000046")]
    public interface Inspector
    {
        /// <summary>
        /// The horizontal screen position of the inspector window's left edge. With Left 100 and
        /// Width 800, the window spans x from 100 to 900.
        /// </summary>
        int Left { get; }

        /// <summary>
        /// The vertical screen position of the window's top edge. With Top 50 and Height 600, the
        /// window spans y from 50 to 650.
        /// </summary>
        int Top { get; }

        /// <summary>
        /// The width of the window, read together with Left to find its right edge.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// The height of the window, read together with Top to find its bottom edge.
        /// </summary>
        int Height { get; }

        /// <summary>Closes the inspector and optionally saves the changes to the displayed item.</summary>
        void Close([System.Runtime.InteropServices.In] OlInspectorClose SaveMode);
    }

    /// <summary>Represents the window in which the contents of a folder are displayed.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063003-0000-0000-C000-000000000046")]
    public interface Explorer
    {
    }

    /// <summary>Contains the Attachment objects of an Outlook item.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("0006303C-0000-0000-C000-000000000046")]
    public interface Attachments : System.Collections.IEnumerable
    {
        /// <summary>Creates a new attachment from a file in the Attachments collection.</summary>
        Attachment Add([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Source, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Position, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.OptionalAttribute, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object DisplayName);
    }

    /// <summary>Represents a document or link to a document contained in an Outlook item.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("00063007-0000-0000-C000-000000000046")]
    public interface Attachment
    {
        /// <summary>
        /// The name shown for the attachment in the mail. It is a separate property from FileName,
        /// so the two can hold different text.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The file name under which the attachment is stored. It is read-only here.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// The attachment's place within the item's body, as an int.
        /// </summary>
        int Position { get; }

        /// <summary>Returns the size in bytes of the attachment. Read-only.</summary>
        int Size { get; }

        /// <summary>
        /// olByValue (1) marks a file copied into the mail and olEmbeddeditem (5) an attached
        /// Outlook item. Any other value Outlook returns still converts, but matches no member.
        /// </summary>
        OlAttachmentType Type { get; }

        /// <summary>
        /// Gives access to the attachment's MAPI properties by schema name, through GetProperty and
        /// SetProperty.
        /// </summary>
        PropertyAccessor PropertyAccessor { get; }

        /// <summary>Returns the full path of the temporary file that Outlook made for the attachment.</summary>
        string GetTemporaryFilePath();

        /// <summary>Saves the attachment to the specified path.</summary>
        void SaveAsFile([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

        /// <summary>
        /// Removes this attachment from its mail item's Attachments collection.
        /// </summary>
        void Delete();
    }

    /// <summary>Provides the ability to create, get, set, and delete properties on objects.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("0006302D-0000-0000-C000-000000000046")]
    public interface PropertyAccessor
    {
        /// <summary>Returns the value of the property named by its MAPI schema name.</summary>
        dynamic GetProperty([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SchemaName);

        /// <summary>Sets the value of the property named by its MAPI schema name.</summary>
        void SetProperty([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SchemaName, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Value);
    }

    /// <summary>Contains the Recipient objects of an Outlook item.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("0006303B-0000-0000-C000-000000000046")]
    public interface Recipients : System.Collections.IEnumerable
    {
    }

    /// <summary>Represents a person, group or public folder to which the messaging system can deliver messages.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("0006304B-0000-0000-C000-000000000046")]
    public interface AddressEntry
    {
        /// <summary>
        /// The entry's address as Outlook stores it. For an Exchange user this can be an
        /// Exchange-internal address; the SMTP form comes from
        /// GetExchangeUser().PrimarySmtpAddress.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// The display name of the entry, which can differ from Recipient.Name for the same person.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Tells the kind of entry. Value 1 is an Exchange distribution list read through
        /// GetExchangeDistributionList, 11 is a personal list read through Members, and 30 is a
        /// plain SMTP entry.
        /// </summary>
        OlAddressEntryUserType AddressEntryUserType { get; }

        /// <summary>Returns the members of a distribution list. Read-only.</summary>
        AddressEntries Members { get; }

        /// <summary>
        /// Reads MAPI properties of the address entry that have no member here, by schema name.
        /// </summary>
        PropertyAccessor PropertyAccessor { get; }

        /// <summary>Returns the ExchangeUser of an Exchange mailbox user, else null.</summary>
        ExchangeUser GetExchangeUser();

        /// <summary>Returns the ExchangeDistributionList of an Exchange distribution list, else null.</summary>
        ExchangeDistributionList GetExchangeDistributionList();
    }

    /// <summary>Contains AddressEntry objects.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("0006304A-0000-0000-C000-000000000046")]
    public interface AddressEntries : System.Collections.IEnumerable
    {
    }

    /// <summary>Represents a Microsoft Exchange mailbox user.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("000630C9-0000-0000-C000-000000000046")]
    public interface ExchangeUser
    {
        /// <summary>
        /// The SMTP address of the Exchange mailbox, as opposed to the form held in
        /// AddressEntry.Address.
        /// </summary>
        string PrimarySmtpAddress { get; }
    }

    /// <summary>Represents an Exchange distribution list.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("000630CA-0000-0000-C000-000000000046")]
    public interface ExchangeDistributionList
    {
        /// <summary>
        /// Returns the entries that make up the list. A member can itself be a distribution list,
        /// so expanding a list fully means checking each entry's AddressEntryUserType again.
        /// </summary>
        AddressEntries GetExchangeDistributionListMembers();
    }

    /// <summary>Represents an account of the current profile.</summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("000630C5-0000-0000-C000-000000000046")]
    public interface Account
    {
        /// <summary>
        /// The account's display name as shown in the profile.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The SMTP address the account sends from.
        /// </summary>
        string SmtpAddress { get; }
    }

    /// <summary>
    /// Three body formats are declared. Their numbers cross COM as ints and must equal Outlook's
    /// own values.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlBodyFormat")]
    public enum OlBodyFormat
    {
        /// <summary>
        /// Value 1: the mail is plain text.
        /// </summary>
        olFormatPlain = 1,
        /// <summary>
        /// Value 2: the mail is HTML, and its content is held in HTMLBody.
        /// </summary>
        olFormatHTML = 2,
        /// <summary>
        /// Value 3: the mail is rich text.
        /// </summary>
        olFormatRichText = 3
    }

    /// <summary>
    /// Two attachment types are named. A value other than 1 or 5 still converts, so a switch over
    /// the type needs a default branch.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlAttachmentType")]
    public enum OlAttachmentType
    {
        /// <summary>
        /// Value 1: a copy of a file stored in the item.
        /// </summary>
        olByValue = 1,
        /// <summary>
        /// Value 5: an Outlook item attached inside the mail.
        /// </summary>
        olEmbeddeditem = 5
    }

    /// <summary>
    /// The values are not consecutive (1, 11, 30, 40), and any other user type Outlook returns
    /// arrives unnamed.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlAddressEntryUserType")]
    public enum OlAddressEntryUserType
    {
        /// <summary>
        /// Value 1: an Exchange distribution list, whose members come from
        /// GetExchangeDistributionListMembers.
        /// </summary>
        olExchangeDistributionListAddressEntry = 1,
        /// <summary>
        /// Value 11: a personal distribution list, whose members come from AddressEntry.Members.
        /// </summary>
        olOutlookDistributionListAddressEntry = 11,
        /// <summary>
        /// Value 30: a plain SMTP address entry.
        /// </summary>
        olSmtpAddressEntry = 30,
        /// <summary>
        /// Value 40: an entry of another kind.
        /// </summary>
        olOtherAddressEntry = 40
    }

    /// <summary>
    /// Recipient.Type is an Int32, so callers compare it with (int)olCC, which is 2, or cast the
    /// int to this enum.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlMailRecipientType")]
    public enum OlMailRecipientType
    {
        /// <summary>
        /// Value 1: the recipient is on the To line.
        /// </summary>
        olTo = 1,
        /// <summary>
        /// Value 2: the recipient is on the CC line.
        /// </summary>
        olCC = 2,
        /// <summary>
        /// Value 3: the recipient is on the BCC line.
        /// </summary>
        olBCC = 3
    }

    /// <summary>
    /// Passed to Inspector.Close to choose what happens to unsaved changes.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlInspectorClose")]
    public enum OlInspectorClose
    {
        /// <summary>
        /// Value 1 closes the inspector without saving changes to the displayed item.
        /// </summary>
        olDiscard = 1
    }

    /// <summary>
    /// The modes are spaced in steps of 100 as Outlook defines them, and five of them are named.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlExchangeConnectionMode")]
    public enum OlExchangeConnectionMode
    {
        /// <summary>
        /// Value 0 means the profile has no Exchange account. Comparing against it separates
        /// non-Exchange profiles from the offline and disconnected states.
        /// </summary>
        olNoExchange = 0,
        /// <summary>
        /// Value 100: Exchange is offline.
        /// </summary>
        olOffline = 100,
        /// <summary>
        /// Value 200: cached mode, working offline.
        /// </summary>
        olCachedOffline = 200,
        /// <summary>
        /// Value 300: Exchange is disconnected.
        /// </summary>
        olDisconnected = 300,
        /// <summary>
        /// Value 400: cached mode, disconnected.
        /// </summary>
        olCachedDisconnected = 400
    }

    /// <summary>
    /// The Type argument of UserProperties.Add. Only one member is declared.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlUserPropertyType")]
    public enum OlUserPropertyType
    {
        /// <summary>
        /// Value 20 creates a user property that holds whole numbers.
        /// </summary>
        olInteger = 20
    }

    /// <summary>
    /// A number display format, of the kind the DisplayFormat VARIANT of UserProperties.Add
    /// accepts.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlFormatNumber")]
    public enum OlFormatNumber
    {
        /// <summary>
        /// Value 1 shows all digits of the number.
        /// </summary>
        olFormatNumberAllDigits = 1
    }
}
