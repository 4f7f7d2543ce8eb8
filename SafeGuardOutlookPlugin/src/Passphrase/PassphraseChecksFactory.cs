/*
 * Returns a new passphrase checker on each call, from CreatePassphraseChecks when set, otherwise
 * an LANVANIAPassphraseChecks.
 */
using System.Diagnostics.CodeAnalysis;

namespace SafeGuard.OutlookPlugin.Passphrase
{
  class PassphraseChecksFactory
  {
    public static CreatePassphraseChecksDelegate CreatePassphraseChecks { private get; set; }

    public static IPassphraseChecks GetPassphraseChecks()
    {
      if (CreatePassphraseChecks == null)
        return new LANVANIAPassphraseChecks();

      return CreatePassphraseChecks.Invoke();
    }
  }
}
