/*
 * Asks for a password for one file and encrypts that file into a new .html file on a background
 * thread. The constructor localizes the thread culture, builds the controls and places two WPF
 * password boxes in their hosts. The encrypt button checks the input, picks a free output name,
 * hides the input rows and starts the worker with an EncryptionArguments. DoWork hands unmanaged
 * copies of the paths and the password to Module1.EncryptFile. RunWorkerCompleted then runs on the
 * UI thread, reports a failure or opens the result dialog, and closes this form in both cases.
 */
namespace Html5Encrypt
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Resources;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Threading;
	using System.Windows.Forms;
	using System.Windows.Forms.Integration;

	public partial class Html5EncryptForm : Form
	{
		private string currentFilePath;

		private Panel footerPanel;

		private Button encryptButton;

		private Label captionLabel;

		private Label descriptionLabel;

		private Label confirmPasswordLabel;

		private ProgressBar encryptionProgressBar;

		private BackgroundWorker encryptionBackgroundWorker;

		private Button cancelButton;

		private global::System.ComponentModel.IContainer components;

		private ElementHost confirmPasswordElementHost;

		private ElementHost passwordElementHost;

		private System.Windows.Controls.PasswordBox passwordBox;

		private Label passwordLabel;

		private Label encryptionLabel;

		private System.Windows.Controls.PasswordBox confirmPasswordBox;

		private ResourceManager resourceManager;

		/// <summary>
		/// Native adapter used for the language lookup and the encryption call, and passed on to
		/// the result dialog.
		/// </summary>
		private unsafe NativeHtml5Adapter* adapter;

		private string filePath;

		/// <summary>
		/// File names without directories, set when encryption starts and shown later by the result
		/// dialog.
		/// </summary>
		private string originalFileName;

		private string encryptedFileName;

		private bool passwordBoxHasFocus;

		private bool passwordConfirmBoxHasFocus;

		public unsafe Html5EncryptForm(string filePath, NativeHtml5Adapter* nativeAdapter)
		{
			this.adapter = nativeAdapter;
			bool initialized = false;
			try
			{
				this.FilePath = filePath;
				// The culture is set first so that the designer resources and the captions both
				// come out localized.
				CultureInfo cultureInfo = new CultureInfo(Module1.GetLanguage(this.adapter));
				Thread.CurrentThread.CurrentCulture = cultureInfo;
				Thread.CurrentThread.CurrentUICulture = cultureInfo;
				this.InitializeComponent();
				this.resourceManager = new ResourceManager("Html5Encrypt.Resources", this.GetType().Assembly);
				this.SetCaptions();
				// Must run after InitializeComponent, because the ElementHosts that receive the
				// password boxes are created there with no Child.
				this.AddAndConfigurePasswordBoxes();
				this.CenterToScreen();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					// Releases the half-built form if any step threw, and the exception still
					// propagates.
					base.Dispose(true);
				}
			}
		}

		public string FilePath
		{
			get
			{
				return this.currentFilePath;
			}
			set
			{
				this.currentFilePath = value;
			}
		}

		/// <summary>
		/// Builds the output path in the same directory by folding the extension into the name and
		/// appending .html. For example, C:\docs\report.pdf gives C:\docs\report_pdf.html, and if
		/// that exists it tries report_pdf(2).html, then (3) and so on. C:\docs\notes gives
		/// notes.html, then notes(2).html.
		/// </summary>
		public static string GetEncryptedFilePath(string originalFilePath)
		{
			string directory = Path.GetDirectoryName(originalFilePath);
			// GetDirectoryName returns no trailing separator, so one is added before
			// concatenating. Adding the char to string.Empty turns it into a string for EndsWith.
			if (!directory.EndsWith(string.Empty + Path.DirectorySeparatorChar))
			{
				directory += Path.DirectorySeparatorChar;
			}
			string fileName = Path.GetFileNameWithoutExtension(originalFilePath);
			string extension = Path.GetExtension(originalFilePath);
			if (!string.IsNullOrEmpty(extension))
			{
				// Path.GetExtension includes the leading dot, so ".pdf" becomes "pdf" here.
				extension = extension.Remove(0, 1);
			}
			string encryptedFilePath;
			if (!string.IsNullOrEmpty(extension))
			{
				encryptedFilePath = directory + fileName + "_" + extension + ".html";
			}
			else
			{
				encryptedFilePath = directory + fileName + ".html";
			}
			// Numbering starts at 2 because the unnumbered name counts as the first copy.
			int copyNumber = 2;
			if (File.Exists(encryptedFilePath))
			{
				do
				{
					if (!string.IsNullOrEmpty(extension))
					{
						encryptedFilePath = directory + fileName + "_" + extension + "(" + copyNumber + ")" + ".html";
					}
					else
					{
						encryptedFilePath = directory + fileName + "(" + copyNumber + ")" + ".html";
					}
					// The counter moves on after each candidate is built, and the loop ends at the
					// first name that File.Exists reports as absent.
					copyNumber++;
				}
				while (File.Exists(encryptedFilePath));
			}
			return encryptedFilePath;
		}

		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Html5EncryptForm));
			this.footerPanel = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.encryptButton = new System.Windows.Forms.Button();
			this.captionLabel = new System.Windows.Forms.Label();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.confirmPasswordLabel = new System.Windows.Forms.Label();
			this.encryptionProgressBar = new System.Windows.Forms.ProgressBar();
			this.encryptionBackgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.confirmPasswordElementHost = new System.Windows.Forms.Integration.ElementHost();
			this.passwordElementHost = new System.Windows.Forms.Integration.ElementHost();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.encryptionLabel = new System.Windows.Forms.Label();
			this.footerPanel.SuspendLayout();
			this.SuspendLayout();
			this.footerPanel.BackColor = SystemColors.Control;
			this.footerPanel.Controls.Add(this.cancelButton);
			this.footerPanel.Controls.Add(this.encryptButton);
			componentResourceManager.ApplyResources(this.footerPanel, "footerPanel");
			this.footerPanel.Name = "footerPanel";
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			componentResourceManager.ApplyResources(this.encryptButton, "encryptButton");
			this.encryptButton.Name = "encryptButton";
			this.encryptButton.UseVisualStyleBackColor = true;
			this.encryptButton.Click += new EventHandler(this.encryptButton_Click);
			this.captionLabel.AutoEllipsis = true;
			componentResourceManager.ApplyResources(this.captionLabel, "captionLabel");
			this.captionLabel.Name = "captionLabel";
			componentResourceManager.ApplyResources(this.descriptionLabel, "descriptionLabel");
			this.descriptionLabel.Name = "descriptionLabel";
			componentResourceManager.ApplyResources(this.confirmPasswordLabel, "confirmPasswordLabel");
			this.confirmPasswordLabel.Name = "confirmPasswordLabel";
			componentResourceManager.ApplyResources(this.encryptionProgressBar, "encryptionProgressBar");
			this.encryptionProgressBar.Name = "encryptionProgressBar";
			this.encryptionProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.encryptionBackgroundWorker.DoWork += new DoWorkEventHandler(this.encryptionBackgroundWorker_DoWork);
			this.encryptionBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.encryptionBackgroundWorker_RunWorkerCompleted);
			componentResourceManager.ApplyResources(this.confirmPasswordElementHost, "confirmPasswordElementHost");
			this.confirmPasswordElementHost.Name = "confirmPasswordElementHost";
			this.confirmPasswordElementHost.Child = null;
			componentResourceManager.ApplyResources(this.passwordElementHost, "passwordElementHost");
			this.passwordElementHost.Name = "passwordElementHost";
			this.passwordElementHost.Child = null;
			componentResourceManager.ApplyResources(this.passwordLabel, "passwordLabel");
			this.passwordLabel.Name = "passwordLabel";
			componentResourceManager.ApplyResources(this.encryptionLabel, "encryptionLabel");
			this.encryptionLabel.Name = "encryptionLabel";
			this.encryptionLabel.UseMnemonic = false;
			this.AcceptButton = this.encryptButton;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.ControlLightLight;
			this.CancelButton = this.cancelButton;
			base.Controls.Add(this.confirmPasswordElementHost);
			base.Controls.Add(this.passwordElementHost);
			base.Controls.Add(this.encryptionLabel);
			base.Controls.Add(this.encryptionProgressBar);
			base.Controls.Add(this.confirmPasswordLabel);
			base.Controls.Add(this.passwordLabel);
			base.Controls.Add(this.descriptionLabel);
			base.Controls.Add(this.captionLabel);
			base.Controls.Add(this.footerPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Html5EncryptForm";
			this.HelpRequested += new HelpEventHandler(this.Html5EncryptForm_HelpRequested);
			this.footerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void SetCaptions()
		{
			this.Text = this.resourceManager.GetString("Html5EncryptDialogTitle");
			// The caption shows only the file name of FilePath, without its directory.
			this.captionLabel.Text = string.Format(this.resourceManager.GetString("Html5EncryptMessageFile"), Path.GetFileName(this.FilePath));
			this.descriptionLabel.Text = this.resourceManager.GetString("Html5EncryptExplanationText");
			this.passwordLabel.Text = this.resourceManager.GetString("Html5EncryptPasswordLabel");
			this.confirmPasswordLabel.Text = this.resourceManager.GetString("Html5EncryptConfirmPasswordLabel");
			this.encryptionLabel.Text = this.resourceManager.GetString("Html5EncryptEncryptingLabel");
			this.encryptButton.Text = this.resourceManager.GetString("Html5EncryptOkButton");
			this.cancelButton.Text = this.resourceManager.GetString("Html5EncryptCancelButton");
		}

		/// <summary>
		/// WPF PasswordBox controls supply the SecurePassword values. Their automation ids give UI
		/// automation stable names for them.
		/// </summary>
		private void AddAndConfigurePasswordBoxes()
		{
			this.passwordBox = new System.Windows.Controls.PasswordBox();
			this.passwordBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			this.passwordBox.GotFocus += new System.Windows.RoutedEventHandler(this.OnGotFocusPassword);
			this.passwordBox.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "passwordBox");
			this.passwordElementHost.Child = this.passwordBox;
			this.confirmPasswordBox = new System.Windows.Controls.PasswordBox();
			this.confirmPasswordBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
			this.confirmPasswordBox.GotFocus += new System.Windows.RoutedEventHandler(this.OnGotFocusConfirmPassword);
			this.confirmPasswordBox.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "confirmPasswordBox");
			this.confirmPasswordElementHost.Child = this.confirmPasswordBox;
		}

		/// <summary>
		/// The 32-bit value just before a BSTR holds its length in bytes, so the loop compares
		/// every byte of both UTF-16 strings. For example, "abc" has a length of 6. When the
		/// lengths differ, the result is false without comparing any bytes.
		/// </summary>
		private bool ArePassswordsEqual(SecureString password, SecureString passwordConfirm)
		{
			IntPtr passwordBstr = IntPtr.Zero;
			IntPtr confirmBstr = IntPtr.Zero;
			bool result;
			try
			{
				passwordBstr = Marshal.SecureStringToBSTR(password);
				confirmBstr = Marshal.SecureStringToBSTR(passwordConfirm);
				int length = Marshal.ReadInt32(passwordBstr, -4);
				int confirmLength = Marshal.ReadInt32(confirmBstr, -4);
				if (length == confirmLength)
				{
					for (int i = 0; i < length; i++)
					{
						byte passwordByte = Marshal.ReadByte(passwordBstr, i);
						byte confirmByte = Marshal.ReadByte(confirmBstr, i);
						if (passwordByte != confirmByte)
						{
							result = false;
							return result;
						}
					}
					result = true;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				// This also runs after the early return on a mismatch, so both unmanaged password
				// copies are always zeroed and freed.
				if (passwordBstr != IntPtr.Zero)
				{
					Marshal.ZeroFreeBSTR(passwordBstr);
				}
				if (confirmBstr != IntPtr.Zero)
				{
					Marshal.ZeroFreeBSTR(confirmBstr);
				}
			}
			return result;
		}

		private unsafe void OpenConfirmationDialog()
		{
			if (this.CheckOpenConfirmationDialog())
			{
				EncryptionFinishedForm finishedForm = new EncryptionFinishedForm(this.originalFileName, this.encryptedFileName, this.adapter);
				finishedForm.StartPosition = FormStartPosition.Manual;
				// Centers the dialog over this form. With this form at (100,100), a size of
				// 500x300 and a 400x200 dialog, the dialog goes to (150,150).
				finishedForm.Location = new Point(this.Location.X + (this.Size.Width - finishedForm.Size.Width) / 2, this.Location.Y + (this.Size.Height - finishedForm.Size.Height) / 2);
				// ShowDialog blocks, so this form closes only after the result dialog is
				// dismissed.
				finishedForm.ShowDialog(this);
			}
		}

		/// <summary>
		/// Checks run in order: empty password, mismatch, then IsPassphraseOk. Any non-empty
		/// message left by them is shown in an error box, and the form stays open for another try.
		/// </summary>
		private void encryptButton_Click(object sender, EventArgs e)
		{
			string message = string.Empty;
			string caption = this.resourceManager.GetString("PasswordErrorCaption");
			if (this.passwordBox.SecurePassword.Length == 0)
			{
				message = this.resourceManager.GetString("PasswordIsEmptyMessage");
			}
			else
			{
				if (this.ArePassswordsEqual(this.passwordBox.SecurePassword, this.confirmPasswordBox.SecurePassword))
				{
					if (this.IsPassphraseOk(this.passwordBox.SecurePassword, out message))
					{
						// The output path is fixed on the UI thread before the worker starts, so
						// the names shown later match the file actually written.
						string encryptedFilePath = Html5EncryptForm.GetEncryptedFilePath(this.FilePath);
						this.originalFileName = Path.GetFileName(this.FilePath);
						this.encryptedFileName = Path.GetFileName(encryptedFilePath);
						this.passwordLabel.Visible = false;
						this.passwordBox.Visibility = System.Windows.Visibility.Hidden;
						this.passwordElementHost.Visible = false;
						this.confirmPasswordLabel.Visible = false;
						this.confirmPasswordBox.Visibility = System.Windows.Visibility.Hidden;
						this.confirmPasswordElementHost.Visible = false;
						// Both buttons are disabled so the form can't be resubmitted or cancelled
						// while the worker runs.
						this.encryptButton.Enabled = false;
						this.cancelButton.Enabled = false;
						this.encryptionLabel.Visible = true;
						this.encryptionProgressBar.Visible = true;
						EncryptionArguments encryptionArguments = new EncryptionArguments();
						encryptionArguments.PlainFilePath = this.FilePath;
						encryptionArguments.EncryptedFilePath = encryptedFilePath;
						// The worker gets its own copy, which DoWork disposes, so the box below
						// can be cleared straight away.
						encryptionArguments.Password = this.passwordBox.SecurePassword.Copy();
						this.encryptionBackgroundWorker.RunWorkerAsync(encryptionArguments);
					}
					// Runs whether IsPassphraseOk passed or not, so a rejected passphrase has to
					// be typed again.
					this.passwordBox.Clear();
				}
				else
				{
					message = this.resourceManager.GetString("PasswordsAreNotMatchingMessage");
				}
			}
			if (!string.IsNullOrEmpty(message))
			{
				MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		/// <summary>
		/// Runs on a background thread. Each string is copied to unmanaged UTF-16 memory, and the
		/// char* pointers go to Module1.EncryptFile. Afterwards the buffers are freed, the password
		/// memory is zeroed before release, and the worker's SecureString copy is disposed. The
		/// boolean result goes through e.Result to RunWorkerCompleted.
		/// </summary>
		private unsafe void encryptionBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			EncryptionArguments encryptionArguments = (EncryptionArguments)e.Argument;
			IntPtr plainFileNameHandle = Marshal.StringToHGlobalUni(Path.GetFileName(encryptionArguments.PlainFilePath));
			char* plainFileName = (char*)plainFileNameHandle.ToPointer();
			IntPtr plainFilePathHandle = Marshal.StringToHGlobalUni(encryptionArguments.PlainFilePath);
			char* plainFilePath = (char*)plainFilePathHandle.ToPointer();
			IntPtr encryptedFilePathHandle = Marshal.StringToHGlobalUni(encryptionArguments.EncryptedFilePath);
			char* encryptedFilePath = (char*)encryptedFilePathHandle.ToPointer();
			IntPtr passwordHandle = Marshal.SecureStringToGlobalAllocUnicode(encryptionArguments.Password);
			char* password = (char*)passwordHandle.ToPointer();
			bool result = Module1.EncryptFile(this.adapter, plainFilePath, plainFileName, encryptedFilePath, password);
			Marshal.FreeHGlobal(plainFileNameHandle);
			Marshal.FreeHGlobal(plainFilePathHandle);
			Marshal.FreeHGlobal(encryptedFilePathHandle);
			// Overwrites the password characters before releasing the memory, unlike the three
			// path buffers above.
			Marshal.ZeroFreeGlobalAllocUnicode(passwordHandle);
			IDisposable passwordDisposable = encryptionArguments.Password;
			if (passwordDisposable != null)
			{
				passwordDisposable.Dispose();
			}
			e.Result = result;
		}

		/// <summary>
		/// Runs on the UI thread. On failure it stops the marquee, leaves an empty continuous bar
		/// and shows an error. On success it fills the bar, stops the animation, updates the label
		/// and may show the result dialog.
		/// </summary>
		private void encryptionBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			bool succeeded = (bool)e.Result;
			if (!succeeded)
			{
				this.encryptionProgressBar.Step = 0;
				this.encryptionProgressBar.Value = 0;
				this.encryptionProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
				MessageBox.Show(this, this.resourceManager.GetString("ErrorEncryptingMessageFormat"), this.resourceManager.GetString("ErrorEncryptingCaption"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else
			{
				this.encryptionProgressBar.Style = ProgressBarStyle.Blocks;
				this.encryptionProgressBar.Value = this.encryptionProgressBar.Maximum;
				this.encryptionProgressBar.MarqueeAnimationSpeed = 0;
				this.encryptionLabel.Text = this.resourceManager.GetString("Html5EncryptEncryptionFinishedLabel");
				this.OpenConfirmationDialog();
			}
			// Reached on both paths, and only after any message box or result dialog has been
			// dismissed.
			base.Close();
		}

		/// <summary>
		/// Errors from Help.ShowHelp are swallowed so that a missing help target does not escape
		/// this handler. Setting Handled stops the request from reaching other handlers.
		/// </summary>
		private void Html5EncryptForm_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			try
			{
				Help.ShowHelp(this, this.resourceManager.GetString("HelpUrl"), HelpNavigator.Topic, "CreateSelfDecryptingHTML");
			}
			catch (Exception)
			{
			}
			hlpevent.Handled = true;
		}

		/// <summary>
		/// Selecting everything on focus makes new typing replace the earlier content.
		/// </summary>
		private void OnGotFocusPassword(object sender, System.Windows.RoutedEventArgs e)
		{
			this.passwordBox.SelectAll();
		}

		private void OnGotFocusConfirmPassword(object sender, System.Windows.RoutedEventArgs e)
		{
			this.confirmPasswordBox.SelectAll();
		}

		/// <summary>
		/// The try/finally makes sure base disposal runs even if disposing the components throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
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
