/*
 * Contract for one dialog action. IsHandled decides from the given flags whether the action
 * applies, and Execute runs it on the attachment lists split into html, kepler, plain and unknown.
 */
using System.Collections.Generic;
using SafeGuard.OutlookPlugin.Configuration;
using SafeGuard.OutlookPlugin.DataTypes;

namespace SafeGuard.OutlookPlugin.UI.DialogActions
{
    internal interface IDialogAction
    {
        bool IsHandled(bool html, bool kepler, bool plain, bool unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction);
        DialogActionResult Execute(List<AttachmentInfo> html, List<AttachmentInfo> kepler, List<AttachmentInfo> plain,
            List<AttachmentInfo> unknown, bool inApp, bool keyring, bool allRecipientsInternal, InternalMailAction mailAction, DialogHandlerIsPasswordValidCallback pwdCallback);
    }
}
