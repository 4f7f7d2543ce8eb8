/*
 * Builds a fixed-size localized dialog whose texts are chosen once, in the constructor, from the
 * dialog type, flavor and restart flag. The constructor sets the thread culture, lays out the
 * controls, then calls one of three setup methods that fill the main label and OK button text and
 * show or hide the info labels. A negative error code is shown as its system message. OK and
 * Postpone close the form with OK or Cancel for the caller to read, and F1 opens a help topic
 * chosen by the dialog type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;

namespace BitLockerPinSetter
{
    using DialogTypeEnum = DialogType.Enum;

    public class TpmForm : Form, ISecureInput
    {
        /// <summary>
        /// Flag values passed to mouse_event to press and then release the left button.
        /// </summary>
        private const uint MouseEventLeftDown = 0x0002;

        private const uint MouseEventLeftUp = 0x0004;

        private DialogType.Enum DialogType;

        private DialogFlavor.Enum Flavor;

        private bool AskAgain;

        /// <summary>
        /// Set on the first Activated event so the simulated click happens only once, not each time
        /// the form regains focus.
        /// </summary>
        private bool WasShown;

        private int Error;

        private readonly ResourceManager resourceMgr;

        private Button OkButton;

        private Button PostponeButton;

        private FlowLayoutPanel OuterFlowLayoutPanel;

        private FlowLayoutPanel InfoPanelBorder;

        private FlowLayoutPanel LabelPanel;

        private FlowLayoutPanel ButtonPanel;

        private Label InfoLabel;

        private Label EncryptionLabel;

        private Label EncryptionListInfoLabel;

        private Label EncryptionParagraphInfoLabel;

        private Label ErrLabel;

        private Panel InfoPanel;

        private PictureBox InfoIcon;

        private IContainer components;

        [DllImport("user32.dll")]
        private static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, UIntPtr dwExtraInfo);

        /// <summary>
        /// Culture must be set before InitializeComponent, because ApplyResources reads
        /// CurrentUICulture to pick the localized layout. resourceMgr must be created before the
        /// setup methods, which all read strings from it. A TpmInitialization dialog type takes
        /// precedence over any flavor, and every other flavor falls through to the encryption
        /// setup.
        /// </summary>
        public TpmForm(string drives, int error, int idLang, DialogType.Enum dialogType, DialogFlavor.Enum dialogFlavor, [MarshalAs(UnmanagedType.U1)] bool askAgain, [MarshalAs(UnmanagedType.U1)] bool rebootNeeded)
        {
            this.DialogType = dialogType;
            Flavor = dialogFlavor;
            AskAgain = askAgain;
            Error = error;

            Thread.CurrentThread.CurrentCulture = new CultureInfo(idLang);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(idLang);
            InitializeComponent();
            WasShown = false;

            Assembly assembly = Assembly.GetExecutingAssembly();
            resourceMgr = new ResourceManager("BitLockerPinSetter.Messages", assembly);

            if (this.DialogType == DialogTypeEnum.TpmInitialization)
            {
                SetForTpmInitialization(rebootNeeded);
            }
            else if (Flavor == DialogFlavor.Enum.ModifyToResetTpmManual || Flavor == DialogFlavor.Enum.ModifyToResetTpm)
            {
                SetForResetCredentials(drives);
            }
            else
            {
                SetForEncryption(rebootNeeded, drives);
            }

            // Only negative codes, such as failure HRESULTs, produce a message; zero or positive
            // values leave ErrLabel as laid out.
            if (error < 0)
            {
                Win32Exception exception = new Win32Exception(error);
                ErrLabel.Text = exception.Message;
                ErrLabel.Visible = true;
            }
        }

        /// <summary>
        /// Returns a new, empty SecureString; the method is virtual, so a derived form can return
        /// real input.
        /// </summary>
        public virtual SecureString GetSecureInput()
        {
            return new SecureString();
        }

        /// <summary>
        /// AskAgain shows the yellow info panel and its border with the activation-failed text, and
        /// otherwise hides both. rebootNeeded chooses between restart and shutdown wording, which
        /// is appended to the common TPM text after a blank line.
        /// </summary>
        private void SetForTpmInitialization([MarshalAs(UnmanagedType.U1)] bool rebootNeeded)
        {
            string separator = "\n\n";

            if (AskAgain)
            {
                InfoLabel.Text = resourceMgr.GetString("InfoTpmActivationFailed");
                InfoPanel.Visible = true;
                InfoPanelBorder.Visible = true;
            }
            else
            {
                InfoPanel.Visible = false;
                InfoPanelBorder.Visible = false;
            }

            if (rebootNeeded)
            {
                EncryptionParagraphInfoLabel.Text = string.Concat(resourceMgr.GetString("TpmInfoText"), separator, resourceMgr.GetString("TpmRestartText"));
                OkButton.Text = resourceMgr.GetString("Restart");
            }
            else
            {
                EncryptionParagraphInfoLabel.Text = string.Concat(resourceMgr.GetString("TpmInfoText"), separator, resourceMgr.GetString("TpmShutdownText"));
                OkButton.Text = resourceMgr.GetString("Shutdown");
            }

            EncryptionParagraphInfoLabel.Visible = true;
            EncryptionListInfoLabel.Visible = false;
            EncryptionLabel.Text = resourceMgr.GetString("InitializeTpm");
        }

        /// <summary>
        /// The two flavor checks are independent ifs, and only ModifyToResetTpm makes the info
        /// panel visible. The chosen template is then formatted with drives as {0}. A null drives
        /// string formats as empty text, and a template holding literal braces would throw
        /// FormatException.
        /// </summary>
        private void SetForResetCredentials(string drives)
        {
            if (Flavor == DialogFlavor.Enum.ModifyToResetTpmManual)
            {
                EncryptionListInfoLabel.Visible = false;
                EncryptionParagraphInfoLabel.Visible = false;
                EncryptionLabel.Text = resourceMgr.GetString("ModifyToResetTpmManual");
                OkButton.Text = resourceMgr.GetObject("ModifyToResetOKButton").ToString();
            }

            if (Flavor == DialogFlavor.Enum.ModifyToResetTpm)
            {
                EncryptionListInfoLabel.Visible = false;
                InfoPanel.Visible = true;
                InfoLabel.Text = resourceMgr.GetString("NoLongerAccessibleTpm");
                EncryptionLabel.Text = resourceMgr.GetString("ModifyToResetTpm");
                EncryptionParagraphInfoLabel.Visible = false;
                OkButton.Text = resourceMgr.GetObject("ModifyToResetOKButton").ToString();
            }

            EncryptionLabel.Text = string.Format(EncryptionLabel.Text, drives);
        }

        /// <summary>
        /// Starts from the generic encryption text, which ModifyToTpm replaces, then substitutes
        /// drives into {0}. Without a reboot, the list text is set, but for ModifyToTpm that label
        /// stays hidden, because its visibility was cleared above.
        /// </summary>
        private void SetForEncryption([MarshalAs(UnmanagedType.U1)] bool rebootNeeded, string drives)
        {
            EncryptionLabel.Text = resourceMgr.GetString("DriveEncryptionText");

            if (Flavor == DialogFlavor.Enum.ModifyToTpm)
            {
                EncryptionListInfoLabel.Visible = false;
                EncryptionLabel.Text = resourceMgr.GetString("ModifyToTpm");
            }

            EncryptionLabel.Text = string.Format(EncryptionLabel.Text, drives);

            if (rebootNeeded)
            {
                EncryptionParagraphInfoLabel.Visible = true;
                OkButton.Text = resourceMgr.GetString("RestartAndEncrypt");
            }
            else
            {
                EncryptionListInfoLabel.Text = resourceMgr.GetString("EncryptionInfoList");
                EncryptionParagraphInfoLabel.Visible = false;
                OkButton.Text = resourceMgr.GetString("Encrypt");
            }
        }

        /// <summary>
        /// Disposes designer-owned components when a container was assigned; a null container is
        /// skipped.
        /// </summary>
        private void DestroyComponents()
        {
            IContainer container = components;
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// PostponeButton is also the form's CancelButton, so pressing Esc closes the dialog with
        /// Cancel, while Enter triggers OkButton as the AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TpmForm));
            OkButton = new Button();
            PostponeButton = new Button();
            LabelPanel = new FlowLayoutPanel();
            EncryptionLabel = new Label();
            EncryptionListInfoLabel = new Label();
            EncryptionParagraphInfoLabel = new Label();
            ErrLabel = new Label();
            ButtonPanel = new FlowLayoutPanel();
            InfoPanel = new Panel();
            InfoIcon = new PictureBox();
            InfoLabel = new Label();
            OuterFlowLayoutPanel = new FlowLayoutPanel();
            InfoPanelBorder = new FlowLayoutPanel();
            LabelPanel.SuspendLayout();
            ButtonPanel.SuspendLayout();
            InfoPanel.SuspendLayout();
            ((ISupportInitialize)InfoIcon).BeginInit();
            OuterFlowLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // OkButton
            // 
            resources.ApplyResources(OkButton, "OkButton");
            OkButton.Name = "OkButton";
            OkButton.UseVisualStyleBackColor = true;
            OkButton.Click += new EventHandler(OkButton_Click);
            // 
            // PostponeButton
            // 
            resources.ApplyResources(PostponeButton, "PostponeButton");
            PostponeButton.DialogResult = DialogResult.Cancel;
            PostponeButton.Name = "PostponeButton";
            PostponeButton.UseVisualStyleBackColor = true;
            PostponeButton.Click += new EventHandler(PostponeButton_Click);
            // 
            // LabelPanel
            // 
            resources.ApplyResources(LabelPanel, "LabelPanel");
            LabelPanel.Controls.Add(EncryptionLabel);
            LabelPanel.Controls.Add(EncryptionListInfoLabel);
            LabelPanel.Controls.Add(EncryptionParagraphInfoLabel);
            LabelPanel.Controls.Add(ErrLabel);
            LabelPanel.Name = "LabelPanel";
            // 
            // EncryptionLabel
            // 
            resources.ApplyResources(EncryptionLabel, "EncryptionLabel");
            EncryptionLabel.Name = "EncryptionLabel";
            // 
            // EncryptionListInfoLabel
            // 
            resources.ApplyResources(EncryptionListInfoLabel, "EncryptionListInfoLabel");
            EncryptionListInfoLabel.Name = "EncryptionListInfoLabel";
            // 
            // EncryptionParagraphInfoLabel
            // 
            resources.ApplyResources(EncryptionParagraphInfoLabel, "EncryptionParagraphInfoLabel");
            EncryptionParagraphInfoLabel.Name = "EncryptionParagraphInfoLabel";
            // 
            // ErrLabel
            // 
            resources.ApplyResources(ErrLabel, "ErrLabel");
            ErrLabel.ForeColor = Color.Maroon;
            ErrLabel.Name = "ErrLabel";
            // 
            // ButtonPanel
            // 
            resources.ApplyResources(ButtonPanel, "ButtonPanel");
            ButtonPanel.Controls.Add(OkButton);
            ButtonPanel.Controls.Add(PostponeButton);
            ButtonPanel.Name = "ButtonPanel";
            // 
            // InfoPanel
            // 
            resources.ApplyResources(InfoPanel, "InfoPanel");
            InfoPanel.BackColor = SystemColors.Info;
            InfoPanel.Controls.Add(InfoIcon);
            InfoPanel.Controls.Add(InfoLabel);
            InfoPanel.Name = "InfoPanel";
            // 
            // InfoIcon
            // 
            resources.ApplyResources(InfoIcon, "InfoIcon");
            InfoIcon.Name = "InfoIcon";
            InfoIcon.TabStop = false;
            // 
            // InfoLabel
            // 
            resources.ApplyResources(InfoLabel, "InfoLabel");
            InfoLabel.Name = "InfoLabel";
            // 
            // OuterFlowLayoutPanel
            // 
            resources.ApplyResources(OuterFlowLayoutPanel, "OuterFlowLayoutPanel");
            OuterFlowLayoutPanel.Controls.Add(InfoPanel);
            OuterFlowLayoutPanel.Controls.Add(InfoPanelBorder);
            OuterFlowLayoutPanel.Controls.Add(LabelPanel);
            OuterFlowLayoutPanel.Controls.Add(ButtonPanel);
            OuterFlowLayoutPanel.Name = "OuterFlowLayoutPanel";
            // 
            // InfoPanelBorder
            // 
            InfoPanelBorder.BackColor = SystemColors.ActiveBorder;
            resources.ApplyResources(InfoPanelBorder, "InfoPanelBorder");
            InfoPanelBorder.Name = "InfoPanelBorder";
            // 
            // TpmForm
            // 
            AcceptButton = OkButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = PostponeButton;
            Controls.Add(OuterFlowLayoutPanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TpmForm";
            Activated += new EventHandler(TpmForm_Activated);
            Shown += new EventHandler(TpmForm_Show);
            HelpRequested += new HelpEventHandler(TpmForm_HelpRequested);
            LabelPanel.ResumeLayout(false);
            LabelPanel.PerformLayout();
            ButtonPanel.ResumeLayout(false);
            ButtonPanel.PerformLayout();
            InfoPanel.ResumeLayout(false);
            ((ISupportInitialize)InfoIcon).EndInit();
            OuterFlowLayoutPanel.ResumeLayout(false);
            OuterFlowLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Activating the form and bringing it to front when first shown pulls it above other
        /// windows.
        /// </summary>
        private void TpmForm_Show(object sender, EventArgs e)
        {
            Activate();
            BringToFront();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void PostponeButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Handled is set only when ShowHelp.Show returns true, so a failed lookup leaves the
        /// request for default help handling.
        /// </summary>
        private void TpmForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (this.DialogType == DialogTypeEnum.TpmInitialization)
            {
                if (ShowHelp.Show(this, "BitLockerTpmInitialization"))
                {
                    hlpevent.Handled = true;
                }
            }
            else if (ShowHelp.Show(this, "BitLockerTpmProtector"))
            {
                hlpevent.Handled = true;
            }
        }

        private void TpmForm_Activated(object sender, EventArgs e)
        {
            if (!WasShown)
            {
                WasShown = true;
                // One pixel inside the form's top-left corner, so the synthesized click lands on
                // this form's window.
                Point position = new Point(Left + 1, Top + 1);
                Cursor.Position = position;
                // A left-button press followed by a release makes one click at the current cursor
                // position, which was just moved onto the form.
                mouse_event(MouseEventLeftDown, 0u, 0u, 0u, UIntPtr.Zero);
                mouse_event(MouseEventLeftUp, 0u, 0u, 0u, UIntPtr.Zero);
            }
        }

        /// <summary>
        /// On explicit disposal, the finally block makes base.Dispose run even if disposing the
        /// components throws. On finalization, only the base cleanup runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestroyComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
