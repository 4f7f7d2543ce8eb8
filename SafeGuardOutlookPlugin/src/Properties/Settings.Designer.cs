//------------------------------------------------------------------------------
// The add-in's user settings (written in the form that SettingsSingleFileGenerator gives).
//------------------------------------------------------------------------------

namespace SafeGuard.OutlookPlugin.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowEncryptedNotifications
        {
            get
            {
                return ((bool)(this["ShowEncryptedNotifications"]));
            }
            set
            {
                this["ShowEncryptedNotifications"] = value;
            }
        }
    }
}
