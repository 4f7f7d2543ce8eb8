/*
 * A Windows service that ties together the telemetry policy, a pipe server delivering events from
 * other processes and a ten-minute timer. Each timer tick or received event re-reads the policy,
 * enables or disables the adapter to match and calls Initialize. Events are added only when that
 * call succeeds. The timer also collects the encryption metrics and the installed event, then
 * flushes. The policy local cache is set up in the constructor and released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.Timers;

using Raldafen.SafeGuard.SGMTrace;

using SGTelemetryAdapter;

using SGTelemetryWinService.TelemetryEvents;

namespace SGTelemetryWinService
{
    internal class TelemetryWinService : ServiceBase
    {
        // The interval at which the queue will be transmitted. Only if events are present.
        private const double TimerIntervalMinutes = 10;

        private IContainer components;
        private readonly AzureAdapter azureAdapter;
        private readonly TelemetryServerWrapper telemetryServerWrapper = new TelemetryServerWrapper();
        /// <summary>
        /// 10 × 60 × 1000 = 600000 ms between ticks.
        /// </summary>
        private readonly Timer timer = new Timer(TimerIntervalMinutes * 60 * 1000);

        /// <summary>
        /// A full path including the hive, in the form Registry.GetValue and Registry.SetValue in
        /// AzureAdapter take.
        /// </summary>
        internal static readonly string TelemetryRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Raldafen\SafeGuard Enterprise\Telemetry";
 
     
        public TelemetryWinService()
        {
            // Set up before anything reads the policy; UninitializeLocalCache in Dispose is its
            // counterpart.
            TelemetryPolicy.InitializeLocalCache();

            azureAdapter = new AzureAdapter();

            telemetryServerWrapper.TelemetryReceived += TelemetryServerWrapperOnTelemetryReceived;
            timer.Elapsed += TimerElapsed;

            InitializeComponent();
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters",
            Justification = "This is a logical Service Name that is mapped to a display name, if required.")]
        private void InitializeComponent()
        {
            components = new Container();
            // 
            // TelemetryWinService
            // 
            ServiceName = "SGTelemetryWinService";
        }

        /// <summary>
        /// Policy errors other than PolicyLoadException are not caught here and reach the caller.
        /// </summary>
        private static bool TelemetryPolicyActive
        {
            get
            {
                try
                {
                    return TelemetryPolicy.TelemetryEnabled();
                }
                catch (PolicyLoadException ex)
                {
                    SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEERROR, SGMTrace.SGMTM_TIMESTAMP, "TelemetryPolicyActive: Error reading Telemetry-policy: " + ex.Message);
                    return false; // if no policy could be loaded -> telemetry off
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing && telemetryServerWrapper != null)
            {
                telemetryServerWrapper.Dispose();
            }

            // Runs for both disposing values, so the policy cache is released even when disposing
            // is false.
            TelemetryPolicy.UninitializeLocalCache();

            base.Dispose(disposing);
        }
        
        // For debugging purpose only.
        internal void TestStartStop()
        {
            // Runs the same start and stop sequence the service control manager would. It passes
            // null arguments, which OnStart does not read.
            OnStart(null);
            Console.WriteLine(@"Service started. Press 'any key' to stop");
            Console.ReadKey();
            OnStop();
            Console.WriteLine(@"Service stopped");
        }

        protected override void OnStart(string[] args)
        {
            SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEUI, SGMTrace.SGMTM_TIMESTAMP, "Starting SGTelemetryWinService.");

            timer.Start();

            telemetryServerWrapper.Start();

            // The result of this first Initialize is ignored; a client that is not yet ready is
            // checked again at each tick or received event.
            azureAdapter.TelemetryEnabled = TelemetryPolicyActive;
            azureAdapter.Initialize();
        }

        protected override void OnStop()
        {
            SGMTrace.SGMTraceMsg(SGMTrace.SGMTRACEUI, SGMTrace.SGMTM_TIMESTAMP, "Stopping SGTelemetryWinService.");

            telemetryServerWrapper.Stop();
            timer.Stop();
        }

        /// <summary>
        /// When the policy is off, the adapter is disabled and nothing is flushed. When the policy
        /// is on but Initialize fails, no new events are created, yet the flush still runs.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (TelemetryPolicyActive)
            {
                azureAdapter.TelemetryEnabled = true;
                if (azureAdapter.Initialize())
                {
                    CreateTransparentEncryptionEvent();
                    CreateSafeGuardInstalledEvent();
                }
                azureAdapter.FlushEvents();
            }
            else
            {
                azureAdapter.TelemetryEnabled = false;
            }
        }

        /// <summary>
        /// Events from the pipe pass through the same policy and Initialize gates as the timer.
        /// With the policy off, the event is dropped and the adapter is disabled.
        /// </summary>
        private void TelemetryServerWrapperOnTelemetryReceived(object sender, TelemetryEventArgs telemetryEventArgs)
        {
            if (TelemetryPolicyActive)
            {
                azureAdapter.TelemetryEnabled = true;
                if (azureAdapter.Initialize())
                {
                    // events received via named pipe are sent immediately
                   azureAdapter.AddEvent(telemetryEventArgs.EventName, telemetryEventArgs.Properties, telemetryEventArgs.Metrics);
                }
            }
            else
            {
                azureAdapter.TelemetryEnabled = false;
            }
        }

        /// <summary>
        /// Uses the default resetMetrics of true and sends the counters as metrics only, with no
        /// properties.
        /// </summary>
        private void CreateTransparentEncryptionEvent()
        {
            Dictionary<string, double> transparentEncryptionMetrics = TransparentEncryptionMetrics.GetTelemetryMetrics();
            azureAdapter.AddEvent(TransparentEncryptionMetrics.TransparentEncryptionEventName, null, transparentEncryptionMetrics);
        }

        /// <summary>
        /// Sends properties only. An empty dictionary, the usual case when no marker is present,
        /// produces no event.
        /// </summary>
        private void CreateSafeGuardInstalledEvent()
        {
            Dictionary<string, string> telemetryProperties = SafeGuardInstalledProperties.GetTelemetryProperties();
            azureAdapter.AddEvent(SafeGuardInstalledProperties.SGInstalledEventsName, telemetryProperties, null);
        }
    }
}
