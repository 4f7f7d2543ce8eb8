/*
 * Opens the plugin's modal dialogs and keeps their outcome for later calls.
 * ShowEncryptionSelectDialog and ShowEncryptedNotification each store an encryption status, and
 * the first may also store a password. GetEncryptionStatus and GetPassword return these values, so
 * they are meant to be read after a dialog call on the same instance. Password checks from the
 * selection dialog go through IsPasswordValid to the callback that was passed in. ShowNotification
 * maps a notification type to a message box caption and text, and ShowProgressDialog starts a
 * progress window on its own thread.
 */
namespace SafeGuard.OutlookPlugin.UI
{
    using System.Threading;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using SafeGuard.OutlookPlugin.Wrapper.MailItem;
    using SafeGuard.OutlookPlugin.Tracing;
    using System;
    using System.Security;
    using Passphrase;

    /// <summary>
    /// Provides a way to open several kind of Dialogs for the plugin.
    /// </summary>
    internal class DialogHandler : IDialogHandler
    {
        /// <summary>
        /// Set only when the selection dialog ends with OK, and cleared by
        /// ShowEncryptedNotification; GetPassword substitutes an empty SecureString while it is
        /// null.
        /// </summary>
        private SecureString password = null;

        /// <summary>
        /// Starts as Invalid; both dialog methods update it and GetEncryptionStatus reads it back.
        /// </summary>
        private EncryptionStatus status = EncryptionStatus.Invalid;

        private DialogHandlerIsPasswordValidCallback passwordCallback = null;

        /// <summary>
        /// Adapter handed to the selection dialog as its password check; it forwards to the
        /// callback stored by ShowEncryptionSelectDialog, so it has a target only after that method
        /// has run on this instance.
        /// </summary>
        private CheckResult IsPasswordValid(SecureString pwd, out string pwdMessage)
        {
            return this.passwordCallback(pwd, out pwdMessage);
        }
        #region IDialogHandler Members

        /// <summary>
        /// Shows the encryption select dialog
        /// </summary>
        bool IDialogHandler.ShowEncryptionSelectDialog(DialogDefault def, UiControlHelper.InitializeEncryptionDialog initializeEncryptionDialogType, IEnumerable<DataTypes.AttachmentInfo> html, IEnumerable<DataTypes.AttachmentInfo> unknown, DialogHandlerIsPasswordValidCallback pwdCallback)
        {
            // Stored before the dialog is built because the dialog may call IsPasswordValid while
            // it is open.
            this.passwordCallback = pwdCallback;
            // get filenames from attachments
            var affectedAttachments = html != null ? html.Select(elem => elem.FileName).ToList() : null;
            // Null inputs are passed on as null rather than as empty lists; only the file names
            // reach the dialog.
            var affectedUnknownAttachments = unknown != null ? unknown.Select(elem => elem.FileName).ToList() : null;

            TraceFactory.GetTrace().Trace(TraceLevel.Info, "Showing Html5EncryptionDialog with " + def.ToString());
            // True only for DialogDefault.Plain; every other default passes false as the dialog's
            // first argument.
            bool defaultDecrypted = def == DialogDefault.Plain;
            using (var selectDialog = new SelectEncryptionMethods(defaultDecrypted, affectedAttachments, initializeEncryptionDialogType, affectedUnknownAttachments, new UiControlHelper.IsPasswordValidCallback(this.IsPasswordValid)))
            {
                selectDialog.ShowDialog();

                // Only OK copies the password and status out of the dialog; any other result
                // returns false and leaves the values from earlier calls in place.
                if (selectDialog.DialogResult == DialogResult.OK)
                {
                    this.password = selectDialog.Password;
                    this.status = selectDialog.EncryptionStatus;

                    return true;
                }

                return false;
            }
        }

        public bool ShowEncryptedNotification(EncryptionDialogType type, UiControlHelper.InitializeEncryptionDialog initDialogType, IEnumerable<DataTypes.AttachmentInfo> affectedAttachments, IEnumerable<DataTypes.AttachmentInfo> affectedUnknownAttachments = null)
        {
            TraceFactory.GetTrace().Trace(TraceLevel.Info, "Entering ShowEncryptedNotification");

            List<string> affectedAttachmentsFileNames = null;
            if (affectedAttachments != null)
                affectedAttachmentsFileNames = affectedAttachments.Select(x => x.FileName).ToList();

            List<string> affectedUnknownAttachmentsFileNames = null;
            if (affectedUnknownAttachments != null)
                affectedUnknownAttachmentsFileNames = affectedUnknownAttachments.Select(x => x.FileName).ToList();

            // Cleared before any early return, so afterwards GetPassword yields an empty
            // SecureString and the status stays Invalid unless a branch below sets it.
            status = EncryptionStatus.Invalid;
            password = null;

            // user can disable these notification, as the information, that attachments were self encrypted, is available in the user interface
            try
            {
                // With notifications turned off, only the OnlyHtml5 type skips the dialog: the
                // status becomes SelfEncrypted and the call reports confirmation without user
                // input.
                if (!Properties.Settings.Default.ShowEncryptedNotifications && type == EncryptionDialogType.OnlyHtml5)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Notice, "not showing encryption notification as disabled by user");
                    status = EncryptionStatus.SelfEncrypted;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A failure to read the setting is only logged; execution falls through and the
                // dialog is shown.
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, "failed to get ShowEncryptedNotifications value. assuming false. Exception: ", ex);
            }


            SendAttachmentsUnchangedDialog dialog = new SendAttachmentsUnchangedDialog(initDialogType, affectedAttachmentsFileNames, affectedUnknownAttachmentsFileNames);
            dialog.ShowDialog();

            // The status is set from the type alone, whether or not the user confirmed; types
            // other than these two leave it Invalid.
            if (type == EncryptionDialogType.OnlyHtml5)
            {
                this.status = EncryptionStatus.SelfEncrypted;
            }
            if (type == EncryptionDialogType.OnlyNextGenDp)
            {
                this.status = EncryptionStatus.LANVANIAEncrypted;
            }

            bool result = (DialogResult.OK == dialog.DialogResult);

            // The opt-out is stored only when the user confirmed, ticked the disable option and
            // the type is OnlyHtml5, the same case the setting check above can skip.
            if (result && dialog.GetDisableDialog() && type == EncryptionDialogType.OnlyHtml5)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, "User disabled further encryption notification dialogs");
                try
                {
                    Properties.Settings.Default.ShowEncryptedNotifications = false;
                    Properties.Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "failed to set ShowEncryptedNotifications value. not storing value. Exception: ", ex);
                }

            }
            // Disposed only after DialogResult and GetDisableDialog have been read from it.
            dialog.Dispose();

            TraceFactory.GetTrace().Trace(TraceLevel.Info, string.Format("Leaving ShowEncryptedNotification with Confirmed: {0}, status: {1}", result, status));
            return result;
        }

        /// <summary>
        /// Gets the password that was set using the SelectEncryptionMethodDialog
        /// </summary>
        /// <returns>the password that was set using the SelectEncryptionMethodDialog</returns>
        public SecureString GetPassword()
        {
            // Never returns null; with no stored password the caller gets a new empty
            // SecureString.
            if (password == null)
            {
                return new SecureString();
            }
            return password;
        }

        public EncryptionStatus GetEncryptionStatus()
        {
            return status;
        }

        /// <summary>
        /// Shows a notification dialog (accept, info, error)
        /// </summary>
        /// <param name="type">The type of the notification dialog</param>
        public void ShowNotification(NotificationType type)
        {
            // Passes no arguments, so the three Html5 types, which need arguments, throw
            // ArgumentException through this overload.
            this.ShowNotification(type, null);
        }

        public void ShowNotification(NotificationType type, List<string> messageArguments)
        {
            TraceFactory.GetTrace().Trace(TraceLevel.Info, "Entering ShowNotification");

            // Defaults to the generic attachment error; each matching type below overwrites both
            // values, and any type not tested keeps this default.
            string caption = Properties.Resources.ID_EVTENIA_SAFEGUARD + Properties.Resources.MESSAGEBOX_TITLE_CONCATENATION + Properties.Resources.ERROR_ATTACHMENT_TITLE;
            string text = Properties.Resources.ERROR_ENCRYPTING_ATTACHMENTS_MESSAGE;

            if (type == NotificationType.NoKeyringAvailable)
            {
                caption = Properties.Resources.ID_EVTENIA_SAFEGUARD + Properties.Resources.MESSAGEBOX_TITLE_CONCATENATION + Properties.Resources.ERROR_ATTACHMENT_TITLE;
                text = Properties.Resources.ERROR_NO_KEYRING_MESSAGE;
            }

            if (type == NotificationType.Outlook2016RTFMailNotSupported)
            {
                caption = Properties.Resources.ID_EVTENIA_SAFEGUARD + Properties.Resources.MESSAGEBOX_TITLE_CONCATENATION + Properties.Resources.ERROR_ATTACHMENT_TITLE;
                text = Properties.Resources.Outlook2016RTFMail;
            }

            if (type == NotificationType.OutlookAttachmentProblem)
            {
                caption = Properties.Resources.ID_EVTENIA_SAFEGUARD + Properties.Resources.MESSAGEBOX_TITLE_CONCATENATION + Properties.Resources.ERROR_ATTACHMENT_TITLE;
                text = Properties.Resources.OutlookAttachmentProblem;
            }

            if (type == NotificationType.Html5FileEmpty)
            {
                // Argument counts are checked per type: one file name for the empty-file and
                // no-read-access messages, and two values for the size-limit message, filled into
                // format placeholders {0} and {1}.
                if (messageArguments == null || messageArguments.Count < 1)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "ShowNotification: Wrong number of arguments in call for dialog.");
                    throw new ArgumentException("Wrong number of arguments in call for dialog.");
                }

                caption = Properties.Resources.ID_EVTENIA_SAFEGUARD + Properties.Resources.MESSAGEBOX_TITLE_CONCATENATION + Properties.Resources.ERROR_HTML5_ATTACHMENT_TITLE;
                text = string.Format(Properties.Resources.ERROR_HTML5_FILE_EMPTY, messageArguments[0]);
            }

            if (type == NotificationType.Html5FileSizeLimitExceeded)
            {
                if (messageArguments == null || messageArguments.Count < 2)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "ShowNotification: Wrong number of arguments in call for dialog.");
                    throw new ArgumentException("Wrong number of arguments in call for dialog.");
                }

                caption = Properties.Resources.ID_EVTENIA_SAFEGUARD + Properties.Resources.MESSAGEBOX_TITLE_CONCATENATION + Properties.Resources.ERROR_HTML5_ATTACHMENT_TITLE;
                text = string.Format(Properties.Resources.ERROR_HTML5_FILE_SIZE_LIMIT_EXCEEDED, messageArguments[0], messageArguments[1]);
            }

            if (type == NotificationType.Html5NoReadAccess)
            {
                if (messageArguments == null || messageArguments.Count < 1)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "ShowNotification: Wrong number of arguments in call for dialog.");
                    throw new ArgumentException("Wrong number of arguments in call for dialog.");
                }

                caption = Properties.Resources.ID_EVTENIA_SAFEGUARD + Properties.Resources.MESSAGEBOX_TITLE_CONCATENATION + Properties.Resources.ERROR_HTML5_ATTACHMENT_TITLE;
                text = string.Format(Properties.Resources.ERROR_HTML5_FILE_NO_READ_ACCESS, messageArguments[0]);
            }

            // Always an error icon with a single OK button, whatever the type.
            MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows a progress dialog
        /// </summary>
        public IProgressDialog ShowProgressDialog(IMailItem mailItem)
        {
            try
            {
                var pdialog = new ProgressBarDialog();
                // A location of (0,0) is treated as unknown, and the window is centred on screen
                // instead.
                if (mailItem.DialogLocation.X != 0 || mailItem.DialogLocation.Y != 0)
                {
                    // Centres the progress window on the mail window: for a mail window at
                    // (100,50) sized 800x600 and a 300x100 dialog, X = 100 + 400 - 150 = 350 and Y
                    // = 50 + 300 - 50 = 300.
                    pdialog.Location = new System.Drawing.Point(mailItem.DialogLocation.X + mailItem.DialogSize.Width / 2 - pdialog.Width / 2, mailItem.DialogLocation.Y + mailItem.DialogSize.Height / 2 - pdialog.Height / 2);
                    pdialog.StartPosition = FormStartPosition.Manual;
                }
                else
                {
                    pdialog.StartPosition = FormStartPosition.CenterScreen;
                }

                // ShowDialog blocks, so it runs on a separate thread, which lets this method
                // return while the window stays open.
                new Thread(new ThreadStart(() =>
                {
                    pdialog.ShowDialog();
                })).Start();

                // Waits up to 5000 ms for the dialog to signal that it is shown; on timeout null
                // is returned while the started thread keeps running.
                if (!pdialog.DialogShown.WaitOne(5000))
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Failed to create progress dialog");
                    return null;
                }

                return pdialog;
            }
            catch (Exception ex)
            {
                // Any exception while creating or starting the dialog is logged and also yields
                // null, so callers must handle a null progress dialog.
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Failed to create progress dialog: ", ex);
                return null;
            }
        }
        #endregion
    }
}
