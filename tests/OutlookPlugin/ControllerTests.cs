/*
 * The Outlook add-in's send hook. The add-in is loaded into the Outlook stand-in as its host program loads
 * it, and each mail goes through Outlook's ItemSend to Controller as AddInMain joins it. Policy is in Mono's
 * registry; keys, driver and log are the stand-ins' files in a folder of the test; notifications are answered on the
 * sending thread and their texts kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using OutlookStandIn;
using SafeGuard.OutlookPlugin;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.UI;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;
using Xunit;

using Resources = SafeGuard.OutlookPlugin.Properties.Resources;

namespace Tests.OutlookPlugin
{
    /// <summary>
    /// Shares the collection with the other log tests, so they never run at the same time.
    /// </summary>
    [Collection("SGM log")]
    public class ControllerTests : IDisposable
    {
        /// <summary>
        /// The GUID of the only key in this test's key file.
        /// </summary>
        private const string Kepler = "{5a1e2b3c-4d5e-4f60-8172-93a4b5c6d7e8}";
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ControllerTests-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly TestSettings settings = new TestSettings();
        /// <summary>
        /// Texts of the forms answered by Send, in the order they appeared.
        /// </summary>
        private readonly List<string> shown = new List<string>();

        public ControllerTests()
        {
            // One key line: name, GUID, the number 2, and 64 characters of key data.
            File.WriteAllText(Path.Combine(dir, "keys.txt"), "Kepler\t" + Kepler + "\t2\t" + new string('5', 64) + "\n");
            settings.SetEnv("LANVANIA_KEY_FILE", Path.Combine(dir, "keys.txt"));
            // The driver folder is the test folder itself.
            settings.SetEnv("LANVANIA_DRIVER_DIR", dir);
            settings.SetEnv("SGM_LOG_FILE", Path.Combine(dir, "log.txt"));
            // Only corp.example counts as internal. The other four policy values are cleared so
            // their defaults apply.
            settings.SetPolicy("InternalMailDomains", "corp.example");
            foreach (var name in new[] { "InternalMailAction", "OutlookAddinEnabled", "OutlookAddinEnableRtfMail", "Html5FileSizeLimit" })
            {
                settings.SetPolicy(name, null);
            }

            // Cleanup makes the shared wrapper start fresh under this test's variables.
            LANVANIACppWrapper.Cleanup();
            OutlookHostHelper.Application.Version = "16.0.0.0";
        }

        public void Dispose()
        {
            // The dialog-handler factory and the attachment limit are static and shared by every
            // test, so both are reset here. 20480 is the value the other tests expect.
            DialogHandlerFactory.CreateDialogHandler = null;
            OutlookHostHelper.Application.MaxAttachmentSizeKB = 20480;
            LANVANIACppWrapper.Cleanup();
            settings.Dispose();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void StartupTracesVersionAndInApp_ShutdownAsksForANewOutlookAndRemovesTheTempFolder()
        {
            // The startup trace names the version, the full path of the executable and In-App:
            // True.
            Assert.Contains("Outlook version: 16.0.0.0 startup path: " + Path.GetFullPath(Application.ExecutablePath) + " In-App: True", OutlookHostHelper.StartupTrace);
            var temp = LANVANIACppWrapper.GetInstance().GetPluginTempPath();
            Directory.CreateDirectory(Path.Combine(temp, "left"));
            // The variable is unset first, so the assertion below can only see the value
            // OnShutdown writes.
            settings.SetEnv("LANVANIA_OUTLOOK_RESTART", null);

            // Shutdown must remove the temp folder even with a subfolder left inside it.
            OutlookHostHelper.AddIn.OnShutdown();

            Assert.Equal("1", Environment.GetEnvironmentVariable("LANVANIA_OUTLOOK_RESTART"));
            Assert.False(Directory.Exists(temp));
        }

        [Fact]
        public void MailWithoutAttachments_AndAnyMailWithThePluginDisabled_AreSentUnchanged()
        {
            // Send's result is the cancel flag; false means the mail went out. A mail without
            // attachments goes out untouched even with the plugin enabled.
            Assert.False(Send(OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "carol@partner.example")));

            settings.SetPolicy("OutlookAddinEnabled", 0);
            var mail = OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "carol@partner.example", Write("a.txt", "alpha"));
            Assert.False(Send(mail));

            // The attachment still holds the original five bytes.
            Assert.Equal("alpha", Encoding.ASCII.GetString(mail.AttachmentList.Single().Data));
            Assert.Empty(shown);
            // The disabled plugin logs nothing and shows nothing.
            Assert.Empty(LogLines());
        }

        [Theory]
        [InlineData("bob@corp.example", true)]
        [InlineData("carol@partner.example", false)]
        public void InternalMailUnderUnchanged_AndMailWithoutInspector_AreSentUnchanged_AndLoggedAsUnchanged(string to, bool inspector)
        {
            settings.SetPolicy("InternalMailAction", 2);
            var mail = OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, to, Write("a.txt", "alpha"));
            // The two cases pair an internal recipient with an inspector and an external recipient
            // without one. Both must go out unchanged.
            mail.Inspector = inspector ? mail.Inspector : null;

            Assert.False(Send(mail));

            Assert.Equal("alpha", Encoding.ASCII.GetString(mail.AttachmentList.Single().Data));
            // The log line holds the id, 0, SGMailPlugin, then XML arguments: the sender, the
            // recipient as "address <address>" with escaped brackets, the subject, "name (size)"
            // (5 for "alpha") and the status.
            Assert.Contains("1508\t0\tSGMailPlugin\t<DataRoot><ARG>Alice &lt;alice@corp.example&gt;</ARG><ARG>" + to + " &lt;" + to + "&gt;</ARG><ARG>Q3</ARG><ARG>a.txt (5)</ARG><ARG>Unchanged</ARG></DataRoot>", LogLines());
        }

        [Fact]
        public void InternalMailUnderEncrypt_IsEncryptedToTheKeplerKeyWithoutDialog_LoggedAndCounted()
        {
            // Under policy value 1 both internal recipients, separated by ";", lead to encryption
            // without a dialog.
            settings.SetPolicy("InternalMailAction", 1);
            var mail = OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "bob@corp.example;dave@corp.example", Write("a.txt", "alpha"));

            string telemetry;
            using (var server = new NamedPipeServerStream("SGTelemetry", PipeDirection.In))
            {
                // The reader starts before Send so the add-in's telemetry finds a listening
                // server. The 10-second Wait stops a missing event from hanging the test.
                var read = Task.Run(() => { server.WaitForConnection(); return new StreamReader(server).ReadToEnd(); });
                Assert.False(Send(mail));
                Assert.True(read.Wait(10000));
                telemetry = read.Result;
            }

            Assert.Empty(shown);
            var sent = mail.AttachmentList.Single();
            LANVANIAEncryptionKey key;
            // The attachment is saved to a file so IsEncrypted can check which key it was
            // encrypted under.
            Assert.True(LANVANIACppWrapper.GetInstance().IsEncrypted(Save(sent), out key));
            Assert.Equal(Kepler, key.Guid);
            // The logged size is that of the sent, encrypted attachment, not the original 5 bytes.
            Assert.Contains(LogLines(), line => line.StartsWith("1508\t") && line.Contains("<ARG>Q3</ARG><ARG>a.txt (" + sent.Size + ")</ARG><ARG>LANVANIAEncrypted</ARG>"));
            // The usage event counts exactly one encrypted file.
            Assert.Equal("EVENT\tOutlookAddinUsage\nM\tEncryptedFiles\t1\nM\tEncryptedHtml5Files\t0\nM\tDecryptedFiles\t0\nM\tKeyMissingFiles\t0\nEND\n", telemetry);
        }

        [Theory]
        [InlineData("16.0.0.0", 0, true)]
        [InlineData("16.0.0.0", 1, false)]
        [InlineData("15.0.4569.1506", 0, false)]
        public void RtfMailOnOutlook16_IsRefusedWithItsNotification_UnlessTheRegistryForcesIt(string version, int forced, bool refused)
        {
            // The three cases: version 16 unforced is refused, version 16 forced with 1 goes
            // through, and the older version goes through unforced.
            settings.SetPolicy("InternalMailAction", 1);
            settings.SetPolicy("OutlookAddinEnableRtfMail", forced);
            OutlookHostHelper.Application.Version = version;

            Assert.Equal(refused, Send(OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatRichText, "bob@corp.example", Write("a.txt", "alpha"))));
            // A refusal shows exactly the RTF notification; otherwise no form is shown.
            Assert.Equal(refused ? new[] { Resources.Outlook2016RTFMail } : new string[0], shown);
        }

        [Theory]
        [InlineData("", "bob@corp.example")]
        [InlineData("", "bob@")]
        [InlineData("corp.example", "bob@corp.example;carol@partner.example")]
        public void GetSendUnchanged_IsFalseWithoutInternalDomains_OrWithOneExternalRecipient(string domains, string to)
        {
            // Under Unchanged a mail that is not sent unchanged goes on to the RTF check, which refuses it.
            settings.SetPolicy("InternalMailDomains", domains);
            // The three cases: no internal domains with a full address, no domains with "bob@",
            // and one external recipient among internal ones. Each one is refused by the RTF check
            // under version 16.0.0.0.
            settings.SetPolicy("InternalMailAction", 2);

            Assert.True(Send(OutlookHostHelper.Mail("unchanged?", OlBodyFormat.olFormatRichText, to, Write("a.txt", "alpha"))));
            Assert.Equal(new[] { Resources.Outlook2016RTFMail }, shown);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NoKeyring_AndFailedReplacement_ShowTheirNotificationAndCancel(bool noKeyring)
        {
            settings.SetPolicy("InternalMailAction", 1);
            // For the keyring case the key file points at a file that does not exist.
            settings.SetEnv("LANVANIA_KEY_FILE", noKeyring ? Path.Combine(dir, "none.txt") : Path.Combine(dir, "keys.txt"));
            // A 1 KB limit makes replacing the attachment fail in the other case.
            OutlookHostHelper.Application.MaxAttachmentSizeKB = 1;

            // Encryption makes the 1000 bytes larger than Outlook's 1 KB attachment limit.
            Assert.True(Send(OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "bob@corp.example", Write("a.bin", new string('x', 1000)))));
            // Exactly one notification appears, and which one depends on the case.
            Assert.Equal(new[] { noKeyring ? Resources.ERROR_NO_KEYRING_MESSAGE : Resources.ERROR_ENCRYPTING_ATTACHMENTS_MESSAGE }, shown);
        }

        [Fact]
        public void AttachmentWithoutAFileName_CancelsWithTheNotification_AndTheMailKeepsEveryAttachment()
        {
            settings.SetPolicy("InternalMailAction", 1);
            var mail = OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "bob@corp.example", Write("a.txt", "alpha"));
            // The second attachment's file name "notes/" ends in a slash, so it has no file name
            // part.
            mail.AttachmentList.Add(new MailAttachment(mail, "notes/", "notes", Encoding.ASCII.GetBytes("beta"), 0));

            Assert.True(Send(mail));

            Assert.Equal(new[] { Resources.ERROR_ENCRYPTING_ATTACHMENTS_MESSAGE }, shown);
            // Both attachments remain, in their original order.
            Assert.Equal(new[] { "a.txt", "notes/" }, mail.AttachmentList.Select(attachment => attachment.FileName));
        }

        [Theory]
        [InlineData(EncryptionStatus.SelfEncrypted, 0, NotificationType.Html5FileEmpty)]
        [InlineData(EncryptionStatus.SelfEncrypted, 1100000, NotificationType.Html5FileSizeLimitExceeded)]
        [InlineData(EncryptionStatus.SelfEncrypted, -1, NotificationType.Html5NoReadAccess)]
        [InlineData(EncryptionStatus.LANVANIAEncryptedUnknown, 5, NotificationType.GeneralNotification)]
        public void Html5Failures_AndOtherErrors_AfterTheChoiceDialog_ShowTheirNotificationAndCancel(EncryptionStatus choice, int size, NotificationType expected)
        {
            // The choice dialog hosts WPF: Choice answers for the user; -1 is a copy that can no longer be read.
            settings.SetPolicy("Html5FileSizeLimit", 1);
            // Html5FileSizeLimit 1 means 1048576 bytes, so 1100000 bytes exceed it and 0 bytes are
            // empty. For -1, five bytes are written and RemoveCopies deletes the temporary copies
            // inside the dialog, so they can no longer be read.
            var handler = new Choice { Status = choice, Confirm = true, RemoveCopies = size < 0 };
            // The factory is static; Dispose sets it back to null.
            DialogHandlerFactory.CreateDialogHandler = () => handler;

            // The external recipient leads to the choice dialog, and Send is expected to report a
            // cancel.
            Assert.True(Send(OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "carol@partner.example", Write("a.txt", new string('x', size < 0 ? 5 : size)))));

            Assert.Equal(expected, handler.Notifications.Single().Key);
            // Notification arguments: none for the general notification, the name and the limit
            // "1" for the size limit, and the name alone for the other two.
            var arguments = expected == NotificationType.GeneralNotification ? null : expected == NotificationType.Html5FileSizeLimitExceeded ? new List<string> { "a.txt", "1" } : new List<string> { "a.txt" };
            Assert.Equal(arguments, handler.Notifications.Single().Value);
        }

        [Fact]
        public void InternalMailUnderAlwaysAsk_GetsTheChoiceDialog_WhoseCancelCancelsTheSend_AndRemovesTheTemporaryCopies()
        {
            // A default Choice leaves Confirm false, so the dialog answers Cancel.
            var handler = new Choice();
            DialogHandlerFactory.CreateDialogHandler = () => handler;
            var mail = OutlookHostHelper.Mail("cancelled", OlBodyFormat.olFormatHTML, "bob@corp.example", Write("a.txt", "alpha"));
            // Copies are counted before the send; the same list afterwards shows that the
            // temporary copies were removed.
            var copies = Copies();

            Assert.True(Send(mail));

            // A cancel in the dialog shows no notification.
            Assert.Empty(handler.Notifications);
            Assert.Equal("alpha", Encoding.ASCII.GetString(mail.AttachmentList.Single().Data));
            Assert.Equal(copies, Copies());
        }

        [Fact]
        public void SignedMailWhoseAttachmentDataDiffers_IsSavedCancelledAndReopened_AndTheOriginalClosed()
        {
            settings.SetPolicy("InternalMailAction", 1);
            var mail = OutlookHostHelper.Mail("Q3", OlBodyFormat.olFormatHTML, "bob@corp.example", Write("a.txt", "alpha"));
            // Signing the mail makes it go through the save, cancel and reopen path.
            mail.Signed = true;
            // The count before sending picks out the one item opened by the send.
            var opened = OutlookHostHelper.Application.Session.OpenedItems.Count;

            Assert.True(Send(mail));

            Assert.Equal(new[] { Resources.OutlookAttachmentProblem }, shown);
            var reopened = OutlookHostHelper.Application.Session.OpenedItems.Skip(opened).Single();
            // The mail is reopened from Test.msg with an inspector, the same recipient and the
            // original attachment data.
            Assert.Equal("Test.msg", Path.GetFileName(reopened.LoadedFrom));
            Assert.NotNull(reopened.Inspector);
            Assert.Equal(new[] { "bob@corp.example" }, reopened.RecipientList.Select(r => r.Address));
            Assert.Equal("alpha", Encoding.ASCII.GetString(reopened.AttachmentList.Single().Data));
            // The original mail is closed: it has no inspector and is deleted.
            Assert.Null(mail.Inspector);
            Assert.True(mail.Deleted);
        }

        /// <summary>Stands in for the user's answer in the encryption choice dialog (WPF); keeps the notifications.</summary>
        private class Choice : IDialogHandler
        {
            /// <summary>
            /// Status is what GetEncryptionStatus returns; Confirm is what
            /// ShowEncryptionSelectDialog returns.
            /// </summary>
            public EncryptionStatus Status;
            public bool Confirm;
            public bool RemoveCopies;
            public readonly List<KeyValuePair<NotificationType, List<string>>> Notifications = new List<KeyValuePair<NotificationType, List<string>>>();

            public bool ShowEncryptionSelectDialog(DialogDefault def, UiControlHelper.InitializeEncryptionDialog initDialog, IEnumerable<AttachmentInfo> html, IEnumerable<AttachmentInfo> unknown, DialogHandlerIsPasswordValidCallback pwdCallback)
            {
                // Copies are deleted while the dialog is open, before the add-in reads them again.
                foreach (var copy in RemoveCopies ? Copies() : new string[0])
                {
                    File.Delete(copy);
                }

                return Confirm;
            }

            public SecureString GetPassword()
            {
                // Every password request gets this fixed passphrase.
                return TestSettings.Secure("Zebra7Lion");
            }

            public EncryptionStatus GetEncryptionStatus()
            {
                return Status;
            }

            public void ShowNotification(NotificationType type)
            {
                ShowNotification(type, null);
            }

            public void ShowNotification(NotificationType type, List<string> messageArguments)
            {
                Notifications.Add(new KeyValuePair<NotificationType, List<string>>(type, messageArguments));
            }

            public bool ShowEncryptedNotification(EncryptionDialogType type, UiControlHelper.InitializeEncryptionDialog initDialogType, IEnumerable<AttachmentInfo> affectedAttachments, IEnumerable<AttachmentInfo> affectedUnknownAttachments = null)
            {
                // Throwing fails any test that reaches this dialog.
                throw new InvalidOperationException("not expected here");
            }

            public IProgressDialog ShowProgressDialog(IMailItem mailItem)
            {
                // No progress dialog is supplied.
                return null;
            }
        }

        /// <summary>The add-in's temporary copies of a.txt.</summary>
        private static string[] Copies()
        {
            // Searches every subfolder of the add-in's temp folder. If the folder does not exist,
            // the result is empty instead of an exception.
            var temp = LANVANIACppWrapper.GetInstance().GetPluginTempPath();
            return Directory.Exists(temp) ? Directory.GetFiles(temp, "a.txt", SearchOption.AllDirectories) : new string[0];
        }

        private bool Send(OutlookMail mail)
        {
            // Every form is answered with OK after its text is recorded in shown.
            return OutlookHostHelper.Send(mail, form => { shown.Add(DialogAnswerer.TextOf(form)); return DialogResult.OK; });
        }

        private string Write(string name, string content)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        private string Save(MailAttachment attachment)
        {
            // The "sent-" prefix keeps the saved attachment from overwriting the source file in
            // the same folder.
            var path = Path.Combine(dir, "sent-" + attachment.FileName);
            attachment.SaveAsFile(path);
            return path;
        }

        private IEnumerable<string> LogLines()
        {
            var log = Path.Combine(dir, "log.txt");
            // An absent log counts as no lines, so an empty assertion holds when nothing was
            // logged.
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }


    }
}
