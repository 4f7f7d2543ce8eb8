using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace SGTelemetryAdapter
{
	/// <summary>
	/// The adapter's native half: the telemetry policy's local cache and the installation information (both read from
	/// the product's registry key) and the transparent-encryption counters of the file-encryption driver.
	/// </summary>
	internal static class NativeModule
	{
		internal const string ProductKey = @"HKEY_LOCAL_MACHINE\Software\Raldafen\SafeGuard Enterprise";
		internal const string TelemetryKey = ProductKey + @"\Telemetry";

		static int localCacheUsers;

		public static bool LocalCacheInitialized
		{
			get { return localCacheUsers > 0; }
		}

		public static void InitializeTelemetryLocalCache()
		{
			Interlocked.Increment(ref localCacheUsers);
		}

		public static void UninitializeTelemetryLocalCache()
		{
			Interlocked.Decrement(ref localCacheUsers);
		}

		public static bool ReadFlag(string name)
		{
			object value = Registry.GetValue(ProductKey, name, null);
			return value is int && (int)value != 0;
		}
	}

	public sealed partial class TelemetryPolicy
	{
		// The policy: DWORD TelemetryEnabled in the Telemetry key, not 0 = on.
		public static bool TelemetryEnabled()
		{
			if (!NativeModule.LocalCacheInitialized)
			{
				throw new PolicyLoadException("The telemetry policy's local cache is not initialized.");
			}
			object value = Registry.GetValue(NativeModule.TelemetryKey, "TelemetryEnabled", null);
			if (!(value is int))
			{
				throw new PolicyLoadException("No telemetry policy (DWORD TelemetryEnabled) in " + NativeModule.TelemetryKey);
			}
			return (int)value != 0;
		}
	}

	public sealed partial class InstallationInformation
	{
		public static bool IsManagedClientConfigInstalled()
		{
			return NativeModule.ReadFlag("ManagedClientConfigInstalled");
		}

		public static bool IsStandaloneClientConfigInstalled()
		{
			return NativeModule.ReadFlag("StandaloneClientConfigInstalled");
		}

		public static bool HadContactToLanvaniaServer()
		{
			return NativeModule.ReadFlag("HadContactToLanvaniaServer");
		}

		public static string GetCustomerId()
		{
			string customerId = Registry.GetValue(NativeModule.ProductKey, "CustomerId", null) as string;
			if (customerId == null)
			{
				throw new InstallationInformationException("No CustomerId in " + NativeModule.ProductKey);
			}
			return customerId;
		}
	}

	public sealed partial class FEHandlerAdapter
	{
		// The driver's seven transparent-encryption counters; with reset the driver's counters start again from 0.
		public static IList<double> GetTelemetryData(bool reset)
		{
			return LANVANIADriver.DriverPort.ReadCounters(reset).Select(value => (double)value).ToList();
		}
	}
}
