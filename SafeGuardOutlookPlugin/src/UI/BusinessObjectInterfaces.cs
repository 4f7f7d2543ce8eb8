/*
 * Declares the dialog layer's contract and the enums that drive it. IDialogHandler shows the
 * encryption selection dialog and notifications, and GetPassword and GetEncryptionStatus expose
 * what the user chose. A password can be checked while the dialog is open through a
 * DialogHandlerIsPasswordValidCallback, which returns a CheckResult and a message.
 */
using System.Collections.Generic;
using System.Security;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Passphrase;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;

namespace SafeGuard.OutlookPlugin.UI
{
    internal delegate CheckResult DialogHandlerIsPasswordValidCallback(SecureString password, out string pwdMessage);

    internal delegate IDialogHandler CreateDialogHandlerDelegate();

    public enum NotificationType
    {
        GeneralNotification,
        AttachmentReplacementFailed,
        NoKeyringAvailable,
        Html5FileEmpty,
        Html5FileSizeLimitExceeded,
        Html5NoReadAccess,
        Outlook2016RTFMailNotSupported,
        OutlookAttachmentProblem
    }

    public enum SpecialDialog
    {
        None,
        InAppMode,
        NoKeyringMode
    }

    public enum EncryptionDialogType
    {
        AllPossible,
        OnlyHtml5,
        OnlyNextGenDp
    }

    public enum DialogDefault
    {
        /// <summary>
        /// DialogDefault has the explicit values 1 and 2, so default(DialogDefault), which is 0, is
        /// neither Html nor Plain.
        /// </summary>
        Html = 1,
        Plain = 2
    }

    internal interface IDialogHandler
    {
        /// <summary>
        /// The html, unknown and pwdCallback parameters default to null, so a caller can pass only
        /// the default choice and the init delegate.
        /// </summary>
        bool ShowEncryptionSelectDialog(DialogDefault def, UiControlHelper.InitializeEncryptionDialog initDialog, IEnumerable<AttachmentInfo> html = null, IEnumerable<AttachmentInfo> unknown = null, DialogHandlerIsPasswordValidCallback pwdCallback = null);
        SecureString GetPassword();
        EncryptionStatus GetEncryptionStatus();
        void ShowNotification(NotificationType type);
        void ShowNotification(NotificationType type, List<string> messageArguments);
        bool ShowEncryptedNotification(EncryptionDialogType type, UiControlHelper.InitializeEncryptionDialog initDialogType, IEnumerable<AttachmentInfo> affectedAttachments, IEnumerable<AttachmentInfo> affectedUnknownAttachments = null);
        /// <summary>
        /// Takes the mail item the progress applies to and returns an IProgressDialog, which is
        /// updated with UpdateProgress and closed with CloseWindow.
        /// </summary>
        IProgressDialog ShowProgressDialog(IMailItem mailItem);
    }

    public interface IProgressDialog
    {
        void UpdateProgress(int val);
        void CloseWindow();
    }
}
