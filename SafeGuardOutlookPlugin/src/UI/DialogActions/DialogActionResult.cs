/*
 * Carries a dialog action's outcome: whether it was confirmed, the encryption status to apply, and
 * any collected password.
 */
using System.Security;

using SafeGuard.OutlookPlugin.Configuration;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Tracing;


namespace SafeGuard.OutlookPlugin.UI.DialogActions
{
  public class DialogActionResult
  {
    public bool Confirmed { get; set; }

    public EncryptionStatus DesiredStatus { get; set; }

    public SecureString Password { get; set; }
  }
}
