/*
 * The Outlook stand-in (stubs/Outlook) with the add-in loaded as its host program loads it, once per process:
 * the add-in keeps one instance per process (Globals.AddInMain and Globals.Factory can be set once). The add-in
 * starts with the test runner In-App, and its start-up trace is kept in StartupTrace.
 * Send raises Outlook's ItemSend for a mail; each modal dialog shown meanwhile on the sending thread is handed
 * to answer and closed with its result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Microsoft.VisualStudio.Tools.Applications.Runtime;
using OutlookStandIn;

namespace Tests.OutlookPlugin
{
    internal static class OutlookHostHelper
    {
        private static readonly Lazy<Tuple<OutlookApp, IEntryPoint>> Loaded = new Lazy<Tuple<OutlookApp, IEntryPoint>>(() =>
        {
            var saved = new[] { "SGMTRACE_FILE", "LANVANIA_INAPP" }.ToDictionary(name => name, Environment.GetEnvironmentVariable);
            var trace = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("SGMTRACE_FILE", trace);
            Environment.SetEnvironmentVariable("LANVANIA_INAPP", Path.GetFileName(System.Windows.Forms.Application.ExecutablePath));
            try
            {
                var application = new OutlookApp("16.0.0.0", new Contact("Alice <alice@corp.example>"));
                var addIn = AddInHost.Load(application);
                for (var i = 0; i < 100 && !File.ReadAllText(trace).Contains("Outlook version"); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }

                StartupTrace = File.ReadAllText(trace);
                return Tuple.Create(application, addIn);
            }
            finally
            {
                saved.ToList().ForEach(variable => Environment.SetEnvironmentVariable(variable.Key, variable.Value));
                File.Delete(trace);
            }
        });

        public static string StartupTrace { get; private set; }

        public static OutlookApp Application
        {
            get { return Loaded.Value.Item1; }
        }

        public static IEntryPoint AddIn
        {
            get { return Loaded.Value.Item2; }
        }

        /// <summary>A mail from Alice, shown in an inspector, to the given To recipients, with the files attached.</summary>
        public static OutlookMail Mail(string subject, OlBodyFormat format, string to, params string[] files)
        {
            var mail = new OutlookMail(Application, new Contact("Alice <alice@corp.example>"), subject, "see attached", format);
            foreach (var address in to.Split(';'))
            {
                mail.AddRecipient(new Contact(address), OlMailRecipientType.olTo);
            }

            foreach (var file in files)
            {
                mail.Attachments.Add(file, 1, null, Path.GetFileName(file));
            }

            mail.Inspector = new MailInspector(mail);
            return mail;
        }

        /// <summary>Sends the mail through Outlook's ItemSend; returns Cancel.</summary>
        public static bool Send(OutlookMail mail, Func<Form, DialogResult> answer)
        {
            return OnDialogs(() => Application.Send(mail), answer);
        }

        /// <summary>Runs act; each modal dialog it shows on this thread is answered by the host program's DialogAnswerer.</summary>
        public static T OnDialogs<T>(Func<T> act, Func<Form, DialogResult> answer)
        {
            using (new DialogAnswerer(1, answer))
            {
                return act();
            }
        }
    }
}
