/*
 * Hands out the plugin's configuration. A CreateConfig delegate, when set, is called each time;
 * otherwise one LANVANIAConfig is built lazily and reused.
 */
using System;
using System.Configuration;

namespace SafeGuard.OutlookPlugin.Configuration
{
    class ConfigFactory
    {
        static Lazy<IConfig> Config = new Lazy<IConfig>(() => new LANVANIAConfig());

        public static CreateConfigDelegate CreateConfig { private get; set; }

        internal static IConfig GetConfig()
        {
            if (CreateConfig == null)
            {
                return Config.Value;
            }
            return CreateConfig();
        }
    }
}
