/*
 * Shows the result of one encryption. The constructor switches the thread culture to the adapter's
 * language, builds the controls, then fills their texts from localized resources, putting both
 * file names into the message. The confirm button records the "don't show again" choice, when it
 * is checked, before it closes the dialog.
 */
namespace Html5Encrypt
{
	using System;
	using System.Globalization;
	using System.Resources;
	using System.Threading;
	using System.Windows.Forms;

	public partial class EncryptionFinishedForm : Form
	{
		/// <summary>
		/// Registry location and the two string values for the don't-show-again setting, kept
		/// public so other code uses the same ones.
		/// </summary>
		public static readonly string RegistryPath = "SOFTWARE\\ExampleVendor\\ExampleSuite";

		public static readonly string RegistryKey = "HideHtml5EncryptionResultDialog";

		public static readonly string ValueShow = "0";

		public static readonly string ValueHide = "1";

		private ResourceManager resourceManager;

		private unsafe NativeHtml5Adapter* nativeAdapter;

		private string originalFileName;

		private string encryptedFileName;

		public unsafe EncryptionFinishedForm(string originalFileName, string encryptedFileName, NativeHtml5Adapter* nativeAdapter)
		{
			bool initialized = false;
			try
			{
				this.originalFileName = originalFileName;
				this.encryptedFileName = encryptedFileName;
				this.nativeAdapter = nativeAdapter;
				// The culture has to be set before InitializeComponent and the ResourceManager
				// lookups, so both load resources for that language.
				CultureInfo cultureInfo = new CultureInfo(Module1.GetLanguage(nativeAdapter));
				Thread.CurrentThread.CurrentCulture = cultureInfo;
				Thread.CurrentThread.CurrentUICulture = cultureInfo;
				this.InitializeComponent();
				this.resourceManager = new ResourceManager("Html5Encrypt.Resources", this.GetType().Assembly);
				this.SetCaptions();
				initialized = true;
			}
			finally
			{
				// If any step threw, the partly built form is released, and the exception still
				// propagates.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void SetCaptions()
		{
			this.CaptionLabel.Text = this.resourceManager.GetString("EncryptionFinishedCaption");
			this.DontShowAgainCheckBox.Text = this.resourceManager.GetString("EncryptionFinishedCheckBox");
			// The format gets originalFileName as {0} and encryptedFileName as {1}.
			this.MessageTextLabel.Text = string.Format(this.resourceManager.GetString("EncryptionFinishedMessage"), this.originalFileName, this.encryptedFileName);
			this.ConfirmButton.Text = this.resourceManager.GetString("EncryptionFinishedCloseButtonCaption");
			this.Text = this.resourceManager.GetString("EncryptionFinishedDialogTitle");
		}

		private void ConfirmButton_Click(object sender, EventArgs e)
		{
			// Only a checked box is written, so leaving it unchecked never changes a stored value.
			if (this.DontShowAgainCheckBox.Checked)
			{
				this.SetRegistryKey(this.DontShowAgainCheckBox.Checked);
			}
			this.Close();
		}
	}
}
