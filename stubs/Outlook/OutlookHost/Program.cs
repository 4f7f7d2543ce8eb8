/*
 * Host program standing in for Outlook: it does Outlook's part for one mail and no more. It loads the add-in
 * (003) through the VSTO lifecycle (Initialize, InitializeDataBindings, FinishInitialization, so Startup fires),
 * builds a mail from its command line, raises ItemSend, prints whether the send was cancelled and the
 * attachments the mail then holds (name, size, whether encrypted and with which key), and shuts the add-in down
 * (OnShutdown, so Shutdown fires). A modal dialog the add-in shows on this thread is printed and, after a delay,
 * answered as a user would (OK or Cancel, optionally ticking its check boxes).
 *
 *   mono OutlookHost.exe [--from "Name <addr>"] [--to addr[;addr]] [--cc ...] [--bcc ...] [--subject text]
 *        [--body text] [--format html|plain|rtf] [--attach file]... [--signed] [--no-inspector] [--no-mail]
 *        [--outlook-version 16.0.0.0] [--max-attachment-size KB] [--answer ok|cancel] [--tick] [--dismiss-after ms]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace OutlookStandIn
{
    public static class AddInHost
    {
        /// <summary>The add-in's entry point, as its deployment manifest names it.</summary>
        public const string EntryPoint = "SafeGuard.OutlookPlugin.AddInMain, SafeGuardOutlookPlugin";

        public static IEntryPoint Load(OutlookApp application)
        {
            var addIn = (IEntryPoint)Activator.CreateInstance(Type.GetType(EntryPoint, true), new Factory(), (IServiceProvider)application);
            addIn.Initialize();
            addIn.InitializeDataBindings();
            addIn.FinishInitialization();

            // The add-in starts on a thread of its own; Outlook's user sends later, so wait until it listens.
            for (var i = 0; i < 100 && !application.HasItemSendHandler; i++)
            {
                Thread.Sleep(100);
            }

            return addIn;
        }

        /// <summary>One line per attachment: name, size and encryption, as the LANVANIA client sees the saved file.</summary>
        public static List<string> DescribeAttachments(OutlookMail mail)
        {
            var lines = new List<string>();
            foreach (var attachment in mail.AttachmentList)
            {
                var path = Path.Combine(Path.GetTempPath(), "OutlookHost-" + Guid.NewGuid().ToString("N"));
                attachment.SaveAsFile(path);
                try
                {
                    var lanvania = LANVANIACppWrapper.GetInstance();
                    LANVANIAEncryptionKey key;
                    var state = lanvania.IsEncrypted(path, out key) ? string.Format("LANVANIA-encrypted, key {0} {1}", key.Name, key.Guid)
                        : lanvania.IsHTML5Encrypted(path) ? "HTML5-encrypted" : "plain";
                    lines.Add(string.Format("{0} ({1} bytes): {2}", attachment.DisplayName, attachment.Size, state));
                }
                finally
                {
                    File.Delete(path);
                }
            }

            return lines;
        }
    }

    /// <summary>Prints each modal dialog shown on this thread and answers it after a delay (0: never).</summary>
    public sealed class DialogAnswerer : IDisposable
    {
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly Dictionary<Form, DateTime> shown = new Dictionary<Form, DateTime>();

        public DialogAnswerer(int delay, DialogResult answer, bool tick)
            : this(delay, form =>
            {
                foreach (var box in Controls(form).OfType<CheckBox>().Where(box => tick))
                {
                    box.Checked = true;
                    Console.WriteLine("[outlook] ticked \"{0}\"", box.Text);
                }

                return answer;
            })
        {
        }

        /// <summary>Closes each dialog with the result that answer gives for it.</summary>
        public DialogAnswerer(int delay, Func<Form, DialogResult> answer)
        {
            timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    DateTime since;
                    if (form.InvokeRequired || !form.Visible || !form.Modal)
                    {
                        continue;
                    }

                    if (!shown.TryGetValue(form, out since))
                    {
                        shown[form] = DateTime.Now;
                        Console.WriteLine("[outlook] dialog {0} \"{1}\": {2}", form.GetType().Name, form.Text, TextOf(form));
                    }
                    else if (delay > 0 && since < DateTime.MaxValue && (DateTime.Now - since).TotalMilliseconds >= delay)
                    {
                        shown[form] = DateTime.MaxValue;
                        form.DialogResult = answer(form);
                        Console.WriteLine("[outlook] answered {0}", form.DialogResult);
                    }
                }
            };
            timer.Start();
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }

        public static string TextOf(Form form)
        {
            // A message box draws its text itself (Mono keeps it in msgbox_text); other dialogs show it in controls.
            var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (field != null)
            {
                return (string)field.GetValue(form);
            }

            return string.Join(" | ", Controls(form).Where(c => !(c is ButtonBase) || c is CheckBox).Select(c => c.Text.Trim()).Where(t => t.Length > 0));
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, List<string>>();
            for (var i = 0; i < args.Length; i++)
            {
                var name = args[i].TrimStart('-');
                var flag = new[] { "signed", "no-inspector", "no-mail", "tick" }.Contains(name);
                if (!options.ContainsKey(name))
                {
                    options[name] = new List<string>();
                }

                options[name].Add(flag ? "yes" : args[++i]);
            }

            Func<string, string, string> option = (name, fallback) => options.ContainsKey(name) ? options[name].Last() : fallback;
            var from = new Contact(option("from", Environment.UserName + " <" + Environment.UserName + "@localhost>"));
            var application = new OutlookApp(option("outlook-version", "16.0.0.0"), from);
            application.MaxAttachmentSizeKB = int.Parse(option("max-attachment-size", "20480"));

            var addIn = AddInHost.Load(application);
            Console.WriteLine("[outlook] Outlook {0} started, add-in loaded", application.Version);

            if (!options.ContainsKey("no-mail"))
            {
                var formats = new Dictionary<string, OlBodyFormat>
                {
                    { "html", OlBodyFormat.olFormatHTML },
                    { "plain", OlBodyFormat.olFormatPlain },
                    { "rtf", OlBodyFormat.olFormatRichText }
                };
                var mail = new OutlookMail(application, from, option("subject", string.Empty), option("body", string.Empty), formats[option("format", "html")]);
                mail.Signed = options.ContainsKey("signed");
                var recipientTypes = new Dictionary<string, OlMailRecipientType>
                {
                    { "to", OlMailRecipientType.olTo },
                    { "cc", OlMailRecipientType.olCC },
                    { "bcc", OlMailRecipientType.olBCC }
                };
                foreach (var type in recipientTypes.Where(t => options.ContainsKey(t.Key)))
                {
                    foreach (var address in options[type.Key].SelectMany(list => list.Split(';')).Where(a => a.Trim().Length > 0))
                    {
                        mail.AddRecipient(new Contact(address), type.Value);
                    }
                }

                foreach (var file in options.ContainsKey("attach") ? options["attach"] : new List<string>())
                {
                    mail.Attachments.Add(file, 1, null, Path.GetFileName(file));
                }

                if (!options.ContainsKey("no-inspector"))
                {
                    mail.Inspector = new MailInspector(mail);
                }

                Console.WriteLine("[outlook] sending \"{0}\" ({1}) from {2} to {3}", mail.Subject, mail.BodyFormat, from,
                    string.Join(", ", mail.RecipientList.Select(r => (OlMailRecipientType)r.Type + " " + r.Address)));
                bool cancelled;
                using (new DialogAnswerer(int.Parse(option("dismiss-after", "1500")), option("answer", "ok") == "cancel" ? DialogResult.Cancel : DialogResult.OK, options.ContainsKey("tick")))
                {
                    cancelled = application.Send(mail);
                }

                Console.WriteLine("[outlook] send cancelled: {0}", cancelled);
                Console.WriteLine("[outlook] attachments of the mail now: {0}", mail.AttachmentList.Count);
                AddInHost.DescribeAttachments(mail).ForEach(line => Console.WriteLine("  " + line));
                foreach (var opened in application.Session.OpenedItems)
                {
                    Console.WriteLine("[outlook] reopened mail \"{0}\" (displayed: {1}), attachments:", opened.Subject, opened.Inspector != null);
                    AddInHost.DescribeAttachments(opened).ForEach(line => Console.WriteLine("  " + line));
                }
            }

            addIn.OnShutdown();
            var tempPath = LANVANIACppWrapper.GetInstance().GetPluginTempPath();
            Console.WriteLine("[outlook] add-in shut down; LANVANIA_OUTLOOK_RESTART={0}; plugin temp folder {1} {2}",
                Environment.GetEnvironmentVariable("LANVANIA_OUTLOOK_RESTART"), tempPath, Directory.Exists(tempPath) ? "still there" : "removed");
            return 0;
        }
    }
}
