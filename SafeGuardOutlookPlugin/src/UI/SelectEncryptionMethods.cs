/*
 * The encryption choice dialog for mail to external recipients. HtmlAndPlainControl offers to
 * protect the attachments with a password (HTML5) or to send them unencrypted; the Ngdp dialogs,
 * shown when attachments encrypted with a known key are present, also offer to send them
 * encrypted with the company key. Attachments that stay unchanged (password-protected or
 * encrypted with an unknown key) are listed above. OK closes the dialog only when the password
 * passes UiControlHelper.CheckPassword; Enter in the confirmation box acts as OK.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;

using SafeGuard.OutlookPlugin.UI.DialogActions;

namespace SafeGuard.OutlookPlugin.UI
{
    public partial class SelectEncryptionMethods : Form
    {
        private readonly UiControlHelper.IsPasswordValidCallback passwordCallback;

        internal SelectEncryptionMethods(bool defaultDecrypted, List<string> affectedAttachments, UiControlHelper.InitializeEncryptionDialog initDialogType, List<string> affectedUnknownAttachments, UiControlHelper.IsPasswordValidCallback passwordCallback)
        {
            InitializeComponent();

            this.passwordCallback = passwordCallback;
            this.Text = Properties.Resources.ID_EVTENIA_SAFEGUARD;
            this.EncryptionStatus = EncryptionStatus.Invalid;

            if (affectedAttachments != null || affectedUnknownAttachments != null)
            {
                var attachmentsControl = new DisplayListAttachmentsControl(
                    affectedAttachments != null ? UiControlHelper.CreateListText(affectedAttachments) : null, Properties.Resources.ID_HTML_LIST_DESC,
                    affectedUnknownAttachments != null ? UiControlHelper.CreateListText(affectedUnknownAttachments) : null, Properties.Resources.ID_UNKNOWN_LIST_DESC,
                    this.htmlAndPlainControl.Width);
                this.flowLayoutPanel1.Controls.Add(attachmentsControl);
                this.flowLayoutPanel1.Controls.SetChildIndex(attachmentsControl, 0);
            }

            this.buttonEncrypted.Visible = initDialogType == UiControlHelper.InitializeEncryptionDialog.NgdpPasswordDialog
                || initDialogType == UiControlHelper.InitializeEncryptionDialog.UnknownNgdpPasswordDialog
                || initDialogType == UiControlHelper.InitializeEncryptionDialog.HtmlNgdpPasswordDialog;

            this.htmlAndPlainControl.SetPlainActive(defaultDecrypted);
            this.htmlAndPlainControl.EnterKeyPressed += this.Confirm;
        }

        public SecureString Password { get; private set; }

        public EncryptionStatus EncryptionStatus { get; private set; }

        private void Confirm()
        {
            var status = this.htmlAndPlainControl.EncryptionStatus;
            if (status == EncryptionStatus.SelfEncrypted)
            {
                if (!UiControlHelper.CheckPassword(this.htmlAndPlainControl.GetPassword(), this.htmlAndPlainControl.GetPasswordConfirm(), this.passwordCallback))
                {
                    return;
                }
                this.Password = this.htmlAndPlainControl.GetPassword();
            }

            this.EncryptionStatus = status;
            this.DialogResult = DialogResult.OK;
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            this.Confirm();
        }

        private void ButtonEncryptedClick(object sender, EventArgs e)
        {
            this.EncryptionStatus = EncryptionStatus.LANVANIAEncrypted;
            this.DialogResult = DialogResult.OK;
        }
    }
}
