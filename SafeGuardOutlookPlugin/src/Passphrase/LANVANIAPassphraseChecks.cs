/*
 * Checks a passphrase against a mail before it is accepted. It first tests whether the body, then
 * the subject, contains the passphrase, using the native wrapper singleton. It then runs the
 * wrapper's rule checks and maps each wrapper result one to one onto CheckResult.
 */
using SafeGuard.OutlookPlugin.Passphrase;
using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using SafeGuard.OutlookPlugin.Tracing;
using System;
using System.Security;

namespace SafeGuard.OutlookPlugin.Passphrase
{
	class LANVANIAPassphraseChecks : IPassphraseChecks
	{
		#region IPassphraseChecks Members

		public bool StringContainsPassword(String body, SecureString password)
		{
			return LANVANIACppWrapper.GetInstance().CheckBodyContainsPassword(body, password);
		}

		public CheckResult CheckRules(SecureString password, String subject, String body, out String message)
		{
			// Null or empty text is not checked. Because the body is tested first, a passphrase in
			// both body and subject is reported as BodyContainsPassword.
			if (!String.IsNullOrEmpty(body))
			{
				if (StringContainsPassword(body, password))
				{
					// The out parameter must be assigned on every return, and containment results
					// carry no message.
					message = null;
					return CheckResult.BodyContainsPassword;
				}
			}

			if (!String.IsNullOrEmpty(subject))
			{
				if (StringContainsPassword(subject, password))
				{
					message = null;
					return CheckResult.SubjectContainsPassword;
				}
			}

			// The message comes only from the wrapper and is returned unchanged alongside the
			// mapped result.
			PassphraseCheckResult result = LANVANIACppWrapper.GetInstance().CheckPassphraseRules(password, out message);

			switch (result)
			{
				case PassphraseCheckResult.Passed: { return CheckResult.Passed; }
				case PassphraseCheckResult.TooShort: { return CheckResult.TooShort; }
				case PassphraseCheckResult.TooLong: { return CheckResult.TooLong; }
				case PassphraseCheckResult.SameKeyColumns: { return CheckResult.KeyColumns; }
				case PassphraseCheckResult.SameKeyRows: { return CheckResult.KeyRows; }
				case PassphraseCheckResult.MinSpecialChars: { return CheckResult.SpecialChars; }
				case PassphraseCheckResult.MinNumbers: { return CheckResult.Numbers; }
				case PassphraseCheckResult.MinChars: { return CheckResult.Chars; }
				case PassphraseCheckResult.UsernameAffinity: { return CheckResult.UsernameAffinity; }
				case PassphraseCheckResult.Username: { return CheckResult.Username; }
				case PassphraseCheckResult.Blacklist: { return CheckResult.Blacklist; }
				case PassphraseCheckResult.Consecutives: { return CheckResult.Consecutives; }
				// A wrapper result with no mapping is traced at major level with its numeric
				// value, then an exception is thrown, so callers never receive an unmapped result.
				default:
					{
						TraceFactory.GetTrace().Trace(TraceLevel.Major, (uint)result, "Unexpected result of passphrase checks");
						throw new Exception("invalid result in check rules");
					}
			}
		}

		#endregion
	}
}
