/*
 * Declares the plugin's configuration contract: on/off switches, the internal mail domains and the
 * InternalMailAction to use for them. Implementations come from a CreateConfigDelegate factory.
 */
using System.Collections.Generic;

namespace SafeGuard.OutlookPlugin.Configuration
{
    public enum InternalMailAction
    {
        AlwaysAsk, NextGenDP, Unchanged, Plain
    }

    delegate IConfig CreateConfigDelegate();

    interface IConfig
    {
        bool IsPluginEnabled();
        bool IsLocationBasedEncryption();
        IEnumerable<string> GetInternalMailDomains();
        InternalMailAction GetInternalMailAction();
        bool IsOutlook2016RtfForced();
    }
}
