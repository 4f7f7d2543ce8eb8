/*
 * Shows a modal dialog that collects a new startup PIN or password for one or more encrypted
 * drives and hands it to the caller as a SecureString through GetSecureInput. The constructor sets
 * the thread cultures and allocates a native policy object. It then lays out the controls and
 * rewrites label texts and button visibility from the dialog type, flavor, reboot flag and error
 * code. Every change in either password box runs SetStateOkButton, which enables OK only when the
 * entry passes a character rule, matches the confirmation and fits the policy length range. The
 * policy object stays alive until Dispose frees it through ReleaseResources.
 */
using Microsoft.VisualC;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Automation;

namespace BitLockerPinSetter
{
    /// <summary>
    /// Implements ISecureInput so that callers can read the entered secret after the dialog closes
    /// with OK. The class is unsafe because it holds a raw pointer to the native policy object.
    /// </summary>
    public unsafe class PINForm : Form, ISecureInput
    {
        private bool isPasswordDialog;
        private bool isEnhancedPinEnabled;
        /// <summary>
        /// Copied from askAgain. When true, the info panel shows a wrong-PIN or wrong-password
        /// notice.
        /// </summary>
        private bool AskAgain;
        /// <summary>
        /// When true, Postpone does nothing and closing is blocked until a DialogResult is set. The
        /// NormalHideCancel and Reset flavors clear it again.
        /// </summary>
        private bool RequireInput;
        /// <summary>
        /// The lower and upper length bounds are read from policy in the constructor and checked in
        /// SetStateOkButton.
        /// </summary>
        private int minPinPasswordLength;
        private int maxPinPasswordLength;
        /// <summary>
        /// Ensures that PINForm_Activated moves the cursor only on the first activation.
        /// </summary>
        private bool wasShown;
        /// <summary>
        /// A negative value is shown as a system error message in ErrLabel. Zero or a positive
        /// value leaves ErrLabel untouched.
        /// </summary>
        private int Error;
        /// <summary>
        /// Allocated in the constructor and freed by ReleaseResources. It is null if the allocation
        /// returned null.
        /// </summary>
        private GpoConfig* gpoConfig;
        private DialogFlavor.Enum Flavor;
        readonly ResourceManager resourceMgr;
        private Label InfoLabel;
        private Label EncryptionLabel;
        private Label EncryptionInfoLabel;
        private Label EncryptionPinStartupLabel;
        private Label EncryptionRestartLabel;
        private Label EnterPinLabel;
        private Label ConfirmPinLabel;
        private Label ErrLabel;
        private FlowLayoutPanel LabelPanel;
        private FlowLayoutPanel buttonPanel;
        private FlowLayoutPanel flowLayoutPanel;
        private FlowLayoutPanel InfoPanelBorder;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private System.Windows.Forms.Integration.ElementHost elementHost2;
        private System.Windows.Controls.PasswordBox ConfirmPassword;
        private System.Windows.Controls.PasswordBox PassInp;
        private Panel InfoPanel;
        private PictureBox InfoIcon;
        private SplitContainer pinContainer;
        private System.Windows.Forms.ToolTip toolTipWrongInput;
        private Button OkButton;
        private Button PostponeButton;
        private IContainer components;

        /// <summary>
        /// askAgain, rebootNeeded and requireInput are marshalled as one-byte booleans. Any
        /// exception inside the try disposes the base form and is rethrown.
        /// </summary>
        public unsafe PINForm(string Drives, int error, int IdLang, DialogType.Enum dialogType, DialogFlavor.Enum dialogFlavor, [MarshalAs(UnmanagedType.U1)] bool askAgain, [MarshalAs(UnmanagedType.U1)] bool rebootNeeded, [MarshalAs(UnmanagedType.U1)] bool requireInput)
        {
            AskAgain = askAgain;
            RequireInput = requireInput;
            Error = error;
            Flavor = dialogFlavor;
            try
            {
                // Both cultures are set before InitializeComponent and the resource lookups, so
                // every text follows the language given by IdLang. An unknown identifier makes
                // CultureInfo throw, which reaches the outer catch.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(IdLang);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(IdLang);

                // 16 bytes are reserved for the policy object. If initialisation throws, the raw
                // memory is freed before the exception continues. A null allocation leaves
                // gpoConfig null.
                GpoConfig* config = (GpoConfig*) Module1.@new(16u);
                GpoConfig* constructed;
                try
                {
                    if (config != null)
                    {
                        constructed = Module1.initGpoConfig(config);
                    }
                    else
                    {
                        constructed = null;
                    }
                }
                catch
                {
                    Module1.delete(config);
                    throw;
                }
                gpoConfig = constructed;
                wasShown = false;

                // Any dialog type other than Password is handled as a PIN dialog everywhere else
                // in the class.
                isPasswordDialog = (dialogType == DialogType.Enum.Password);
                InitializeComponent();
                // This must follow InitializeComponent, because the password boxes it wires up are
                // created there.
                ConfigurePasswordBox();

                Assembly asm = Assembly.GetExecutingAssembly();
                // The Messages resource set from this assembly supplies every text that the form
                // looks up by key.
                resourceMgr = new ResourceManager("BitLockerPinSetter" + ".Messages", asm);

                // The designer text of EncryptionLabel is a format string whose {0} receives the
                // drive list. The flavor switch below may replace it.
                EncryptionLabel.Text = String.Format(EncryptionLabel.Text, Drives);
                // A retry notice takes precedence over the require-input notice. Only the
                // require-input branch hides Postpone.
                if (AskAgain)
                {
                    switch (dialogType)
                    {
                        case DialogType.Enum.Pin:
                            InfoLabel.Text = resourceMgr.GetString("InfoWrongPin"); //invalid PIN.                            
                            break;
                        case DialogType.Enum.Password:
                            InfoLabel.Text = resourceMgr.GetString("InfoWrongPassword"); //invalid Password
                            break;
                        default:
                            break;
                    }

                    InfoPanel.Visible = true;
                    InfoPanelBorder.Visible = true;
                }
                else if (RequireInput)
                {
                    if (isPasswordDialog)
                    {
                        InfoLabel.Text = resourceMgr.GetString("NoLongerAccessiblePassword");
                    }
                    else // pinDialog
                    {
                        InfoLabel.Text = resourceMgr.GetString("NoLongerAccessiblePin");
                    }
                    PostponeButton.Visible = false;
                    PostponeButton.Enabled = false;

                    InfoPanel.Visible = true;
                    InfoPanelBorder.Visible = true;
                }
                // The length range comes from the password or the PIN policy and is inserted into
                // the startup hint. For example, a range of 6 to 20 puts both numbers into the
                // hint text.
                if (isPasswordDialog)
                {
                    minPinPasswordLength = (int) Module1.getPwPolicyMinLength(gpoConfig);
                    int max = (int) Module1.getPwPolicyMaxLength(gpoConfig);
                    maxPinPasswordLength = max;

                    EncryptionPinStartupLabel.Text = String.Format(resourceMgr.GetString("EnterPasswordOnStartupInfo"),
                        minPinPasswordLength,
                        max);
                    EnterPinLabel.Text = resourceMgr.GetString("EnterPassword");
                    ConfirmPinLabel.Text = resourceMgr.GetString("ConfirmPassword");
                }
                else
                {
                    minPinPasswordLength = (int) Module1.getPinPolicyMinLength(gpoConfig);
                    maxPinPasswordLength = (int) Module1.getPinPolicyMaxLength(gpoConfig);

                    // When enhanced PINs are on, SetStateOkButton validates with
                    // HasAsciiCharactersOnly instead of IsOnlyDigits, and the hint text changes to
                    // match.
                    isEnhancedPinEnabled = Module1.isEnhancedPinEnabled(gpoConfig);
                    if (isEnhancedPinEnabled)
                    {
                        EncryptionPinStartupLabel.Text = String.Format(resourceMgr.GetObject("EnterEnhancedPin").ToString(),
                                                                    minPinPasswordLength,
                                                                    maxPinPasswordLength);
                    }
                    else
                    {
                        // Without enhanced PINs, the designer's own hint text serves as the format
                        // string.
                        EncryptionPinStartupLabel.Text = String.Format(EncryptionPinStartupLabel.Text,
                                                                    minPinPasswordLength,
                                                                    maxPinPasswordLength);
                    }
                }

                // The flavor sets the heading and the OK caption. NormalHideCancel and Reset also
                // turn Postpone back on and clear RequireInput, undoing the require-input branch
                // above.
                switch (Flavor)
                {
                    case DialogFlavor.Enum.Normal:
                        EncryptionInfoLabel.Visible = false;

                        if (!isPasswordDialog)
                        {
                            EncryptionLabel.Text = resourceMgr.GetObject("ModifyToPin").ToString();
                            EncryptionLabel.Text = String.Format(EncryptionLabel.Text, Drives);
                        }
                        else
                        {
                            EncryptionLabel.Text = resourceMgr.GetObject("ModifyToPassword").ToString();
                            EncryptionLabel.Text = String.Format(EncryptionLabel.Text, Drives);
                        }
                        break;

                    case DialogFlavor.Enum.NormalHideCancel:
                        EncryptionInfoLabel.Visible = false;
                        EncryptionRestartLabel.Visible = false;

                        PostponeButton.Visible = true;
                        PostponeButton.Enabled = true;
                        // Clearing this lets Postpone and the close box dismiss the dialog.
                        RequireInput = false;

                        InfoPanel.Visible = false;
                        InfoLabel.Visible = false;
                        InfoLabel.Text = resourceMgr.GetString("NoLongerAccessiblePassword");

                        OkButton.Text = resourceMgr.GetObject("ModifyToResetOKButton").ToString();
                        if (!isPasswordDialog)
                        {
                            EncryptionLabel.Text = resourceMgr.GetObject("ModifyToResetPinManual").ToString();
                            EncryptionLabel.Text = String.Format(EncryptionLabel.Text, Drives);
                        }
                        else
                        {
                            EncryptionLabel.Text = resourceMgr.GetObject("ModifyToResetPasswordManual").ToString();
                            EncryptionLabel.Text = String.Format(EncryptionLabel.Text, Drives);
                        }

                        break;

                    case DialogFlavor.Enum.Reset:
                        EncryptionInfoLabel.Visible = false;
                        EncryptionRestartLabel.Visible = false;

                        PostponeButton.Visible = true;
                        PostponeButton.Enabled = true;
                        RequireInput = false;

                        // Reset shows the info panel with its icon and a no-longer-accessible
                        // notice, while NormalHideCancel hides that panel.
                        InfoPanel.Visible = true;
                        InfoLabel.Visible = true;
                        InfoIcon.Visible = true;

                        OkButton.Text = resourceMgr.GetObject("ModifyToResetOKButton").ToString();
                        if (!isPasswordDialog)
                        {
                            InfoLabel.Text = resourceMgr.GetObject("NoLongerAccessiblePin").ToString();
                            EncryptionLabel.Text = resourceMgr.GetObject("ModifyToResetPin").ToString();
                            EncryptionLabel.Text = String.Format(EncryptionLabel.Text, Drives);
                        }
                        else
                        {
                            InfoLabel.Text = resourceMgr.GetObject("NoLongerAccessiblePassword").ToString();
                            EncryptionLabel.Text = resourceMgr.GetObject("ModifyToResetPassword").ToString();
                            EncryptionLabel.Text = String.Format(EncryptionLabel.Text, Drives);
                        }

                        break;

                    default:
                        break;
                }

                // This runs after the flavor switch, so the restart caption overrides any OK text
                // set there.
                if (rebootNeeded)
                {
                    OkButton.Text = resourceMgr.GetString("RestartAndEncrypt");

                    // For PIN dialogs, the restart label keeps its designer text.
                    if (isPasswordDialog)
                    {
                        EncryptionRestartLabel.Text = resourceMgr.GetString("RestartRequiredPassword");
                    }

                    EncryptionRestartLabel.Visible = true;
                }


                // A non-negative code means there is no error to display.
                if (error >= 0)
                {
                    return;
                }

                // Win32Exception turns the code into the system's message text for that error.
                Win32Exception ex = new Win32Exception(error);
                ErrLabel.Text = ex.Message;
                ErrLabel.Visible = true;
            }
            catch
            {
                // Disposes the partly built form before the failure is rethrown to the caller.
                base.Dispose(true);
                throw;
            }
        }


        /// <summary>
        /// Returns the box's SecurePassword as it is. Nothing is revalidated here; only the OK
        /// button state guarded the value.
        /// </summary>
        public virtual SecureString GetSecureInput()
        {
            return PassInp.SecurePassword;
        }
        private void ConfigurePasswordBox()
        {
            // Both boxes feed the same check, so the OK state reflects whichever field changed
            // last.
            ConfirmPassword.PasswordChanged += ConfirmPinPassBox_TextChanged;
            PassInp.PasswordChanged += EnterPinPassBox_TextChanged;

            // Automation ids let UI automation tools find the two hosted password boxes by fixed
            // names.
            PassInp.SetValue(AutomationProperties.AutomationIdProperty, "PassInp");
            ConfirmPassword.SetValue(AutomationProperties.AutomationIdProperty, "ConfirmPassword");
        }

        /// <summary>
        /// Frees the designer container first, then the native policy object through
        /// deleteGpoConfig and then delete. The pointer is nulled afterwards, so a second call
        /// leaves it alone.
        /// </summary>
        private unsafe void ReleaseResources()
        {
            IContainer container = components;
            if (container != null)
            {
                container.Dispose();
            }

            GpoConfig* temp = gpoConfig;
            if (temp != null)
            {
                Module1.deleteGpoConfig(temp);
                Module1.delete(temp);
            }
            gpoConfig = null;

        }
        /// <summary>
        /// Builds the layout from the form's resources. The two PasswordBoxes sit inside
        /// ElementHost controls in the second panel of pinContainer, and their labels are in the
        /// first panel. OK is the accept button and Postpone is the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            components = (new Container());
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PINForm));
            EnterPinLabel = new Label();
            ConfirmPinLabel = new Label();
            OkButton = new Button();
            toolTipWrongInput = new System.Windows.Forms.ToolTip(components);
            ErrLabel = new Label();
            pinContainer = new SplitContainer();
            elementHost2 = new System.Windows.Forms.Integration.ElementHost();
            ConfirmPassword = new System.Windows.Controls.PasswordBox();
            elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            PassInp = new System.Windows.Controls.PasswordBox();
            LabelPanel = new FlowLayoutPanel();
            EncryptionLabel = new Label();
            EncryptionInfoLabel = new Label();
            EncryptionRestartLabel = new Label();
            EncryptionPinStartupLabel = new Label();
            InfoPanel = new Panel();
            InfoIcon = new PictureBox();
            InfoLabel = new Label();
            buttonPanel = new FlowLayoutPanel();
            PostponeButton = new Button();
            flowLayoutPanel = new FlowLayoutPanel();
            InfoPanelBorder = new FlowLayoutPanel();
            ((ISupportInitialize)this.pinContainer).BeginInit();
            this.pinContainer.Panel1.SuspendLayout();
            this.pinContainer.Panel2.SuspendLayout();
            this.pinContainer.SuspendLayout();
            this.LabelPanel.SuspendLayout();
            this.InfoPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.InfoIcon)).BeginInit();
            this.buttonPanel.SuspendLayout();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // EnterPinLabel
            // 
            resources.ApplyResources(this.EnterPinLabel, "EnterPinLabel");
            this.EnterPinLabel.Name = "EnterPinLabel";
            // 
            // ConfirmPinLabel
            // 
            resources.ApplyResources(this.ConfirmPinLabel, "ConfirmPinLabel");
            this.ConfirmPinLabel.Name = "ConfirmPinLabel";
            // 
            // OkButton
            // 
            resources.ApplyResources(this.OkButton, "OkButton");
            this.OkButton.Name = "OkButton";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // toolTipWrongInput
            // 
            this.toolTipWrongInput.AutomaticDelay = 0;
            this.toolTipWrongInput.ShowAlways = true;
            this.toolTipWrongInput.ToolTipIcon = ToolTipIcon.Error;
            
            // 
            // ErrLabel
            // 
            resources.ApplyResources(this.ErrLabel, "ErrLabel");
            this.ErrLabel.ForeColor = System.Drawing.Color.Maroon;
            this.ErrLabel.Name = "ErrLabel";
            // 
            // pinContainer
            // 
            resources.ApplyResources(this.pinContainer, "pinContainer");
            this.pinContainer.Name = "pinContainer";
            // 
            // pinContainer.Panel1
            // 
            this.pinContainer.Panel1.Controls.Add(this.ConfirmPinLabel);
            this.pinContainer.Panel1.Controls.Add(this.EnterPinLabel);
            // 
            // pinContainer.Panel2
            // 
            this.pinContainer.Panel2.Controls.Add(this.elementHost2);
            this.pinContainer.Panel2.Controls.Add(this.elementHost1);
            this.pinContainer.TabStop = false;
            // 
            // elementHost2
            // 
            resources.ApplyResources(this.elementHost2, "elementHost2");
            this.elementHost2.Name = "elementHost2";
            this.elementHost2.Child = this.ConfirmPassword;
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.PassInp;
            // 
            // LabelPanel
            // 
            resources.ApplyResources(this.LabelPanel, "LabelPanel");
            this.LabelPanel.Controls.Add(this.EncryptionLabel);
            this.LabelPanel.Controls.Add(this.EncryptionInfoLabel);
            this.LabelPanel.Controls.Add(this.EncryptionRestartLabel);
            this.LabelPanel.Controls.Add(this.EncryptionPinStartupLabel);
            this.LabelPanel.Controls.Add(this.ErrLabel);
            this.LabelPanel.Name = "LabelPanel";
            // 
            // EncryptionLabel
            // 
            resources.ApplyResources(this.EncryptionLabel, "EncryptionLabel");
            this.EncryptionLabel.Name = "EncryptionLabel";
            // 
            // EncryptionInfoLabel
            // 
            resources.ApplyResources(this.EncryptionInfoLabel, "EncryptionInfoLabel");
            this.EncryptionInfoLabel.Name = "EncryptionInfoLabel";
            // 
            // EncryptionRestartLabel
            // 
            resources.ApplyResources(this.EncryptionRestartLabel, "EncryptionRestartLabel");
            this.EncryptionRestartLabel.Name = "EncryptionRestartLabel";
            // 
            // EncryptionPinStartupLabel
            // 
            resources.ApplyResources(this.EncryptionPinStartupLabel, "EncryptionPinStartupLabel");
            this.EncryptionPinStartupLabel.Name = "EncryptionPinStartupLabel";
            // 
            // InfoPanel
            // 
            resources.ApplyResources(this.InfoPanel, "InfoPanel");
            this.InfoPanel.BackColor = System.Drawing.SystemColors.Info;
            this.InfoPanel.Controls.Add(this.InfoIcon);
            this.InfoPanel.Controls.Add(this.InfoLabel);
            this.InfoPanel.Name = "InfoPanel";
            // 
            // InfoIcon
            // 
            resources.ApplyResources(this.InfoIcon, "InfoIcon");
            this.InfoIcon.Name = "InfoIcon";
            this.InfoIcon.TabStop = false;
            // 
            // InfoLabel
            // 
            resources.ApplyResources(this.InfoLabel, "InfoLabel");
            this.InfoLabel.Name = "InfoLabel";
            // 
            // buttonPanel
            // 
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Controls.Add(this.OkButton);
            this.buttonPanel.Controls.Add(this.PostponeButton);
            this.buttonPanel.Name = "buttonPanel";
            // 
            // PostponeButton
            // 
            resources.ApplyResources(this.PostponeButton, "PostponeButton");
            this.PostponeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.PostponeButton.Name = "PostponeButton";
            this.PostponeButton.UseVisualStyleBackColor = true;
            this.PostponeButton.Click += new System.EventHandler(this.PostponeButton_Click);
            // 
            // flowLayoutPanel
            // 
            resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
            this.flowLayoutPanel.Controls.Add(this.InfoPanel);
            this.flowLayoutPanel.Controls.Add(this.InfoPanelBorder);
            this.flowLayoutPanel.Controls.Add(this.LabelPanel);
            this.flowLayoutPanel.Controls.Add(this.pinContainer);
            this.flowLayoutPanel.Controls.Add(this.buttonPanel);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // InfoPanelBorder
            // 
            this.InfoPanelBorder.BackColor = System.Drawing.SystemColors.ActiveBorder;
            resources.ApplyResources(this.InfoPanelBorder, "InfoPanelBorder");
            this.InfoPanelBorder.Name = "InfoPanelBorder";
            // 
            // PINForm
            // 
            // 
            // $this
            // 
            this.AcceptButton = this.OkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.PostponeButton;
            this.Controls.Add(this.flowLayoutPanel);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PINForm";
            this.Activated += new System.EventHandler(this.PINForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PINForm_FormClosing);
            this.Shown += new System.EventHandler(this.PINForm_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PINForm_HelpRequested);
            this.pinContainer.Panel1.ResumeLayout(false);
            this.pinContainer.Panel1.PerformLayout();
            this.pinContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pinContainer)).EndInit();
            this.pinContainer.ResumeLayout(false);
            this.LabelPanel.ResumeLayout(false);
            this.LabelPanel.PerformLayout();
            this.InfoPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.InfoIcon)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Compares the entry with the confirmation once more before accepting. On a mismatch the
        /// click does nothing. The wrapper is disposed when the block exits.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            using (MySecurePassword p = new MySecurePassword(PassInp.SecurePassword))
            {
                Debug.Assert(p.CompareTo(ConfirmPassword.SecurePassword));
                if (!p.CompareTo(ConfirmPassword.SecurePassword))
                {
                    return;
                }

                // Setting DialogResult before Close lets PINForm_FormClosing allow the close even
                // when input is required.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// PasswordChanged is a routed event of the hosted control, which is why the handler takes
        /// RoutedEventArgs.
        /// </summary>
        private void EnterPinPassBox_TextChanged(object sender, RoutedEventArgs e)
        {
            SetStateOkButton();
        }


        private void ConfirmPinPassBox_TextChanged(object sender, RoutedEventArgs e)
        {
            SetStateOkButton();
        }

        /// <summary>
        /// OK is enabled only when three checks all pass: the character rule, equality with the
        /// confirmation box, and MinMaxLen against the policy range. Passwords and enhanced PINs
        /// must pass HasAsciiCharactersOnly, and plain PINs must pass IsOnlyDigits. For example,
        /// take a plain PIN with a range of 6 to 20. Typing "12345" in both boxes passes the digit
        /// rule but fails the length check, so OK stays off. Typing "12a456" shows the InvalidPin
        /// tooltip.
        /// </summary>
        private void SetStateOkButton()
        {
            using (MySecurePassword pin = new MySecurePassword(PassInp.SecurePassword))
            {
                // Check if all characters in pin < 256, if yes check if all characters are digits
                if ((isPasswordDialog && pin.HasAsciiCharactersOnly()) ||
                    (!isPasswordDialog && (isEnhancedPinEnabled && pin.HasAsciiCharactersOnly() ||
                                           !isEnhancedPinEnabled && pin.IsOnlyDigits())))
                {
                    // Valid characters hide any tooltip left from an earlier keystroke.
                    toolTipWrongInput.Active = false;
                    toolTipWrongInput.Hide(elementHost1);
                    if (pin.CompareTo(ConfirmPassword.SecurePassword) &&
                        pin.MinMaxLen(minPinPasswordLength, maxPinPasswordLength))
                    {
                        OkButton.Enabled = true;
                    }
                    else
                    {
                        OkButton.Enabled = false;
                    }
                }
                else
                {
                    // Invalid characters disable OK, whatever the confirmation box holds.
                    OkButton.Enabled = false;
                    string tooltipMsg;
                    toolTipWrongInput.ToolTipTitle = resourceMgr.GetString("InvalidInputTitle");
                    toolTipWrongInput.Active = true;
                    if (!isPasswordDialog && !isEnhancedPinEnabled)
                    {
                        tooltipMsg = resourceMgr.GetString("InvalidPin");
                    }
                    else
                    {
                        tooltipMsg = resourceMgr.GetString("InvalidSymbol");
                    }
                    // The tooltip is anchored 15 pixels in and just above the lower edge of the
                    // first password box host.
                    toolTipWrongInput.Show(tooltipMsg, elementHost1, 15, elementHost1.Height - 2);
                }
                // Clears the wrapper's copy of the entry before the wrapper is disposed.
                pin.Clear();
            }

        }

        /// <summary>
        /// Brings the dialog forward and puts the caret in the first password box when the dialog
        /// first appears.
        /// </summary>
        private void PINForm_Shown(object sender, EventArgs e)
        {
            Activate();
            BringToFront();
            PassInp.Focus();
        }

        /// <summary>
        /// While RequireInput is set, this handler neither sets a result nor closes the form.
        /// Otherwise it cancels the dialog.
        /// </summary>
        private void PostponeButton_Click(object sender, EventArgs e)
        {
            if (!RequireInput)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// The help topic key depends on the dialog type. The event is marked handled only when
        /// ShowHelp reports success.
        /// </summary>
        private void PINForm_HelpRequested(Object sender, HelpEventArgs hlpevent)
        {
            bool success;
            if(isPasswordDialog)
            {
                success = ShowHelp.Show(this, "BitLockerSetPassword");
            }
            else
            {
                success = ShowHelp.Show(this, "BitLockerSetPin");
            }

            if (success)
            {
                hlpevent.Handled = true;
            }
        }

        private void PINForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // Make sure the user presses one of the buttons if the dialog requires user input
            if (RequireInput && DialogResult == System.Windows.Forms.DialogResult.None)
            {
                // Cancelling keeps the form open. OkButton_Click sets a result first, so its close
                // passes through.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs only on the first activation, because wasShown is set before the cursor moves.
        /// </summary>
        private void PINForm_Activated(object sender, EventArgs e)
        {
            // Move the mouse over the window to make NVDA
            // read the text
            if (!wasShown)
            {
                wasShown = true;
                // This point is one pixel inside the top-left corner of the form.
                var point = new System.Drawing.Point(Left + 1, Top + 1);
                Cursor.Position = point;
                // Two synthetic mouse events are sent at the new cursor position.
                Module1.mouse_event(2, 0, 0, 0, 0);
                Module1.mouse_event(4, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// The attribute lets corrupted-state exceptions raised while freeing native memory reach
        /// this method's handlers.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Managed and native cleanup run only on explicit disposal. The finalizer path passes
            // false straight to the base and leaves gpoConfig as it is.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    // The finally block ensures the base form is disposed even if freeing the
                    // native object throws.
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
