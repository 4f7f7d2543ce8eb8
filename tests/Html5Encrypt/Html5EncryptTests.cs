using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using Html5Encrypt;
using Microsoft.Win32;
using Xunit;

namespace Tests.Html5EncryptTests
{
	// with 011's tests: they change the policy and the stand-ins' settings that Module1.qr reads through part 011
	[Collection("SGM log")]
	public unsafe class Html5EncryptTests
	{
		// Module1.qr as Html5EncryptForm's background worker calls it: native strings in, success out
		private static bool Encrypt(string plainPath, string htmlPath, string password)
		{
			NativeHtml5Adapter adapter = new NativeHtml5Adapter { Language = 1033 };
			fixed (char* plain = plainPath, name = Path.GetFileName(plainPath), html = htmlPath, pwd = password)
			{
				return Module1.qr(&adapter, plain, name, html, pwd);
			}
		}

		[Fact]
		public void Qr_EncryptsFileIntoSelfDecryptingHtml()
		{
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "html5enc_" + Guid.NewGuid().ToString("N"))).FullName;
			try
			{
				string plain = Path.Combine(dir, "report.txt");
				File.WriteAllText(plain, "quarterly figures 4711");
				string html = Path.Combine(dir, "report_txt.html");
				Assert.True(Encrypt(plain, html, "Tr0ub4dor&3x"));
				Assert.True(LANVANIACppWrapper.GetInstance().IsHTML5Encrypted(html));
				Assert.DoesNotContain("quarterly figures", File.ReadAllText(html));

				// an empty file fails: false, so the form shows its error, and no page is written
				string empty = Path.Combine(dir, "empty.txt");
				File.WriteAllText(empty, "");
				Assert.False(Encrypt(empty, Path.Combine(dir, "empty_txt.html"), "Tr0ub4dor&3x"));
				Assert.False(File.Exists(Path.Combine(dir, "empty_txt.html")));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void FinishedForm_ShowsBothNames_AndDontShowAgainHidesIt()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
			object saved = Registry.GetValue("HKEY_CURRENT_USER\\" + EncryptionFinishedForm.RegistryPath, EncryptionFinishedForm.RegistryKey, null);
			NativeHtml5Adapter adapter = new NativeHtml5Adapter { Language = 1033 };
			try
			{
				SetHideValue(null);
				foreach (bool tick in new[] { false, true })
				{
					using (EncryptionFinishedForm form = new EncryptionFinishedForm("report.txt", "report_txt(2).html", &adapter))
					{
						string message = form.Controls.Find("MessageTextLabel", true)[0].Text;
						Assert.Contains("report.txt", message);
						Assert.Contains("report_txt(2).html", message);
						form.Show();
						((CheckBox)form.Controls.Find("DontShowAgainCheckBox", true)[0]).Checked = tick;
						((Button)form.Controls.Find("ConfirmButton", true)[0]).PerformClick();
						Assert.False(form.Visible);
						// what Html5EncryptForm.CheckOpenConfirmationDialog reads
						Assert.Equal(tick, EncryptionFinishedForm.IsHidden());
					}
				}
			}
			finally
			{
				SetHideValue(saved);
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = uiCulture;
			}
		}

		private static void SetHideValue(object value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(EncryptionFinishedForm.RegistryPath))
			{
				if (value == null)
				{
					key.DeleteValue(EncryptionFinishedForm.RegistryKey, false);
				}
				else
				{
					key.SetValue(EncryptionFinishedForm.RegistryKey, value);
				}
			}
		}

		// An absent text leaves the error message empty, and the form then shows no error at all
		[Fact]
		public void Resources_HoldEveryTextTheFormsShow()
		{
			ResourceManager resources = new ResourceManager("Html5Encrypt.Resources", typeof(EncryptionFinishedForm).Assembly);
			foreach (string name in new[] { "PasswordErrorCaption", "PasswordIsEmptyMessage", "PasswordsAreNotMatchingMessage",
				"ErrorEncryptingMessageFormat", "ErrorEncryptingCaption", "Html5EncryptDialogTitle", "Html5EncryptMessageFile",
				"Html5EncryptExplanationText", "Html5EncryptPasswordLabel", "Html5EncryptConfirmPasswordLabel", "Html5EncryptEncryptingLabel",
				"Html5EncryptEncryptionFinishedLabel", "Html5EncryptOkButton", "Html5EncryptCancelButton", "HelpUrl",
				"EncryptionFinishedCaption", "EncryptionFinishedCheckBox", "EncryptionFinishedMessage",
				"EncryptionFinishedCloseButtonCaption", "EncryptionFinishedDialogTitle" })
			{
				Assert.False(string.IsNullOrEmpty(resources.GetString(name, CultureInfo.GetCultureInfo("de-DE"))), name);
			}
		}
	}
}
