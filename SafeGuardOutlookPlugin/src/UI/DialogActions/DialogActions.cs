/*
 * Defines the dialog actions, each pairing an IsHandled test with an Execute that shows a dialog
 * through the handler from DialogHandlerFactory and returns a DialogActionResult. IsHandled takes
 * presence flags for html, kepler, plain and unknown attachments plus whether all recipients are
 * internal; Execute gets the matching lists, where null marks an absent kind. For any flag
 * combination exactly one of these IsHandled tests returns true: internal mail or mail without
 * attachments goes to DialogActionNoDialog, any kepler or plain attachment goes to the full
 * dialog, and the html or unknown remainder goes to the three notification actions. inApp and
 * keyring are not consulted here.
 */
using System;
using System.Collections.Generic;

using SafeGuard.OutlookPlugin.Configuration;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Tracing;


namespace SafeGuard.OutlookPlugin.UI.DialogActions
{
  class DialogActionFullDialog : IDialogAction
  {
    bool IDialogAction.IsHandled(bool html, bool kepler, bool plain, bool unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction)
    {
      // Internal recipients never get the full dialog, even with kepler or plain attachments;
      // DialogActionNoDialog takes them instead.
      if (allRecipientsInternal == true)
      {
        return false;
      }

      return kepler || plain;
    }

    /// <summary>
    /// This is the only action that passes pwdCallback on and returns a password.
    /// </summary>
    DialogActionResult IDialogAction.Execute(List<AttachmentInfo> html, List<AttachmentInfo> kepler, List<AttachmentInfo> plain, List<AttachmentInfo> unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction, DialogHandlerIsPasswordValidCallback pwdCallback)
    {
      var dialogHandler = DialogHandlerFactory.GetDialogHandler();
      var dialog = UiControlHelper.DetermineWhichDialogIsShown(html, kepler, plain, unknown);

      // The select dialog opens on Html when kepler attachments exist, and on Plain otherwise.
      DialogDefault defaultDialogSetting = DialogDefault.Plain;
      if (kepler != null)
        defaultDialogSetting = DialogDefault.Html;

      TraceFactory.GetTrace().Trace(TraceLevel.Notice, "DialogActionFullDialog: Showing select encryption dialog.");

      // Status and password are read back from the same handler instance after the dialog closes;
      // on cancel they are not read, giving Plain and a null password.
      var result = dialogHandler.ShowEncryptionSelectDialog(defaultDialogSetting, dialog, html, unknown, pwdCallback);
      return new DialogActionResult
      {
        Confirmed = result,
        DesiredStatus = result ? dialogHandler.GetEncryptionStatus() : EncryptionStatus.Plain,
        Password = result ? dialogHandler.GetPassword() : null
      };
    }
  }


  class DialogActionHtmlAndUnknownEncryptionDialog : IDialogAction
  {
    bool IDialogAction.IsHandled(bool html, bool kepler, bool plain, bool unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction)
    {
      // Handles html together with unknown, with no kepler or plain attachment, for external mail
      // only.
      return (html && unknown && !plain && !kepler && !allRecipientsInternal);
    }

    DialogActionResult IDialogAction.Execute(List<AttachmentInfo> html, List<AttachmentInfo> kepler, List<AttachmentInfo> plain, List<AttachmentInfo> unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction, DialogHandlerIsPasswordValidCallback pwdCallback)
    {
      bool result;
      TraceFactory.GetTrace().Trace(TraceLevel.Info, "DialogActionHtmlDialog: Showing html and unknown dialog.");

      result = DialogHandlerFactory.GetDialogHandler().ShowEncryptedNotification(EncryptionDialogType.AllPossible, UiControlHelper.InitializeEncryptionDialog.Html5UnknowConfirmationDialog, html, unknown);
      // DesiredStatus is SelfEncrypted even when the notification was declined; only Confirmed
      // reflects the answer.
      return new DialogActionResult {Confirmed = result, DesiredStatus =  EncryptionStatus.SelfEncrypted};
    }
  }

  class DialogActionHtmlDialog : IDialogAction
  {
    bool IDialogAction.IsHandled(bool html, bool kepler, bool plain, bool unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction)
    {
      // Handles external mail whose only attachment kind is html.
      return (html && 
              unknown == false && 
              plain == false && 
              kepler == false && 
              allRecipientsInternal == false);
    }

    DialogActionResult IDialogAction.Execute(List<AttachmentInfo> html, List<AttachmentInfo> kepler, List<AttachmentInfo> plain, List<AttachmentInfo> unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction, DialogHandlerIsPasswordValidCallback pwdCallback)
    {
      bool result;
      TraceFactory.GetTrace().Trace(TraceLevel.Info, "DialogActionHtmlDialog: Showing html dialog.");

      result = DialogHandlerFactory.GetDialogHandler().ShowEncryptedNotification(EncryptionDialogType.OnlyHtml5, UiControlHelper.InitializeEncryptionDialog.Html5ConfirmationDialog, html, kepler);
      return new DialogActionResult {Confirmed = result, DesiredStatus = EncryptionStatus.SelfEncrypted};
    }
  }

  class DialogActionNoDialog : IDialogAction
  {
    bool IDialogAction.IsHandled(bool html, bool kepler, bool plain, bool unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction)
    {
      // Any all-internal mail is handled here whatever its attachments, so for external mail only
      // the first conjunct below can hold, which means no attachments of any kind.
      if (allRecipientsInternal == true)
      {
        return true;
      }

      return (kepler == false &&
              html == false &&
              plain == false &&
              unknown == false ||
              (allRecipientsInternal == true && kepler == false && html == false && plain == true && unknown == false) ||
              (allRecipientsInternal == true && kepler == true && html == false && plain == false && unknown == false) ||
              (allRecipientsInternal == true && kepler == true && html == false && plain == true && unknown == false));
     }

    DialogActionResult IDialogAction.Execute(List<AttachmentInfo> html, List<AttachmentInfo> kepler, List<AttachmentInfo> plain, List<AttachmentInfo> unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction, DialogHandlerIsPasswordValidCallback pwdCallback)
    {
      TraceFactory.GetTrace().Trace(TraceLevel.Info, "DialogLogic: Not showing any dialog (no attachments or internal domain.)");

      // Internal mail is confirmed without asking; mailAction alone picks LANVANIAEncrypted or Plain,
      // and any other value throws ArgumentOutOfRangeException.
      if (allRecipientsInternal == true)
      {
        DialogActionResult result = new DialogActionResult {Confirmed = true};
  
        switch (mailAction)
        {
          case InternalMailAction.NextGenDP:
            result.DesiredStatus = EncryptionStatus.LANVANIAEncrypted;
            break;
          case InternalMailAction.Plain:
            result.DesiredStatus = EncryptionStatus.Plain;
            break;
          default:
            throw new ArgumentOutOfRangeException("mailAction", mailAction, null);
        }

        return result;
      }
      else
        return new DialogActionResult {Confirmed = true, DesiredStatus = EncryptionStatus.Invalid};
    }
  }

  class DialogActionUnknownEncryptionDialog : IDialogAction
  {

    bool IDialogAction.IsHandled(bool html, bool kepler, bool plain, bool unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction)
    {
      return (html == false && unknown && plain == false && kepler == false && allRecipientsInternal == false);
    }

    DialogActionResult IDialogAction.Execute(List<AttachmentInfo> html, List<AttachmentInfo> kepler, List<AttachmentInfo> plain, List<AttachmentInfo> unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction, DialogHandlerIsPasswordValidCallback pwdCallback)
    {
      bool result;
      TraceFactory.GetTrace().Trace(TraceLevel.Info, "DialogActionUnknnownEncryptionDialog: Showing unknown encryption dialog.");

      result = DialogHandlerFactory.GetDialogHandler().ShowEncryptedNotification(EncryptionDialogType.OnlyNextGenDp, UiControlHelper.InitializeEncryptionDialog.UnknownConfirmationDialog, html, unknown);
      // The unknown-only notification yields LANVANIAEncrypted rather than SelfEncrypted, again
      // regardless of the answer.
      return new DialogActionResult {Confirmed = result, DesiredStatus = EncryptionStatus.LANVANIAEncrypted};
    }
  }
}
