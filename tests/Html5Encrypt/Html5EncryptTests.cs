/*
 * Tests the Html5Encrypt tool. Module1.EncryptFile is called with pinned native strings, and the
 * page it writes must be recognized by LANVANIACppWrapper and must not contain the plain text; an
 * empty input must fail without writing a page. EncryptionFinishedForm must name both files, close
 * on confirm, and record the don't-show-again choice that IsHidden reads.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using Html5Encrypt;
using Xunit;

namespace Tests.Html5EncryptTests
{
	// with 011's tests: they change the policy and the stand-ins' settings that Module1.EncryptFile reads through part 011
	[Collection("SGM log")]
	public unsafe class Html5EncryptTests
	{
		// Module1.EncryptFile as Html5EncryptForm's background worker calls it: native strings in, success out
		private static bool Encrypt(string plainPath, string htmlPath, string password)
		{
			NativeHtml5Adapter adapter = new NativeHtml5Adapter { Language = 1033 };
			// fixed pins each string so its char pointer stays valid during the native call.
			// adapter is a local value, so taking its address needs no pinning. The name argument
			// is only the file-name part of the path.
			fixed (char* plain = plainPath, name = Path.GetFileName(plainPath), html = htmlPath, pwd = password)
			{
				return Module1.EncryptFile(&adapter, plain, name, html, pwd);
			}
		}

		[Fact]
		public void EncryptFile_EncryptsIntoSelfDecryptingHtml()
		{
			// A GUID-named folder keeps test runs apart, and it is deleted in finally even when an
			// assertion fails.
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
			NativeHtml5Adapter adapter = new NativeHtml5Adapter { Language = 1033 };
			using (TestSettings settings = new TestSettings())
			try
			{
				// The stored choice is cleared first, so the first pass starts from the "shown"
				// state.
				settings.Set("HKEY_CURRENT_USER\\" + EncryptionFinishedForm.RegistryPath, EncryptionFinishedForm.RegistryKey, null);
				// Ticking first false and then true shows that IsHidden follows the checkbox both
				// ways.
				foreach (bool tick in new[] { false, true })
				{
					using (EncryptionFinishedForm form = new EncryptionFinishedForm("report.txt", "report_txt(2).html", &adapter))
					{
						string message = form.Controls.Find("MessageTextLabel", true)[0].Text;
						Assert.Contains("report.txt", message);
						Assert.Contains("report_txt(2).html", message);
						// Show is non-modal, so the click can close the form and Visible can be
						// checked right after.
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
				// The form changes the thread cultures, so both are restored for later tests.
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = uiCulture;
			}
		}
	}
}
