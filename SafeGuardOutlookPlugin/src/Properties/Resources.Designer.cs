//------------------------------------------------------------------------------
// Strongly typed access to the add-in's strings in Resources.resx (written in the form that
// ResXFileCodeGenerator gives).
//------------------------------------------------------------------------------

namespace SafeGuard.OutlookPlugin.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SafeGuard.OutlookPlugin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ERROR_ATTACHMENT_TITLE { get { return ResourceManager.GetString("ERROR_ATTACHMENT_TITLE", resourceCulture); } }
        internal static string ERROR_ENCRYPTING_ATTACHMENTS_MESSAGE { get { return ResourceManager.GetString("ERROR_ENCRYPTING_ATTACHMENTS_MESSAGE", resourceCulture); } }
        internal static string ERROR_HTML5_ATTACHMENT_TITLE { get { return ResourceManager.GetString("ERROR_HTML5_ATTACHMENT_TITLE", resourceCulture); } }
        internal static string ERROR_HTML5_FILE_EMPTY { get { return ResourceManager.GetString("ERROR_HTML5_FILE_EMPTY", resourceCulture); } }
        internal static string ERROR_HTML5_FILE_NO_READ_ACCESS { get { return ResourceManager.GetString("ERROR_HTML5_FILE_NO_READ_ACCESS", resourceCulture); } }
        internal static string ERROR_HTML5_FILE_SIZE_LIMIT_EXCEEDED { get { return ResourceManager.GetString("ERROR_HTML5_FILE_SIZE_LIMIT_EXCEEDED", resourceCulture); } }
        internal static string ERROR_NO_KEYRING_MESSAGE { get { return ResourceManager.GetString("ERROR_NO_KEYRING_MESSAGE", resourceCulture); } }
        internal static string ID_ATTACHMENTS { get { return ResourceManager.GetString("ID_ATTACHMENTS", resourceCulture); } }
        internal static string ID_CHOOSE_HOW_TO_SEND { get { return ResourceManager.GetString("ID_CHOOSE_HOW_TO_SEND", resourceCulture); } }
        internal static string ID_EVTENIA_SAFEGUARD { get { return ResourceManager.GetString("ID_EVTENIA_SAFEGUARD", resourceCulture); } }
        internal static string ID_HTML_LIST_DESC { get { return ResourceManager.GetString("ID_HTML_LIST_DESC", resourceCulture); } }
        internal static string ID_LABLE_PLAIN_DESC { get { return ResourceManager.GetString("ID_LABLE_PLAIN_DESC", resourceCulture); } }
        internal static string ID_PASSWORD_DESC { get { return ResourceManager.GetString("ID_PASSWORD_DESC", resourceCulture); } }
        internal static string ID_PWD_DOES_NOT_MATCH { get { return ResourceManager.GetString("ID_PWD_DOES_NOT_MATCH", resourceCulture); } }
        internal static string ID_PWD_EMPTY { get { return ResourceManager.GetString("ID_PWD_EMPTY", resourceCulture); } }
        internal static string ID_PWD_FOUND_IN_BODY { get { return ResourceManager.GetString("ID_PWD_FOUND_IN_BODY", resourceCulture); } }
        internal static string ID_PWD_FOUND_IN_SUBJECT { get { return ResourceManager.GetString("ID_PWD_FOUND_IN_SUBJECT", resourceCulture); } }
        internal static string ID_RADIO_BTN_HTML { get { return ResourceManager.GetString("ID_RADIO_BTN_HTML", resourceCulture); } }
        internal static string ID_RADIO_BTN_PLAIN { get { return ResourceManager.GetString("ID_RADIO_BTN_PLAIN", resourceCulture); } }
        internal static string ID_SENDING_SENSITIVE_FILES { get { return ResourceManager.GetString("ID_SENDING_SENSITIVE_FILES", resourceCulture); } }
        internal static string ID_UNKNOWN_LIST_DESC { get { return ResourceManager.GetString("ID_UNKNOWN_LIST_DESC", resourceCulture); } }
        internal static string INVALID_PWD { get { return ResourceManager.GetString("INVALID_PWD", resourceCulture); } }
        internal static string MESSAGEBOX_TITLE_CONCATENATION { get { return ResourceManager.GetString("MESSAGEBOX_TITLE_CONCATENATION", resourceCulture); } }
        internal static string Outlook2016RTFMail { get { return ResourceManager.GetString("Outlook2016RTFMail", resourceCulture); } }
        internal static string OutlookAttachmentProblem { get { return ResourceManager.GetString("OutlookAttachmentProblem", resourceCulture); } }
        internal static string SEC { get { return ResourceManager.GetString("SEC", resourceCulture); } }
    }
}
