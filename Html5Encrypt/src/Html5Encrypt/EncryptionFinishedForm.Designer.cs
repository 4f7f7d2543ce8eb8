namespace Html5Encrypt
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.ExceptionServices;
	using System.Windows.Forms;

	public partial class EncryptionFinishedForm : Form
	{
		private Label MessageTextLabel;

		private Button ConfirmButton;

		private CheckBox DontShowAgainCheckBox;

		private Label CaptionLabel;

		private Panel FooterPanel;

		private global::System.ComponentModel.Container components;

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(EncryptionFinishedForm));
			this.MessageTextLabel = new System.Windows.Forms.Label();
			this.ConfirmButton = new System.Windows.Forms.Button();
			this.DontShowAgainCheckBox = new System.Windows.Forms.CheckBox();
			this.CaptionLabel = new System.Windows.Forms.Label();
			this.FooterPanel = new System.Windows.Forms.Panel();
			this.FooterPanel.SuspendLayout();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.MessageTextLabel, "MessageTextLabel");
			this.MessageTextLabel.Name = "MessageTextLabel";
			componentResourceManager.ApplyResources(this.ConfirmButton, "ConfirmButton");
			this.ConfirmButton.Name = "ConfirmButton";
			this.ConfirmButton.UseVisualStyleBackColor = true;
			this.ConfirmButton.Click += new EventHandler(this.ConfirmButton_Click);
			componentResourceManager.ApplyResources(this.DontShowAgainCheckBox, "DontShowAgainCheckBox");
			this.DontShowAgainCheckBox.Name = "DontShowAgainCheckBox";
			this.DontShowAgainCheckBox.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.CaptionLabel, "CaptionLabel");
			this.CaptionLabel.Name = "CaptionLabel";
			this.FooterPanel.BackColor = SystemColors.Control;
			this.FooterPanel.Controls.Add(this.ConfirmButton);
			componentResourceManager.ApplyResources(this.FooterPanel, "FooterPanel");
			this.FooterPanel.Name = "FooterPanel";
			this.AcceptButton = this.ConfirmButton;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.ControlLightLight;
			this.Controls.Add(this.CaptionLabel);
			this.Controls.Add(this.DontShowAgainCheckBox);
			this.Controls.Add(this.MessageTextLabel);
			this.Controls.Add(this.FooterPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EncryptionFinishedForm";
			this.FooterPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					global::System.ComponentModel.Container container = this.components;
					if (container != null)
					{
						container.Dispose();
					}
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
