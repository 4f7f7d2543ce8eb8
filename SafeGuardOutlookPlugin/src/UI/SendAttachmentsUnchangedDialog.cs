/*
 * The notice shown before attachments that cannot be encrypted again (already protected with a
 * password, or encrypted with a key the user does not hold) are sent as they are: it lists them;
 * OK sends, Cancel keeps the mail. "Don't show again" is offered only with the notice for
 * password-protected attachments alone, the one the user can switch off.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using SafeGuard.OutlookPlugin.UI.DialogActions;

namespace SafeGuard.OutlookPlugin.UI
{
    public partial class SendAttachmentsUnchangedDialog : Form
    {
        public SendAttachmentsUnchangedDialog(UiControlHelper.InitializeEncryptionDialog initDialogType, List<string> affectedAttachments, List<string> affectedUnknownAttachments)
        {
            InitializeComponent();

            this.Text = Properties.Resources.ID_EVTENIA_SAFEGUARD;
            this.checkBoxDontShowAgain.Visible = initDialogType == UiControlHelper.InitializeEncryptionDialog.Html5ConfirmationDialog;

            var attachmentsControl = new DisplayListAttachmentsControl(
                affectedAttachments != null ? UiControlHelper.CreateListText(affectedAttachments) : null, Properties.Resources.ID_HTML_LIST_DESC,
                affectedUnknownAttachments != null ? UiControlHelper.CreateListText(affectedUnknownAttachments) : null, Properties.Resources.ID_UNKNOWN_LIST_DESC,
                this.labelMessage.Width);
            this.flowLayoutPanel1.Controls.Add(attachmentsControl);
            this.flowLayoutPanel1.Controls.SetChildIndex(attachmentsControl, 1);
        }

        public bool GetDisableDialog()
        {
            return this.checkBoxDontShowAgain.Checked;
        }
    }
}
