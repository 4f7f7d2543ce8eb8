/*
 * Hosts the password and confirmation boxes and keeps a SecureString copy of each, refreshed on
 * every PasswordChanged, for callers to read through GetPassword and GetPasswordConfirm. Enter is
 * tracked across key-down and key-up: in the first box it moves focus to the confirmation box, and
 * in the confirmation box it raises EnterKeyPressed.
 */
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using SafeGuard.OutlookPlugin.Passphrase;

namespace SafeGuard.OutlookPlugin.UI
{
  /// <summary>
  /// Interaction logic for UserPasswordControl.xaml
  /// </summary>
  public partial class UserPasswordControl: UserControl
  {
    #region ---------- Constants and Enums ----------

    public delegate void EnterKeyPressedEvt();
    public event EnterKeyPressedEvt EnterKeyPressed;

    #endregion

    #region ---------- Private Fields ----------

    /// <summary>
    /// Set by an Enter key-down in either box and cleared by the matching key-up, so a key-up whose
    /// key-down these boxes never saw does nothing.
    /// </summary>
    bool enterKeyDownPressed;

    #endregion

    #region ---------- Protected Fields ----------

    #endregion

    #region ---------- Public Properties ----------

    public bool PasswordIsValid { get; set; }

    #endregion

    #region ---------- Private Properties ----------

    /// <summary>
    /// Replaced rather than updated on each change with a fresh copy of the box's SecurePassword,
    /// so references handed out earlier keep the old value.
    /// </summary>
    SecureString pass = new SecureString();
    SecureString passConfirm = new SecureString();

    #endregion

    #region ---------- Protected Properties ----------

    #endregion

    #region ---------- Constructor & Destructor ----------

    public UserPasswordControl()
      : base()
    {
      InitializeComponent();

      // Key-down and key-up both go to one handler, which tells them apart by IsDown.
      this.txtPwd.PreviewKeyUp += TxtKeyboardRelease;
      this.txtPwdConfirm.PreviewKeyUp += TxtKeyboardRelease;
      this.txtPwd.PreviewKeyDown += TxtKeyboardRelease;
      this.txtPwdConfirm.PreviewKeyDown += TxtKeyboardRelease;

      Loaded += (sender, args) =>
              {
                if (this.txtPwd.IsEnabled)
                  txtPwd.Focus();
              };
    }

    #endregion

    #region ---------- Public Methods ----------

    #endregion

    #region ---------- Protected Methods ----------

    #endregion

    #region ---------- Package Methods ----------

    internal void SetPassConfirm(SecureString securePassConfirm)
    {
      this.passConfirm = securePassConfirm;
    }

    internal void SetPasswordIsValid(bool isPasswordValid)
    {
      this.PasswordIsValid = isPasswordValid;
    }

    #endregion

    #region ---------- Private Methods ----------

    internal void EnablePasswordFields(bool enableDisable)
    {
      this.txtPwd.IsEnabled = enableDisable;
      this.txtPwdConfirm.IsEnabled = enableDisable;
      // Focus moves to the password box only when enabling; disabling leaves focus where it is.
      if (enableDisable) this.txtPwd.Focus();
      this.labelPassword.IsEnabled = enableDisable;
      this.labelPasswordCorfirm.IsEnabled = enableDisable;
    }

    #endregion

    #region ---------- Event handling ----------

    private void TxtPwdConfirmPasswordChanged(object sender, RoutedEventArgs e)
    {
      this.passConfirm = this.txtPwdConfirm.SecurePassword.Copy();
    }

    public bool IsPasswordInString(string target)
    {
      return PassphraseChecksFactory.GetPassphraseChecks().StringContainsPassword(target, pass);
    }

    public SecureString GetPassword()
    {
      // Returns the stored instance itself rather than a copy, so the caller and this control
      // share it.
      return pass;
    }

    public SecureString GetPasswordConfirm()
    {
      return passConfirm;
    }

    private void TxtPwdPasswordChanged(object sender, RoutedEventArgs e)
    {
      this.pass = this.txtPwd.SecurePassword.Copy();
    }

    private void TxtPwdGotFocus(object sender, RoutedEventArgs e)
    {
      this.txtPwd.SelectAll();
    }

    private void TxtPwdConfirmGotFocus(object sender, RoutedEventArgs e)
    {
      this.txtPwdConfirm.SelectAll();
    }

    private void TxtKeyboardRelease(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Enter && e.Key != Key.Return) return;

      if (e.IsDown)
      {
        this.enterKeyDownPressed = true;
        return;
      }

      if (!this.enterKeyDownPressed) return;
      this.enterKeyDownPressed = false;

      // The first Enter from the password box only moves focus; EnterKeyPressed is raised only
      // when the confirmation box has focus and a handler is attached.
      if (!this.txtPwdConfirm.IsFocused)
      {
        this.txtPwdConfirm.Focus();
        return;
      }

      if (EnterKeyPressed != null)
        this.EnterKeyPressed();
    }

    #endregion
  }
}
