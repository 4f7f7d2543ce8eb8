/*
 * Gathers helpers for the encryption dialogs. CheckPassword validates a password: it rejects an
 * empty one, then compares it with the confirmation through IsEqualTo in unmanaged buffers that
 * are zeroed when freed, then asks an optional callback, showing a message box on each failure.
 * DetermineWhichDialogIsShown maps which attachment lists are non-null to an
 * InitializeEncryptionDialog value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

using SafeGuard.OutlookPlugin.DataTypes;

namespace SafeGuard.OutlookPlugin.UI
{
  public static class UiControlHelper
  {
    public static string CreateListText(IEnumerable<string> attachmentList)
    {
      // Null gives an empty string; otherwise the names are joined with a comma and a space, so
      // a.doc and b.pdf become "a.doc, b.pdf".
      if (attachmentList == null) return "";
      return string.Join(", ", attachmentList.ToArray());
    }

    /// <summary>
    /// Each secure string is converted to a BSTR, whose four bytes before the pointer hold its byte
    /// length, and the two buffers are compared byte by byte; "ab" against "ac" both read length 4
    /// and first differ at byte 2.
    /// </summary>
    internal static bool IsEqualTo(SecureString password, SecureString pwdConfirm)
    {
      var passWordPointer = IntPtr.Zero;
      var passWordConfirmPointer = IntPtr.Zero;
      try
      {
        passWordPointer = Marshal.SecureStringToBSTR (password);
        passWordConfirmPointer = Marshal.SecureStringToBSTR (pwdConfirm);

        var passwordByteCount = Marshal.ReadInt32 (passWordPointer, -4);
        var passwordConfirmByteCount = Marshal.ReadInt32 (passWordConfirmPointer, -4);
        if (passwordByteCount == passwordConfirmByteCount)
        {
          for (int i = 0; i < passwordByteCount; ++i)
          {
            byte passwordByte = Marshal.ReadByte (passWordPointer, i);
            byte passwordConfirmByte = Marshal.ReadByte (passWordConfirmPointer, i);
            if (passwordByte != passwordConfirmByte) return false;
          }
        }
        else
        {
          return false;
        }

        return true;
      }
      finally
      {
        // Only buffers that were allocated are freed, so if the second conversion throws, the
        // first buffer is still zeroed and freed.
        if (passWordConfirmPointer != IntPtr.Zero)
          Marshal.ZeroFreeBSTR (passWordConfirmPointer);
        if (passWordPointer != IntPtr.Zero)
          Marshal.ZeroFreeBSTR (passWordPointer);
      }
    }

    public static void ShowErrorDialog (string errorText, string title, MessageBoxIcon type)
    {
      MessageBox.Show (errorText, title, MessageBoxButtons.OK, type);
    }

    internal delegate Passphrase.CheckResult IsPasswordValidCallback(SecureString password, out string pwdMessage);

    /// <summary>
    /// Checks stop at the first failure, each with its own error box: empty password, mismatch with
    /// the confirmation, then the callback; without a callback, a non-empty matching password
    /// passes.
    /// </summary>
    internal static bool CheckPassword (SecureString password, SecureString passwordConfirm, IsPasswordValidCallback passwordCallback)
    {
      if (password.Length == 0)
      {
        ShowErrorDialog(Properties.Resources.ResourceManager.GetString("ID_PWD_EMPTY"),
                        Properties.Resources.INVALID_PWD, MessageBoxIcon.Error);
        return false;
      }

      if (!IsEqualTo(password, passwordConfirm))
      {
        ShowErrorDialog (Properties.Resources.ResourceManager.GetString ("ID_PWD_DOES_NOT_MATCH"),
                         Properties.Resources.INVALID_PWD, MessageBoxIcon.Error);
        return false;
      }

      if (passwordCallback != null)
      {
        string pwdMessage;
        var result = passwordCallback (password, out pwdMessage);
        // Passwords found in the body or subject get fixed resource texts; any other non-Passed result
        // shows the callback's own pwdMessage.
        if (result == Passphrase.CheckResult.BodyContainsPassword)
        {
          MessageBox.Show(Properties.Resources.ID_PWD_FOUND_IN_BODY, Properties.Resources.SEC,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }
        else if (result == Passphrase.CheckResult.SubjectContainsPassword)
        {
          MessageBox.Show(Properties.Resources.ID_PWD_FOUND_IN_SUBJECT, Properties.Resources.SEC,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }
        else if (result != Passphrase.CheckResult.Passed)
        {
          ShowErrorDialog(pwdMessage, Properties.Resources.INVALID_PWD, MessageBoxIcon.Error);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Subtracts a fixed 50, so 400 gives 350; nothing stops widths under 50 from going negative.
    /// </summary>
    public static int GetTextWidth(int width)
    {
      return width - 50;
    }


    public enum InitializeEncryptionDialog
    {
      NgdpPasswordDialog,
      PlainPasswordDialog,
      UnknownPlainPasswordDialog,
      Html5PlainPasswordDialog,
      UnknownNgdpPasswordDialog,
      UnknownHtmlPasswordDialog,
      HtmlNgdpPasswordDialog,
      UnknownHtmlPlainDialog,
      Html5UnknowConfirmationDialog,
      Html5ConfirmationDialog,
      UnknownConfirmationDialog,
    };

    /// <summary>
    /// Null marks an absent kind, and list contents are never read; unknown attachments together
    /// with another kind select the Unknown* values.
    /// </summary>
    internal static InitializeEncryptionDialog DetermineWhichDialogIsShown(List<AttachmentInfo> html, List<AttachmentInfo> kepler, List<AttachmentInfo> plain, List<AttachmentInfo> unknown)
    {
      // Stays NgdpPasswordDialog when nothing below changes it: kepler only, no lists at all, or
      // unknown alone.
      var dialog = InitializeEncryptionDialog.NgdpPasswordDialog;
      if (unknown!= null)
      {
        if (html != null)
        {
          dialog = InitializeEncryptionDialog.UnknownHtmlPasswordDialog;
          if (plain != null)
          {
            dialog = InitializeEncryptionDialog.UnknownHtmlPlainDialog;

            // With all four kinds present, the result reverts to UnknownHtmlPasswordDialog.
            if (kepler != null)
            {
              dialog = InitializeEncryptionDialog.UnknownHtmlPasswordDialog;
            }
          }
        }
        else if (kepler != null)
        {
          dialog = InitializeEncryptionDialog.UnknownNgdpPasswordDialog;

          if (plain != null)
          {
            dialog = InitializeEncryptionDialog.UnknownNgdpPasswordDialog;
          }
        }
        else if (plain != null)
        {
          dialog = InitializeEncryptionDialog.UnknownPlainPasswordDialog;
        }
      }
      else
      {
        if (plain != null)
        {
          dialog = InitializeEncryptionDialog.PlainPasswordDialog;
          // Html takes precedence over kepler here: plain with both gives
          // Html5PlainPasswordDialog.
          if (html != null)
          {
            dialog = InitializeEncryptionDialog.Html5PlainPasswordDialog;
          }
          else if (kepler != null)
          {
            dialog = InitializeEncryptionDialog.NgdpPasswordDialog;
          }
        }
        else if (html != null)
        {
          dialog = InitializeEncryptionDialog.Html5PlainPasswordDialog;
          if (kepler != null)
          {
            dialog = InitializeEncryptionDialog.HtmlNgdpPasswordDialog;
          }
        }
      }

      return dialog;
    }
  }
}
