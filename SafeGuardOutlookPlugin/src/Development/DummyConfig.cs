/*
 * Supplies fixed IConfig answers for development: the plugin is on, location-based encryption is
 * on, there is one internal domain, internal mail goes out plain and RTF is not forced. No
 * configuration source is read.
 */
using System.Collections.Generic;
using SafeGuard.OutlookPlugin.Configuration;

namespace SafeGuard.OutlookPlugin.Development
{
    class DummyConfig : IConfig
    {
        public bool IsPluginEnabled()
        {
            return true;
        }

        public bool IsLocationBasedEncryption()
        {
            return true;
        }

        public IEnumerable<string> GetInternalMailDomains()
        {
            return new List<string> {"corp.example"};
        }

        public InternalMailAction GetInternalMailAction()
        {
            return InternalMailAction.Plain;
        }

        public bool IsOutlook2016RtfForced()
        {
            return false;
        }
    }
}
