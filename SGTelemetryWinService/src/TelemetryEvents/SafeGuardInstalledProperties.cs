/*
 * Builds the property set for the installed/updated event from the registry, once per marker left
 * by an installation tool. This happens when the Inventory key exists and the Telemetry key holds
 * the marker value. The marker's contents become the version property, and the marker is deleted
 * so the next timer tick does not report again. The Inventory value names that appear in the
 * feature map are joined into the modules property. In every other case, including a registry
 * error, the result is empty or partial, and AddEvent ignores an empty one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Raldafen.SafeGuard.SGMTrace;
using SGTelemetryAdapter;

namespace SGTelemetryWinService.TelemetryEvents
{
    // Cannot extend SGTelemetryAdapter.IInstallationInformation because the build process
    // copies a new version from SGClient without any conditional code
    internal static class SafeGuardInstalledProperties
    {
        public const string SGInstalledEventsName = "SafeGuard Installed/Updated";

        private const string PropertyLanvaniaInstalledVersion = "LANVANIA Version";
        private const string PropertyInstalledModules = "Modules Installed";
        private const string TelemetryEvteniaDeviceEncryption = "Evtenia DE";
        private const string TelemetryBitLocker = "BitLocker";
        private const string TelemetryBitLockerCr = "BitLocker C/R";
        private const string TelemetryFileVault2 = "FileVault 2";
        private const string TelemetryFileShare = "FileShare";
        private const string TelemetryDataExchange = "DataExchange";
        private const string TelemetryCloudStorage = "CloudStorage";
        private const string TelemetryNextGenDp = "Next-Gen DP";
        private const string LanvaniaInstalledEvent = "CreateInstalledEvent";

        private const string ProductIdDeviceEncryption = "DeviceEncryption";
        private const string ProductIdBitlocker = "BitLockerSupport";
        private const string ProductIdBitlockerCr = "BitLockerSupportCR";
        private const string ProductIdFileshare = "FileShare";
        private const string ProductIdDataExchange = "DataExchange";
        private const string ProductIdCloudstorage = "CloudStorage";
        private const string ProductIdKepler = "NextGenDP";

        /// <summary>
        /// Both paths are relative to HKEY_LOCAL_MACHINE. The Telemetry path is the same key that
        /// TelemetryWinService.TelemetryRegistryKey names with its hive prefix for
        /// Registry.GetValue.
        /// </summary>
        private static readonly string TelemetryRegistryKey = "SOFTWARE\\Raldafen\\SafeGuard Enterprise\\Telemetry";
        private static readonly string InventoryRegistryKey = "SOFTWARE\\Raldafen\\SafeGuard Enterprise\\Inventory";

        /// <summary>
        /// Maps value names found under the Inventory key to the display names reported in the
        /// modules property. Value names not in the map are left out.
        /// </summary>
        private static readonly Dictionary<string, string> TelemetryProductFeatureNameMap = new Dictionary<string, string>() {
            { ProductIdDeviceEncryption, TelemetryEvteniaDeviceEncryption },
            { ProductIdBitlocker, TelemetryBitLocker },
            { ProductIdBitlockerCr, TelemetryBitLockerCr },
            { ProductIdFileshare, TelemetryFileShare },
            { ProductIdDataExchange, TelemetryDataExchange },
            { ProductIdCloudstorage, TelemetryCloudStorage },
            { ProductIdKepler, TelemetryNextGenDp }
        };

    
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "It is not a problem if telemetry cannot be done.")]
        public static Dictionary<string, string> GetTelemetryProperties()
        {
            Dictionary<string, string> telemetryProperties = new Dictionary<string, string>();

            // Modules installed
            try 
            {
                // A missing Inventory key yields null here and an empty result, and no marker is
                // read or deleted.
                using (RegistryKey inventoryKey = Registry.LocalMachine.OpenSubKey(InventoryRegistryKey, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (inventoryKey != null)
                    {
                        // Registry keys created by tools are not transactions and have to be explicitly committed with Close()
                        using (RegistryKey telemetryKey = Registry.LocalMachine.OpenSubKey(TelemetryRegistryKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            // this value is created by the tools (LANVANIAState) to indicate that the event should be created.
                            string createInstalledEventValue = (string)telemetryKey.GetValue(LanvaniaInstalledEvent, null);
                            // No marker means nothing new to report, and returning the empty
                            // dictionary makes AddEvent skip the event.
                            if (createInstalledEventValue == null)
                            {
                                return telemetryProperties;
                            }

                            telemetryProperties[PropertyLanvaniaInstalledVersion] = createInstalledEventValue;

                            // remove the indicator value
                            telemetryKey.DeleteValue(LanvaniaInstalledEvent);

                            var sb = new StringBuilder();
                            string[] telemetryProductFeatureNames = inventoryKey.GetValueNames();
                            // The order follows the order GetValueNames returns. For example,
                            // values FileShare, Unknown and CloudStorage produce "FileShare,
                            // CloudStorage".
                            foreach (string featureName in telemetryProductFeatureNames)
                            {
                                if (TelemetryProductFeatureNameMap.ContainsKey(featureName))
                                {
                                    sb.Append(TelemetryProductFeatureNameMap[featureName]);
                                    sb.Append(", ");
                                }
                            }
                        
                            // Strips the trailing separator. With no mapped features the builder
                            // stays empty and the property is set to an empty string, which
                            // AddEvent then drops, leaving only the version.
                            if (sb.Length >= 2)
                            {
                                sb.Remove(sb.Length - 2, 2); // remove the last ", "   
                            }
                        
                            telemetryProperties[PropertyInstalledModules] = sb.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any registry error is traced, and whatever entries were already added are
                // returned.
                SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEERROR, SGMTrace.SGMTM_TIMESTAMP, "GetTelemetryProperties could not read Registry: " + ex.Message);
            }
            return telemetryProperties;
        }
    }
}
