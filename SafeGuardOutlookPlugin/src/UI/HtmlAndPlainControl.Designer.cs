using System.Security;

namespace SafeGuard.OutlookPlugin.UI
{
    public partial class HtmlAndPlainControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public delegate void EnterKeyPressedEvt();
        public event EnterKeyPressedEvt EnterKeyPressed;


        public HtmlAndPlainControl()
        {
            InitializeComponent();

            this.userPasswordControl.EnablePasswordFields(true);
            this.EncryptionStatus = EncryptionStatus.SelfEncrypted;
            this.userPasswordControl.EnterKeyPressed += new UserPasswordControl.EnterKeyPressedEvt(EnterKeyPressedImpl);
            this.label1.Text = SafeGuard.OutlookPlugin.Properties.Resources.ID_CHOOSE_HOW_TO_SEND;
            this.label2.Text = SafeGuard.OutlookPlugin.Properties.Resources.ID_PASSWORD_DESC;
            this.label3.Text = SafeGuard.OutlookPlugin.Properties.Resources.ID_SENDING_SENSITIVE_FILES;
            this.labelPlainDesc.Text = SafeGuard.OutlookPlugin.Properties.Resources.ID_LABLE_PLAIN_DESC;
            this.radioHTML5.Text = SafeGuard.OutlookPlugin.Properties.Resources.ID_RADIO_BTN_HTML;
            this.radioPlain.Text = SafeGuard.OutlookPlugin.Properties.Resources.ID_RADIO_BTN_PLAIN;
        }

        public bool PasswordIsValid()
        {
            return userPasswordControl.PasswordIsValid;
        }

        public bool IsPasswordInString(string target)
        {
            return userPasswordControl.IsPasswordInString(target);
        }

        public void SetPlainActive(bool plain)
        {
            if (plain)
            {
                this.radioPlain.Select();
            }
            this.EnableHtml5(!plain);
            this.radioPlain.Checked = plain;
        }

        public void EnableHtml5(bool enableDisable)
        {
            this.radioHTML5.Checked = enableDisable;
            userPasswordControl.EnablePasswordFields(enableDisable);
        }

        public EncryptionStatus EncryptionStatus
        {
            get;
            set;
        }

        public SecureString GetPassword()
        {
            return userPasswordControl.GetPassword();
        }

        public SecureString GetPasswordConfirm()
        {
            return userPasswordControl.GetPasswordConfirm();
        }

        private void RadioPlainCheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioPlain.Checked == true)
            {
                this.EncryptionStatus = EncryptionStatus.Plain;
                this.userPasswordControl.EnablePasswordFields(false);
                this.radioPlain.Select();
            }
        }

        private void RadioHtml5CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.radioHTML5.Checked == true)
            {
                this.EncryptionStatus = EncryptionStatus.SelfEncrypted;
                this.userPasswordControl.EnablePasswordFields(true);
            }
        }

        private void EnterKeyPressedImpl()
        {
            if (EnterKeyPressed != null)
            {
                EnterKeyPressed();
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HtmlAndPlainControl));
            this.labelPlainDesc = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.radioHTML5 = new System.Windows.Forms.RadioButton();
            this.radioPlain = new System.Windows.Forms.RadioButton();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.userPasswordControl = new SafeGuard.OutlookPlugin.UI.UserPasswordControl();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPlainDesc
            // 
            resources.ApplyResources(this.labelPlainDesc, "labelPlainDesc");
            this.labelPlainDesc.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
            this.labelPlainDesc.Name = "labelPlainDesc";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
            this.label1.Name = "label1";
            // 
            // radioHTML5
            // 
            resources.ApplyResources(this.radioHTML5, "radioHTML5");
            this.radioHTML5.Checked = true;
            this.radioHTML5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
            this.radioHTML5.Name = "radioHTML5";
            this.radioHTML5.TabStop = true;
            this.radioHTML5.UseVisualStyleBackColor = true;
            this.radioHTML5.CheckedChanged += new System.EventHandler(this.RadioHtml5CheckedChanged);
            // 
            // radioPlain
            // 
            resources.ApplyResources(this.radioPlain, "radioPlain");
            this.radioPlain.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
            this.radioPlain.Name = "radioPlain";
            this.radioPlain.TabStop = true;
            this.radioPlain.UseVisualStyleBackColor = true;
            this.radioPlain.CheckedChanged += new System.EventHandler(this.RadioPlainCheckedChanged);
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.radioHTML5);
            this.flowLayoutPanel1.Controls.Add(this.label3);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.elementHost1);
            this.flowLayoutPanel1.Controls.Add(this.radioPlain);
            this.flowLayoutPanel1.Controls.Add(this.labelPlainDesc);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
            this.label2.Name = "label2";
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.userPasswordControl;
            // 
            // HtmlAndPlainControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "HtmlAndPlainControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label labelPlainDesc;
        private System.Windows.Forms.RadioButton radioHTML5;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private UserPasswordControl userPasswordControl;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioPlain;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label label2;
    }
}
