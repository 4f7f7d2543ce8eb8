/*
 * Sends telemetry events to Application Insights for the service. The constructor installs a
 * persistence channel as the active channel and sets a fallback instrumentation key. Initialize
 * must succeed before events are added: it loads the key from the registry, sets the customer
 * account id and, once the installation qualifies, assigns a per-machine user GUID. AddEvent drops
 * empty property values and non-positive metrics and tracks the event only when something remains.
 * FlushEvents pushes the buffered items. TelemetryEnabled maps onto the process-wide
 * DisableTelemetry flag, so it affects every client that uses the active configuration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Win32;

using Raldafen.SafeGuard.SGMTrace;

using SGTelemetryAdapter;

namespace SGTelemetryWinService
{
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
        Justification = "The Service must run continuously as long Telemetry can be send")]
    internal class AzureAdapter
    {
        private const string TelemetryRegValue = "TelemetryInstrumentationKey";
        private const string TelemetryClientGuidRegValue = "TelemetryClientGuid";
        /// <summary>
        /// Fallback instrumentation key. The constructor sets it, and GetInstrumentationKey returns
        /// it when the registry value is missing, empty or unreadable.
        /// </summary>
        private const string EvteniaInstrumentationKey = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// These two limits are given to the persistence channel in the constructor, as
        /// MaxTransmissionStorageCapacity and MaxTelemetryBufferCapacity.
        /// </summary>
        private const ulong MaxStorageCapacity = 1048576;
        private const int MaxBufferCapacity = 10;

        private readonly TelemetryClient telemetryClient;

        /// <summary>
        /// The setter writes the inverse into TelemetryConfiguration.Active.DisableTelemetry, which
        /// is a shared global, so the last assignment from OnStart, the timer or the pipe handler
        /// wins. The getter can only be read inside this class, where AddEvent and FlushEvents use
        /// it to do nothing while telemetry is disabled.
        /// </summary>
        public bool TelemetryEnabled
        {
            private get
            {
                return TelemetryConfiguration.Active.DisableTelemetry == false;
            }
            set
            {
                TelemetryConfiguration.Active.DisableTelemetry = !value;
            }
        }
        /// <summary>
        /// Serialises the check-and-create of the user id in Initialize, because both the timer
        /// callback and the pipe event handler call it.
        /// </summary>
        private readonly object initializeSyncRoot = new object();

        internal AzureAdapter()
        {
            telemetryClient = new TelemetryClient();

            // Created before any event is tracked, with the storage and buffer caps from the
            // constants above.
            var persistenceChannel = new Microsoft.ApplicationInsights.Channel.PersistenceChannel("SafeGuard", 3);
            persistenceChannel.MaxTransmissionStorageCapacity = MaxStorageCapacity;
            persistenceChannel.MaxTelemetryBufferCapacity = MaxBufferCapacity;

            TelemetryConfiguration.Active.TelemetryChannel = persistenceChannel;

            telemetryClient.InstrumentationKey = EvteniaInstrumentationKey;
        }

        /// <summary>
        /// Returns true when the client has a user id, whether from an earlier call or created now.
        /// Returns false while the installation does not yet qualify for one, and callers add
        /// events only on true. The key and account id are re-read on every call, so registry
        /// changes apply at the next timer tick or pipe event. The user id, once set, is kept for
        /// the life of the object.
        /// </summary>
        internal bool Initialize()
        {
            telemetryClient.InstrumentationKey = GetInstrumentationKey();
            telemetryClient.Context.User.AccountId = GetCustomerId();

            bool result;

            lock (initializeSyncRoot)
            {
                // An id that is already set skips the readiness check, so an installation that
                // later stops qualifying still returns true.
                if (string.IsNullOrEmpty(telemetryClient.Context.User.Id))
                {
                    if (IsClientReadyForGuidCreation())
                    {
                        ConfigureClientGuid();
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = true;
                }
            }

            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "It is not a problem if telemetry cannot be done.")]
        private static string GetInstrumentationKey()
        {
            try
            {
                string instrumentationKey = (string)Registry.GetValue(TelemetryWinService.TelemetryRegistryKey,
                    AzureAdapter.TelemetryRegValue, null);
                if (!string.IsNullOrEmpty(instrumentationKey))
                {
                    return instrumentationKey;
                }
            }
            catch (Exception ex)
            {
                SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEERROR, SGMTrace.SGMTM_TIMESTAMP, "GetInstrumentationKey could not read Registry: " + ex.Message);
            }

            return EvteniaInstrumentationKey;
        }

        /// <summary>
        /// True only when the managed client configuration is installed and either the standalone
        /// configuration is installed or the client has contacted the server. For example, managed
        /// installed, standalone not installed and no server contact gives false.
        /// </summary>
        private static bool IsClientReadyForGuidCreation()
        {
            if (InstallationInformation.IsManagedClientConfigInstalled()
                &&
                (InstallationInformation.IsStandaloneClientConfigInstalled()
                 ||
                 (!InstallationInformation.IsStandaloneClientConfigInstalled()
                  && InstallationInformation.HadContactToLanvaniaServer())))
            {
                return true;
            }

            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "It is not a problem if telemetry cannot be done.")]
        private static string GetCustomerId()
        {
            const string defaultCustomerId = "-";

            try
            {
                string customerId = InstallationInformation.GetCustomerId();
                if (string.IsNullOrEmpty(customerId) || customerId == defaultCustomerId)
                {
                    return defaultCustomerId;
                }
                return customerId;
            }
            catch (Exception ex)
            {
                SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEERROR, SGMTrace.SGMTM_TIMESTAMP, "InstallationInformation.GetCustomerId threw an Exception: " + ex.Message);
                return defaultCustomerId;
            }
        }

        /// <summary>
        /// Writes a debug trace line listing the properties, then the metrics. For example, name E
        /// with property A=x and metric m=2 traces "E: [A] = x, [m] = 2.".
        /// </summary>
        private static void TraceEvent(EventTelemetry telemetryEvent)
        {
            string eventTrace = telemetryEvent.Name + @": ";

            var formattedTelemetryData = new List<string>();
            if (telemetryEvent.Properties.Count > 0)
            {
                formattedTelemetryData.AddRange(telemetryEvent.Properties.Select(kvp => @"[" + kvp.Key + @"] = " + kvp.Value).ToList());
            }
            if (telemetryEvent.Metrics.Count > 0)
            {
                formattedTelemetryData.AddRange(telemetryEvent.Metrics.Select(kvp => @"[" + kvp.Key + @"] = " + kvp.Value).ToList());
            }

            eventTrace += string.Join(@", ", formattedTelemetryData);

            eventTrace += @".";

            SGMTrace.SGMNoticeMsg(SGMTrace.SGMTRACEDEBUG, SGMTrace.SGMTM_TIMESTAMP, "A Telemetry event has been added: " + eventTrace);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "It is not a problem if telemetry cannot be done.")]
        private void ConfigureClientGuid()
        {
            try
            {
                telemetryClient.Context.User.Id = (string)Registry.GetValue(TelemetryWinService.TelemetryRegistryKey, TelemetryClientGuidRegValue, null);
            }
            catch (Exception ex)
            {
                SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEERROR, SGMTrace.SGMTM_TIMESTAMP, "ConfigureClientGuid could not read Registry: " + ex.Message);
            }

            if (string.IsNullOrEmpty(telemetryClient.Context.User.Id))
            {
                telemetryClient.Context.User.Id = Guid.NewGuid().ToString(); // never empty or null
                try
                {
                    Registry.SetValue(TelemetryWinService.TelemetryRegistryKey, TelemetryClientGuidRegValue, telemetryClient.Context.User.Id);
                }
                catch (Exception ex)
                {
                    SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEERROR, SGMTrace.SGMTM_TIMESTAMP, "ConfigureClientGuid could not write to Registry: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Does nothing while telemetry is disabled or the name is null, and either dictionary may
        /// be null. Properties with null or empty values and metrics of zero or less are dropped.
        /// For example, properties {A:"x", B:""} and metrics {m:0} track an event carrying only A.
        /// An event left with nothing at all is neither tracked nor traced.
        /// </summary>
        internal void AddEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            if (!TelemetryEnabled)
            {
                return;
            }

            if (eventName == null)
            {
                return;
            }

            var eventTelemetry = new EventTelemetry();
            eventTelemetry.Name = eventName;

            if (properties != null)
            {
                foreach (KeyValuePair<string, string> property in properties.Where(kvp => !string.IsNullOrEmpty(kvp.Value)))
                {
                    eventTelemetry.Properties.Add(property);
                }
            }
            if (metrics != null)
            {
                foreach (KeyValuePair<string, double> metric in metrics.Where(kvp => kvp.Value > 0))
                {
                    eventTelemetry.Metrics.Add(metric);
                }
            }

            if (eventTelemetry.Properties.Count > 0 || eventTelemetry.Metrics.Count > 0)
            {
                telemetryClient.TrackEvent(eventTelemetry);
                TraceEvent(eventTelemetry);
            }
        }

        internal void FlushEvents()
        {
            if (TelemetryEnabled)
            {
                telemetryClient.Flush();
            }
        }
    }
}
