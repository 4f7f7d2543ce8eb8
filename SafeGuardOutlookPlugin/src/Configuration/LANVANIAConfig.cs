/*
 * Answers configuration queries through the LANVANIACppWrapper singleton, plus one registry value
 * that forces RTF mail. The location-based encryption flag is read once at construction and
 * cached. The other wrapper settings are fetched again on each call. GetInternalMailAction maps
 * the wrapper's enum onto InternalMailAction, and its conditional case depends on the cached flag.
 */
using Microsoft.Win32;
using SafeGuard.OutlookPlugin.Tracing;
using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SafeGuard.OutlookPlugin.Configuration
{
    internal class LANVANIAConfig : IConfig
    {
        private const string RegistryKeySafeguardEnterprise = @"HKEY_LOCAL_MACHINE\Software\Raldafen\SafeGuard Enterprise";
        private const string RegistryValueOutlookRtfEnabled = "OutlookAddinEnableRtfMail";
        private bool isLocationBasedEncryption;

        public LANVANIAConfig()
        {
            LANVANIACppWrapper lanvania = LANVANIACppWrapper.GetInstance();
            // The flag is cached here. A later change in the wrapper is not seen by
            // IsLocationBasedEncryption or by the conditional internal-mail case.
            isLocationBasedEncryption = lanvania.IsLocationBasedEncryption();
        }

        public bool IsPluginEnabled()
        {
            return LANVANIACppWrapper.GetInstance().IsPluginEnabled();
        }

        public bool IsLocationBasedEncryption()
        {
            return isLocationBasedEncryption;
        }

        public IEnumerable<string> GetInternalMailDomains()
        {
            string domains = LANVANIACppWrapper.GetInstance().GetInternalMailDomains();
            // For example, " a.com, ,b.com " becomes a list of "a.com" and "b.com": each entry is
            // trimmed and blank entries are dropped.
            return domains.Split(',').Select(domain => domain.Trim()).Where(domain => domain.Length > 0).ToList();
        }

        public InternalMailAction GetInternalMailAction()
        {
            switch (LANVANIACppWrapper.GetInstance().GetInternalMailAction())
            {
                case LANVANIAInternalMailAction.InternalMailPlain:
                    return InternalMailAction.Plain;
                case LANVANIAInternalMailAction.InternalMailEncrypt:
                    return InternalMailAction.NextGenDP;
                case LANVANIAInternalMailAction.InternalMailConditional:
                    // Conditional mail becomes NextGenDP only when location-based encryption is
                    // on; otherwise it is left Unchanged.
                    return IsLocationBasedEncryption() ? InternalMailAction.NextGenDP : InternalMailAction.Unchanged;
                case LANVANIAInternalMailAction.AlwaysAsk:
                    return InternalMailAction.AlwaysAsk;
            }
            // Reached for any wrapper value not matched by the cases above.
            throw new ArgumentOutOfRangeException();
        }

        public bool IsOutlook2016RtfForced()
        {
            try
            {
                // Only an integer value of 1 counts as forced. A missing key returns null, and a
                // non-integer value fails the cast. Both of these, and any read error, land in the
                // catch and give false.
                return (int)Registry.GetValue(RegistryKeySafeguardEnterprise, RegistryValueOutlookRtfEnabled, 0) == 1;
            }
            catch (Exception exception)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Info, "failed to get rtf override registry key: ", exception);
            }
            return false;
        }
    }
}
