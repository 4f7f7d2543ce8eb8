/*
 * Helpers for the encryption form: the finished notice shows unless it is hidden, and a passphrase
 * passes only with the wrapper's Passed result.
 */
namespace Html5Encrypt
{
	using System.Security;
	using Evtenia.SafeGuard.LANVANIA_CppWrapper;

	public partial class Html5EncryptForm
	{
		private bool CheckOpenConfirmationDialog()
		{
			return !EncryptionFinishedForm.IsHidden();
		}

		private bool IsPassphraseOk(SecureString password, out string message)
		{
			return LANVANIACppWrapper.GetInstance().CheckPassphraseRules(password, out message) == PassphraseCheckResult.Passed;
		}
	}
}
