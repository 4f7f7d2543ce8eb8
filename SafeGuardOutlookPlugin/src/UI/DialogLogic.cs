/*
 * Decides which attachment-encryption dialog to show before a mail is sent, and returns what the
 * user chose. The Handle overload that takes an EncryptionManager collects the attachments, the
 * configured internal-mail action and whether every recipient is in an internal domain. It passes
 * these to the overload that takes plain values, which calls SelectAndShowDialogs. That method
 * turns the attachment statuses into four flags and builds five dialog actions.
 * GetResultingActions picks the single action that accepts those flags, and the result of its
 * Execute fills the three out parameters.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows.Forms;

using SafeGuard.OutlookPlugin.Configuration;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Encryption;
using SafeGuard.OutlookPlugin.Encryption.FileEncryption;
using SafeGuard.OutlookPlugin.Passphrase;
using SafeGuard.OutlookPlugin.Tracing;
using SafeGuard.OutlookPlugin.UI.DialogActions;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;


namespace SafeGuard.OutlookPlugin.UI
{
    using System.Collections.Generic;
    using System.Windows.Media.Animation;

    internal class DialogLogic
    {
        public void SetWaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void SetDefaultCursor()
        {
            Cursor.Current = Cursors.Default;
        }


        /// <summary>
        /// The configuration is read on every call. The domain check decides allRecipientsInternal,
        /// which SelectAndShowDialogs may still override.
        /// </summary>
        public void Handle(EncryptionManager enc, IMailItem mailItem, out bool confirmed, out EncryptionStatus encryptionType, out SecureString password)
        {
            var attachments = enc.GetAllAttachments();

            var cfg = ConfigFactory.GetConfig();
            var intMailAction = cfg.GetInternalMailAction();
            var intMailDomains = cfg.GetInternalMailDomains();

            var allRecipientsInternal = mailItem.AllRecipientsArePartOfDomain(intMailDomains);

            Handle(out confirmed, out encryptionType, out password, allRecipientsInternal, intMailAction, attachments, mailItem.Subject, mailItem.Body);
        }

        /// <summary>
        /// Takes every input as a plain value, so the dialog choice is made without an
        /// EncryptionManager or a mail item.
        /// </summary>
        public void Handle(out bool confirmed, out EncryptionStatus encryptionType, out SecureString password, bool allRecipientsInternal, InternalMailAction internalMailAction, List<AttachmentInfo> attachments, string mailSubject, string mailBody)
        {
            SelectAndShowDialogs(allRecipientsInternal, internalMailAction, 
                attachments,
                mailSubject, mailBody, out confirmed, out encryptionType, out password);
        }

        /// <summary>
        /// Exactly one action must accept the flags. If none or several do, the flags are traced
        /// and a plain Exception is thrown. When several match, each matching type is traced first.
        /// The traced text leaves out allRecipientsInternal and mailAction, even though IsHandled
        /// receives both.
        /// </summary>
        private static IDialogAction GetResultingActions(List<IDialogAction> availableActions, bool html, bool kepler, bool plain, bool unknown,
            bool inApp, bool keyring,
            bool allRecipientsInternal, InternalMailAction mailAction)
        {

            var matchingActions = availableActions
                .Where(availableAction => availableAction.IsHandled(html, kepler, plain, unknown, inApp, keyring, allRecipientsInternal, mailAction))
                .ToList();

            if (matchingActions.Count == 0)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Major, string.Format("No handler for dialog type: html: {0}, kepler: {1}, plain: {2}, unknown: {3}, inApp: {4}, keyring: {5}", html, kepler, plain, unknown, inApp, keyring));
                throw new Exception("No handler for dialog type. Aborting");
            }

            if (matchingActions.Count > 1)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Major, string.Format("Multiple handlers for dialog type: html: {0}, kepler: {1}, plain: {2}, unknown: {3}, inApp: {4}, keyring: {5}", html, kepler, plain, unknown, inApp, keyring));
                foreach (var matchingAction in matchingActions)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Major, "DialogAction: " + matchingAction.GetType().FullName);
                }
                throw new Exception("Multiple handlers for dialog type. Aborting");
            }

            TraceFactory.GetTrace().Trace(TraceLevel.Info, string.Format("Found handler for dialog type: html: {0}, kepler: {1}, plain: {2}, unknown: {3}, inApp: {4}, keyring: {5} --> {6}", html, kepler, plain, unknown, inApp, keyring, matchingActions[0].GetType().FullName));

            return matchingActions[0];
        }

        private void SelectAndShowDialogs(bool allRecipientsInternal, InternalMailAction mailAction, List<AttachmentInfo> attachments,
            string mailSubject, string mailBody, out bool confirmed, out EncryptionStatus encryptionType, out SecureString password)
        {
            // Splits the attachments by status into four groups. An attachment with any other
            // status is in none of them.
            var unencryptedSupportedAttachments = attachments.Where(x => x.Status == EncryptionStatus.Plain).ToList();
            var keplerEncryptedAttachments = attachments.Where(x => x.Status == EncryptionStatus.LANVANIAEncrypted).ToList();
            var htmlEncryptedAttachments = attachments.Where(x => x.Status == EncryptionStatus.SelfEncrypted).ToList();

            var unknownEncryptedAttachments = attachments.Where(x => x.Status == EncryptionStatus.LANVANIAEncryptedUnknown).ToList();


            // An empty group becomes null. From here on, null means no such attachment, both for
            // the flags below and for the lists passed to Execute.
            if (unencryptedSupportedAttachments.Count == 0)
            {
                unencryptedSupportedAttachments = null;
            }
            if (keplerEncryptedAttachments.Count == 0)
            {
                keplerEncryptedAttachments = null;
            }
            if (htmlEncryptedAttachments.Count == 0)
            {
                htmlEncryptedAttachments = null;
            }
            if (unknownEncryptedAttachments.Count == 0)
            {
                unknownEncryptedAttachments = null;
            }

            // Whether the plugin runs in-app and whether the keyring is reachable are read fresh
            // on every call. Both go to IsHandled and to Execute.
            bool inApp = AddInMain.IsInApp();
            bool keyring = DriverCommunicationFactory.GetDriverCommunication().IsKeyringAccessible();

            // With AlwaysAsk, internal-only mail is treated as if it had an external recipient, so
            // the actions get the same input as for external mail.
            if (mailAction == InternalMailAction.AlwaysAsk)
            {
                allRecipientsInternal = false;
            }


            // List order does not affect which action is chosen, because a second match aborts.
            // Any action added here must not accept a flag combination that an existing action
            // already handles.
            List<IDialogAction> actions = new List<IDialogAction>();
            actions.Add(new DialogActionNoDialog());
            actions.Add(new DialogActionHtmlDialog());
            actions.Add(new DialogActionUnknownEncryptionDialog());
            actions.Add(new DialogActionHtmlAndUnknownEncryptionDialog());
            actions.Add(new DialogActionFullDialog());


            // Example: one SelfEncrypted and one Plain attachment give htmlDialog = true, plain =
            // true, keplerDialog = false and unknown = false.
            var htmlDialog = htmlEncryptedAttachments != null;
            var keplerDialog = keplerEncryptedAttachments != null;
            var plain = unencryptedSupportedAttachments != null;
            var unknown = unknownEncryptedAttachments != null;
            
            var dialogToHandle = GetResultingActions(actions, htmlDialog, keplerDialog, plain, unknown, 
                inApp, keyring, allRecipientsInternal, mailAction);

            // The callback checks a candidate passphrase against the rules, using the mail subject
            // and body. It returns the verdict and gives a message through pwdMessage.
            DialogActionResult result = dialogToHandle.Execute(
                htmlEncryptedAttachments, keplerEncryptedAttachments, unencryptedSupportedAttachments, unknownEncryptedAttachments,
                inApp, keyring, allRecipientsInternal, mailAction, (SecureString pwd, out string pwdMessage) =>
                {
                    return PassphraseChecksFactory.GetPassphraseChecks().CheckRules(pwd, mailSubject, mailBody, out pwdMessage);
                });

            confirmed = result.Confirmed;
            encryptionType = result.DesiredStatus;
            password = result.Password;
        }
    }
}
