/*
 * The Outlook add-in's dialogs. The add-in is loaded into the Outlook stand-in as its host program loads
 * it (OutlookHostHelper), and each mail goes through Outlook's ItemSend; dialogs are answered on the sending thread. The
 * encryption choice dialog hosts WPF and does not run under Mono: what it rests on is tested instead, the password
 * checks it makes (UiControlHelper.CheckPassword over LANVANIAPassphraseChecks) and the encryption of each choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;

using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using OutlookStandIn;
using SafeGuard.OutlookPlugin;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Passphrase;
using SafeGuard.OutlookPlugin.UI;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;
using Xunit;
using static Tests.TestSettings;

using Resources = SafeGuard.OutlookPlugin.Properties.Resources;
using Settings = SafeGuard.OutlookPlugin.Properties.Settings;

namespace Tests.OutlookPlugin
{
    /// <summary>
    /// Shares an xUnit collection with SGM_LogDotNetTests, so these tests never run in parallel
    /// with tests that set the process-wide log and trace environment variables.
    /// </summary>
    [Collection("SGM log")]
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// GUID of the only key written to keys.txt; the LANVANIA choice expects every sent
        /// attachment to be encrypted under it.
        /// </summary>
        private const string KeplerGuid = "{6f1c2a3b-0d4e-4f5a-9b6c-7d8e9f0a1b2c}";
        /// <summary>
        /// The password given for every choice; the check rows use "Zebra7Lien", one letter off, to
        /// fail the confirmation.
        /// </summary>
        private const string Password = "Zebra7Lion";
        /// <summary>
        /// A new folder for each test, since xUnit builds a fresh instance per test; Dispose
        /// deletes it with everything in it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "DialogTests-" + Guid.NewGuid().ToString("N"));
        private readonly TestSettings settings = new TestSettings();

        /// <summary>
        /// Runs before each test: points the wrapper at a key file and driver folder in dir, and
        /// clears the internal-mail policies so mail to partner.example is not handled by them.
        /// </summary>
        public DialogTests()
        {
            Directory.CreateDirectory(dir);
            // One tab-separated key line: name, the GUID, a numeric field and a 64-character key
            // value.
            File.WriteAllText(Path.Combine(dir, "keys.txt"), "Kepler\t" + KeplerGuid + "\t2\t" + new string('7', 64) + "\n");
            settings.SetEnv("LANVANIA_KEY_FILE", Path.Combine(dir, "keys.txt"));
            settings.SetEnv("LANVANIA_DRIVER_DIR", dir);
            settings.SetPolicy("InternalMailDomains", null);
            settings.SetPolicy("InternalMailAction", null);
            // Cleaned up here after the variables are set, and again in Dispose, so no wrapper
            // state carries over from the test before.
            LANVANIACppWrapper.Cleanup();
        }

        public void Dispose()
        {
            // Clears the handler override so the next test starts with the add-in's own dialog
            // handler.
            DialogHandlerFactory.CreateDialogHandler = null;
            // The first test ticks "don't show again", which is saved to the user settings;
            // without this reset and Save, later runs would never see that notice.
            Settings.Default.ShowEncryptedNotifications = true;
            Settings.Default.Save();
            LANVANIACppWrapper.Cleanup();
            settings.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SendUnchangedNotice_ListsTheAttachments_OkSends_CancelCancels_DontShowAgainIsKept()
        {
            // "report_txt.html" follows the naming the self-encrypted choice produces (a.txt
            // becomes a_txt.html).
            var html = Path.Combine(dir, "report_txt.html");
            File.WriteAllText(Path.Combine(dir, "report.txt"), "quarterly figures");
            LANVANIACppWrapper.GetInstance().HTML5Encrypt(Path.Combine(dir, "report.txt"), html, Secure(Password));
            var unknown = Path.Combine(dir, "plan.doc");
            // Looks like an encrypted file, but its GUID is not in keys.txt; the test expects it
            // in a notice that has no checkbox.
            File.WriteAllBytes(unknown, Encoding.ASCII.GetBytes("LANVANIA-ENC1" + "{00000000-1111-2222-3333-444444444444}" + "sealed"));
            var seen = new List<string>();
            OutlookMail mail;

            // false means the send was not cancelled; the answer records the notice text, ticks
            // its only checkbox and presses OK.
            Assert.False(Send(out mail, f => { seen.Add(Texts(f)); CheckBoxOf(f).Checked = true; return DialogResult.OK; }, html));
            Assert.Contains("report_txt.html", seen.Single());
            // The attachment goes out byte for byte as the already encrypted file.
            Assert.Equal(File.ReadAllBytes(html), mail.AttachmentList.Single().Data);
            // Reload replaces the in-memory value with the saved one, so the assertion shows the
            // checkbox choice was persisted.
            Settings.Default.Reload();
            Assert.False(Settings.Default.ShowEncryptedNotifications);

            Assert.False(Send(out mail, f => { seen.Add(Texts(f)); return DialogResult.OK; }, html));
            // Still one entry: the second send showed no notice at all.
            Assert.Single(seen);

            // The setting covers only the notice for password-protected attachments, which alone offers it.
            Assert.True(Send(out mail, f => { seen.Add(Texts(f)); Assert.False(CheckBoxOf(f).Visible); return DialogResult.Cancel; }, unknown));
            // Send returned true above, so Cancel stopped this mail.
            Assert.Contains("plan.doc", seen.Last());
        }

        [Theory]
        [InlineData(EncryptionStatus.SelfEncrypted)]
        [InlineData(EncryptionStatus.LANVANIAEncrypted)]
        [InlineData(EncryptionStatus.Plain)]
        public void EachChoiceOfTheEncryptionDialog_ReplacesTheAttachmentsInPlace(EncryptionStatus choice)
        {
            // Static because the factory builds a new Choice for each send; the statics carry the
            // choice in and the shown dialog kind out.
            Choice.Status = choice;
            DialogHandlerFactory.CreateDialogHandler = () => new Choice();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(dir, "b.pdf"), "%PDF beta");
            OutlookMail mail;

            // Any WinForms box shown on the way gets Cancel, yet the mail still goes out (false).
            Assert.False(Send(out mail, f => DialogResult.Cancel, Path.Combine(dir, "a.txt"), Path.Combine(dir, "b.pdf")));

            // Both files are plain, so the dialog is opened in its PlainPasswordDialog form.
            Assert.Equal(UiControlHelper.InitializeEncryptionDialog.PlainPasswordDialog, Choice.Shown);
            var lanvania = LANVANIACppWrapper.GetInstance();
            // Each sent attachment is written to dir as "sent-" plus its display name, so the
            // wrapper can check the files on disk.
            var saved = mail.AttachmentList.Select(a => { var p = Path.Combine(dir, "sent-" + a.DisplayName); a.SaveAsFile(p); return p; }).ToList();
            LANVANIAEncryptionKey key;
            switch (choice)
            {
                case EncryptionStatus.SelfEncrypted:
                    // The names change, e.g. b.pdf to b_pdf.html, while the order stays that of
                    // the original attachments.
                    Assert.Equal(new[] { "a_txt.html", "b_pdf.html" }, mail.AttachmentList.Select(a => a.DisplayName));
                    Assert.All(saved, p => Assert.True(lanvania.IsHTML5Encrypted(p)));
                    break;
                case EncryptionStatus.LANVANIAEncrypted:
                    // The names are kept and each file is encrypted under the Kepler key.
                    Assert.Equal(new[] { "a.txt", "b.pdf" }, mail.AttachmentList.Select(a => a.DisplayName));
                    Assert.All(saved, p => Assert.True(lanvania.IsEncrypted(p, out key) && key.Guid == KeplerGuid));
                    break;
                default:
                    // Plain sends the original contents unchanged.
                    Assert.Equal(new[] { "alpha", "%PDF beta" }, saved.Select(File.ReadAllText));
                    break;
            }
        }

        [Fact]
        public void ProgressDialog_ShowsWhileTheAttachmentsAreReplaced_AndCloses()
        {
            // Internal mail that the policy encrypts: no choice dialog, only the progress.
            settings.SetPolicy("InternalMailDomains", "corp.example");
            settings.SetPolicy("InternalMailAction", 1);
            // Reset so that IsType below proves this send created the dialog, not an earlier test.
            Choice.Progress = null;
            DialogHandlerFactory.CreateDialogHandler = () => new Choice();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");

            Assert.False(OutlookHostHelper.Send(OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "bob@corp.example", Path.Combine(dir, "a.txt")), f => DialogResult.Cancel));

            var dialog = Assert.IsType<ProgressBarDialog>(Choice.Progress);
            // WaitOne(0) only tests without blocking that the dialog signalled it was shown;
            // Visible false then shows it was closed again.
            Assert.True(dialog.DialogShown.WaitOne(0));
            Assert.False(dialog.Visible);
            // Manual means the dialog's Location decides where it appears, not the default
            // placement.
            Assert.Equal(FormStartPosition.Manual, dialog.StartPosition);
        }

        [Theory]
        [InlineData("", "", "", "", "ID_PWD_EMPTY")]
        [InlineData(Password, "Zebra7Lien", "", "", "ID_PWD_DOES_NOT_MATCH")]
        [InlineData(Password, Password, "", "the password is " + Password, "ID_PWD_FOUND_IN_BODY")]
        [InlineData(Password, Password, "pwd: " + Password, "", "ID_PWD_FOUND_IN_SUBJECT")]
        [InlineData("Zeb7", "Zeb7", "", "", null)]
        [InlineData(Password, Password, "Q3 report", "see attached", "")]
        public void CheckPassword_ShowsTheBoxOfTheFirstFailedCheck(string password, string confirm, string subject, string body, string resource)
        {
            // The password callback as DialogLogic joins it; null: the rule's own message, "": no box.
            var shown = new List<string>();
            // The rules are run directly to get their message, which the null row expects as the
            // box text.
            string ruleMessage;
            PassphraseChecksFactory.GetPassphraseChecks().CheckRules(Secure(password), subject, body, out ruleMessage);

            // Every box is answered with OK and recorded as caption and text.
            var passed = OutlookHostHelper.OnDialogs(() => UiControlHelper.CheckPassword(Secure(password), Secure(confirm),
                (SecureString p, out string m) => PassphraseChecksFactory.GetPassphraseChecks().CheckRules(p, subject, body, out m)),
                f => { shown.Add(f.Text + ": " + Texts(f)); return DialogResult.OK; });

            // Only the "" row passes. E.g. "Zeb7" matches its confirmation but fails a rule, so
            // one box shows ruleMessage under INVALID_PWD.
            Assert.Equal(resource == "", passed);
            if (resource != "")
            {
                // Password-found rows use the SEC caption; empty, mismatch and rule failures use
                // INVALID_PWD.
                var caption = resource != null && resource.StartsWith("ID_PWD_FOUND") ? Resources.SEC : Resources.INVALID_PWD;
                Assert.Equal(caption + ": " + (resource == null ? ruleMessage : Resources.ResourceManager.GetString(resource)), shown.Single());
            }
            else
            {
                Assert.Empty(shown);
            }
        }

        [Theory]
        [InlineData(Password, "Q3", "the password is " + Password, "BodyContainsPassword")]
        [InlineData(Password, "pwd: " + Password, "see attached", "SubjectContainsPassword")]
        [InlineData("Xqwer7bz", "Q3", "see attached", "KeyRows")]
        public void CheckRules_FindsThePasswordInBodyOrSubjectBeforeTheWrappersRules(string password, string subject, string body, string expected)
        {
            string message;
            // The result's enum name is compared as a string with the expected value.
            var result = new LANVANIAPassphraseChecks().CheckRules(Secure(password), subject, body, out message);

            Assert.Equal(expected, result.ToString());
            // Only the KeyRows row, which comes from the wrapper's own rules, brings a message.
            Assert.Equal(expected == "KeyRows", !string.IsNullOrEmpty(message));
        }

        /// <summary>
        /// Stands in for the user's answer in the encryption choice dialog, which checks the password as the dialog
        /// does before it closes with OK; keeps the progress dialog that the real handler shows.
        /// </summary>
        private class Choice : DialogHandler, IDialogHandler
        {
            internal static EncryptionStatus Status;
            internal static UiControlHelper.InitializeEncryptionDialog? Shown;
            internal static IProgressDialog Progress;

            /// <summary>
            /// Records which form was requested and runs the dialog's password check with Password
            /// in both fields through the add-in's callback; its result decides whether the choice
            /// counts as confirmed with OK.
            /// </summary>
            bool IDialogHandler.ShowEncryptionSelectDialog(DialogDefault def, UiControlHelper.InitializeEncryptionDialog initDialog, IEnumerable<AttachmentInfo> html, IEnumerable<AttachmentInfo> unknown, DialogHandlerIsPasswordValidCallback pwdCallback)
            {
                Shown = initDialog;
                return UiControlHelper.CheckPassword(Secure(Password), Secure(Password), (SecureString p, out string m) => pwdCallback(p, out m));
            }

            EncryptionStatus IDialogHandler.GetEncryptionStatus()
            {
                return Status;
            }

            SecureString IDialogHandler.GetPassword()
            {
                return Secure(Password);
            }

            IProgressDialog IDialogHandler.ShowProgressDialog(IMailItem mailItem)
            {
                // The base class shows the real progress dialog; it is kept in Progress for the
                // assertions.
                return Progress = ShowProgressDialog(mailItem);
            }
        }

        /// <summary>Sends a mail with the files to carol@partner.example; returns Cancel.</summary>
        private static bool Send(out OutlookMail mail, Func<Form, DialogResult> answer, params string[] files)
        {
            mail = OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "carol@partner.example", files);
            return OutlookHostHelper.Send(mail, answer);
        }

        private static string Texts(Form form)
        {
            return DialogAnswerer.TextOf(form);
        }

        private static CheckBox CheckBoxOf(Form form)
        {
            // Single throws if the form has no checkbox or more than one.
            return DialogAnswerer.Controls(form).OfType<CheckBox>().Single();
        }
    }
}
