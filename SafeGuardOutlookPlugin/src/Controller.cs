/*
 * Handles Outlook's send event for mail with attachments. Application_ItemSend rejects missing
 * items and a disabled plugin and absorbs every exception. Application_ItemSend_Sane chooses
 * between sending unchanged and running the encryption dialog with EncryptionManager, then logs
 * the sender, recipients, subject, attachments and encryption status. Any failure shows a
 * notification and sets Cancel so that the mail stays unsent, and a finally block restores the
 * cursor. One failure type saves the mail to a temporary file and reopens it through the
 * application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;

using SafeGuard.OutlookPlugin.Configuration;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Encryption;
using SafeGuard.OutlookPlugin.Logging;
using SafeGuard.OutlookPlugin.Tracing;
using SafeGuard.OutlookPlugin.UI;
using SafeGuard.OutlookPlugin.Wrapper.Attachment;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;
using SafeGuard.OutlookPlugin.Wrapper.Application;
using SafeGuard.OutlookPlugin.Encryption.FileEncryption;
using SafeGuard.OutlookPlugin.Encryption.HTML5;

using Exception = System.Exception;

namespace SafeGuard.OutlookPlugin
{
    internal class Controller
    {
        /// <summary>
        /// Outlook application wrapper, used to reopen saved mail and to read the Outlook version.
        /// </summary>
        private readonly IOutlookApplication application;

        internal Controller(IOutlookApplication appl)
        {
            application = appl;
            application.ItemSend += Application_ItemSend;
        }

        private void ReOpenMailMessage(object[] paramList)
        {
            // Expects exactly two entries: the mail item whose inspector will be closed and the
            // path of the file saved from it; anything else is traced and ignored.
            if (paramList.Length != 2 || !(paramList[0] is IMailItem) || !(paramList[1] is string))
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Major, "parameters incorrect");
                return;
            }

            string temporaryFilePath = paramList[1] as string;
            IMailItem OriginalMailItem = paramList[0] as IMailItem;

            // The saved copy is opened and shown before the original is closed, so the user is
            // left with an open mail.
            var mailItem = application.OpenSharedItem(temporaryFilePath);
            mailItem.Display();
            // Discard closes the original without saving, leaving the reopened copy as the one to
            // send.
            OriginalMailItem.CloseInspector(OlInspectorClose.olDiscard);
        }

        private static bool GetSendUnchanged(IMailItem mailItem, IConfig config)
        {
            var internalMailAction = config.GetInternalMailAction();
            var internalMailDomains = config.GetInternalMailDomains().ToArray();

            TraceFactory.GetTrace().Trace(
                TraceLevel.Notice,
                "Internal mail action = " + internalMailAction);

            // With no internal domains configured, the action is forced to AlwaysAsk, so nothing
            // is sent unchanged; for example, an empty domain list with action Unchanged returns
            // false.
            if (!internalMailDomains.Any())
            {
                internalMailAction = InternalMailAction.AlwaysAsk;
            }

            var allRecipitientsInternal = mailItem.AllRecipientsArePartOfDomain(internalMailDomains);
            // Both conditions must hold: every recipient is in an internal domain, and the action
            // is Unchanged.
            var unchanged = allRecipitientsInternal && internalMailAction == InternalMailAction.Unchanged;
            
            TraceFactory.GetTrace().Trace(
                TraceLevel.Notice,
                "All internal: " + allRecipitientsInternal);

            return unchanged;
        }

        internal void Application_ItemSend(object sender, MailItemEventArgs e)
        {
            try
            {
                if (e == null || e.Item == null)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, "MailItemEventArgs invalid.");
                    return;
                }

                var config = ConfigFactory.GetConfig();
                if (!config.IsPluginEnabled())
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Notice,
                        "Plugin disabled via LANVANIA policy.");
                    return;
                }

                Application_ItemSend_Sane(e, config);
            }
            catch (Exception exception)
            {
                // Exceptions stop here and are only traced, so none propagates into Outlook's send
                // event.
                TraceFactory.GetTrace().Trace(TraceLevel.Panic, "Application_ItemSend failed.", exception);
            }
        }

        internal void Application_ItemSend_Sane(MailItemEventArgs e, IConfig config)
        {
            TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Application_ItemSend_Sane start.");
            var bodyFormat = e.Item.BodyFormat;
            TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Sending mail with type: " + bodyFormat);
            var allAttachmentInfos = new List<AttachmentInfo>();
            
            try
            {
                var encryptionStatus = EncryptionStatus.Invalid;
                var sendUnchanged = false;

                if (e.Item.InspectorInvolved)
                {
                    // Only inspector mails with no visible attachments return here; mails without
                    // an inspector always go on to the unchanged path below.
                    if (e.Item.VisibleAttachments.Count == 0)
                    {
                        TraceFactory.GetTrace().Trace(
                            TraceLevel.Notice,
                            "No attachment found, skipping message");
                        return;
                    }

                    // True means every recipient is internal and the policy says unchanged; the
                    // dialog and encryption are then skipped.
                    sendUnchanged = GetSendUnchanged(e.Item, config);

                    if (!sendUnchanged)
                    {
                        // RTF mail on Outlook 16 is refused unless the configuration forces it:
                        // the user is notified and sending is cancelled.
                        if (IsOutlook2016() && !config.IsOutlook2016RtfForced() && bodyFormat.Equals(Constants.BodyFormatRTF))
                        {
                            var handler = DialogHandlerFactory.GetDialogHandler();
                            handler.ShowNotification(NotificationType.Outlook2016RTFMailNotSupported);
                            e.Cancel = true;
                            return;
                        }

                        var manager = new EncryptionManager(e.Item);

                        try
                        {
                            // Once Prepare has run, every exit that does not finish encryption
                            // calls Cleanup, either in the cancel branch or in the catch below
                            // before the exception is rethrown.
                            manager.Prepare();
                            SecureString password;
                            bool successfulDialog;
                            var dialogLogic = new DialogLogic();

                            // The dialog reports whether it completed, which encryption the user
                            // chose and any password; a dialog that did not complete cancels the
                            // send.
                            dialogLogic.Handle(manager, e.Item, out successfulDialog, out encryptionStatus, out password);
                            e.Cancel = !successfulDialog;

                            if (e.Cancel)
                            {
                                TraceFactory.GetTrace().Trace(TraceLevel.Info, "Dialog has been cancelled. Not sending mail.");

                                manager.Cleanup();
                                return;
                            }

                            // The wait cursor set here is also reset in the finally block, so an
                            // exception inside Encrypt does not leave the cursor busy.
                            dialogLogic.SetWaitCursor();

                            manager.Encrypt(encryptionStatus, password, config.IsLocationBasedEncryption());

                            dialogLogic.SetDefaultCursor();

                            allAttachmentInfos = manager.GetAllAttachments();
                        }
                        catch (Exception)
                        {
                            manager.Cleanup();
                            throw;
                        }
                    }
                }

                // Reached for mails without an inspector and for internal mails sent unchanged; in
                // both cases the visible attachments are logged as they are, with status
                // Unchanged.
                if (!e.Item.InspectorInvolved || sendUnchanged)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Notice, "No Inspector or send unchanged.");
                    encryptionStatus = EncryptionStatus.Unchanged;
                    allAttachmentInfos = e.Item.VisibleAttachments.Select(
                        attachment => AttachmentInfo.FromAttachment(attachment)).ToList();
                }

                // Also covers a mail without an inspector that has no visible attachments.
                if (allAttachmentInfos.Count == 0)
                {
                    // No attachment, so no logging.
                    return;
                }

                // Logging runs only after encryption has succeeded; an exception from it reaches
                // the general handler and cancels the send.
                LogFactory.GetLog().LogSentMail(
                    e.Item.FromContactInfo,
                    e.Item.ToContacts,
                    e.Item.CcContacts,
                    e.Item.BccContacts,
                    e.Item.Subject,
                    allAttachmentInfos,
                    encryptionStatus);
            }
            catch (NotImplementedException nie)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Major, "Not Implemented Exception in Application_ItemSend", nie);

                var handler = DialogHandlerFactory.GetDialogHandler();

                handler.ShowNotification(NotificationType.GeneralNotification);

                e.Cancel = true;
            }
            catch (InvalidOperationException ioe)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Major, "Invalid Operation Exception in Application_ItemSend", ioe);

                var handler = DialogHandlerFactory.GetDialogHandler();

                // An InvalidOperationException is reported to the user as a failed attachment
                // replacement.
                handler.ShowNotification(NotificationType.AttachmentReplacementFailed);

                e.Cancel = true;
            }
            catch (Html5FileEmptyException html5fe)
            {
                var handler = DialogHandlerFactory.GetDialogHandler();

                handler.ShowNotification(NotificationType.Html5FileEmpty, new List<string> { html5fe.Message });

                e.Cancel = true;
            }
            catch (Html5FileSizeLimitExceededException html5fslee)
            {
                var handler = DialogHandlerFactory.GetDialogHandler();

                // The notification receives the message from the exception and the configured size
                // limit.
                handler.ShowNotification(
                    NotificationType.Html5FileSizeLimitExceeded,
                    new List<string> { html5fslee.Message, Convert.ToString(Html5WrapperFactory.GetHtml5Wrapper().GetHtml5FileSizeLimit()) });

                e.Cancel = true;
            }
            catch (Html5FileNoReadAccessException html5fnre)
            {
                var handler = DialogHandlerFactory.GetDialogHandler();

                handler.ShowNotification(NotificationType.Html5NoReadAccess, new List<string> { html5fnre.Message });

                e.Cancel = true;
            }
            catch (EncryptionManager.NoKeyringException)
            {
                var handler = DialogHandlerFactory.GetDialogHandler();

                handler.ShowNotification(NotificationType.NoKeyringAvailable);

                e.Cancel = true;
            }
            catch (EncryptionManager.OutlookAttachmentProblemException)
            {
                var handler = DialogHandlerFactory.GetDialogHandler();

                handler.ShowNotification(NotificationType.OutlookAttachmentProblem);

                e.Cancel = true;

                // Workaround for OL bug when sending signed mails - fix is to open it once and resend. Second iteration seems to work.
                string fullPath = EncryptionManager.GetTemporaryFilePath("Test.msg");
                // The mail is saved to a temporary .msg file and reopened on the forms thread
                // while Cancel stops this send; the user then sends the reopened copy.
                e.Item.SaveAs(fullPath);
                InvokeInFormsContext(ReOpenMailMessage, new object[] { e.Item, fullPath });
            }
            catch (Exception e1)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Major, "Error in Application_ItemSend", e1);

                var handler = DialogHandlerFactory.GetDialogHandler();

                handler.ShowNotification(NotificationType.GeneralNotification);

                e.Cancel = true;
            }
            finally
            {
                // A new DialogLogic is created only to reset the cursor; this runs on every path,
                // including the early returns.
                var handler = new DialogLogic();
                handler.SetDefaultCursor();
            }
        }

        private void InvokeInFormsContext(Action<object[]> action, object[] paramList)
        {
            // The control's handle is created on the calling thread, so Invoke runs the action on
            // that thread and waits until it finishes.
            using (var control = new Control())
            {
                control.CreateControl();
                control.Invoke(new MethodInvoker(() => action(paramList)));
            }
        }

        private bool IsOutlook2016()
        {
            // Matches only version strings that begin with "16.".
            return application.GetVersion().StartsWith("16.");
        }
    }
}
