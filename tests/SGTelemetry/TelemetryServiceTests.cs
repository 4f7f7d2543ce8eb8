/*
 * Tests for the telemetry service and its adapter, driven in-process by calling private members
 * through reflection while TestSettings sets registry values and environment variables and
 * restores them on Dispose. Messages written to the named pipe raise the server wrapper's
 * TelemetryReceived event, but they reach Application Insights only while the TelemetryEnabled
 * policy is 1. A RecordingChannel placed in TelemetryConfiguration.Active collects the sent events
 * and counts flushes. The shared collection keeps these tests from running in parallel with others
 * that use the same pipe name and the same global configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Win32;
using SGTelemetryAdapter;
using SGTelemetryWinService;
using Xunit;

namespace Tests.SGTelemetry
{
    [Collection("SGTelemetry")]
    public class TelemetryServiceTests : IDisposable
    {
        const string ProductKey = TestSettings.ProductKey;
        const string TelemetryKey = ProductKey + @"\Telemetry";
        const string InventoryKey = ProductKey + @"\Inventory";

        readonly TestSettings settings = new TestSettings();
        readonly RecordingChannel channel = new RecordingChannel();

        /// <summary>
        /// The baseline for each test: the three telemetry values are absent, both
        /// client-configuration flags are 1, and there is no server-contact flag or customer id.
        /// Passing null removes a value.
        /// </summary>
        public TelemetryServiceTests()
        {
            settings.Set(TelemetryKey, "TelemetryEnabled", null);
            settings.Set(TelemetryKey, "TelemetryClientGuid", null);
            settings.Set(TelemetryKey, "TelemetryInstrumentationKey", null);
            settings.Set(ProductKey, "ManagedClientConfigInstalled", 1);
            settings.Set(ProductKey, "StandaloneClientConfigInstalled", 1);
            settings.Set(ProductKey, "HadContactToLanvaniaServer", null);
            settings.Set(ProductKey, "CustomerId", null);
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        /// <summary>
        /// With no TelemetryEnabled value, OnStart leaves Azure telemetry disabled but still
        /// enables the timer and starts the pipe server. After OnStop, a connection attempt must
        /// time out.
        /// </summary>
        [Fact]
        public void Service_StartsPipeServerAndTimer_AzureOffWithoutPolicy_StopEndsThem()
        {
            using (var service = new TelemetryWinService())
            {
                Call(service, "OnStart", new object[] { null });
                Assert.True(Field<System.Timers.Timer>(service, "timer").Enabled);
                Assert.True(TelemetryConfiguration.Active.DisableTelemetry); // no policy readable -> off
                // An empty message only proves that a client can connect. Without a listening
                // server, Connect throws TimeoutException after 5 s.
                Send("");

                Call(service, "OnStop");
                Assert.False(Field<System.Timers.Timer>(service, "timer").Enabled);
                Assert.Throws<TimeoutException>(() => Send("", 300));
            }
        }

        [Fact]
        public void PipeEvent_IsTrackedOnlyWithPolicyOn_WithoutEmptyPropertiesAndZeroMetrics()
        {
            using (var service = new TelemetryWinService())
            using (var received = new SemaphoreSlim(0))
            {
                Field<TelemetryServerWrapper>(service, "telemetryServerWrapper").TelemetryReceived += (s, e) =>
                {
                    if (e.EventName.EndsWith(" Event")) // other senders may use the pipe meanwhile
                    {
                        received.Release();
                    }
                };
                Call(service, "OnStart", new object[] { null });
                // The recorder is installed after OnStart, so it is the channel in place when the
                // pipe messages arrive.
                TelemetryConfiguration.Active.TelemetryChannel = channel;

                settings.Set(TelemetryKey, "TelemetryEnabled", 0);
                // Message format: an EVENT line with the name, P lines for key and value
                // properties, M lines for key and number metrics, then END. This event is raised
                // but must not be tracked, because the policy is 0.
                Send("EVENT\tOff Event\nM\tFiles\t1\nEND\n");
                // Waiting for each event before changing the policy keeps the registry change from
                // racing the pipe message.
                Assert.True(received.Wait(5000));
                settings.Set(TelemetryKey, "TelemetryEnabled", 1);
                // The empty property and the zero metric must be dropped, leaving Color=blue and
                // Files=3.5.
                Send("EVENT\tOn Event\nP\tColor\tblue\nP\tEmpty\t\nM\tFiles\t3.5\nM\tZero\t0\nEND\n");
                Assert.True(received.Wait(5000));
                Call(service, "OnStop");

                // Single also proves that the event sent while the policy was off never reached
                // the channel.
                EventTelemetry sent = channel.Events.Single(e => e.Name.EndsWith(" Event"));
                Assert.Equal("On Event", sent.Name);
                Assert.Equal(new[] { "Color=blue" }, sent.Properties.Select(p => p.Key + "=" + p.Value));
                Assert.Equal(new[] { "Files=3.5" }, sent.Metrics.Select(m => m.Key + "=" + m.Value));
            }
        }

        /// <summary>
        /// Counters are read from counters.txt in a temporary directory named by the environment
        /// variable. The installed event comes from the CreateInstalledEvent version together with
        /// the inventory flags.
        /// </summary>
        [Fact]
        public void TimerTick_SendsCountersAndInstalledEventOnce_ThenFlushes_NothingWithPolicyOff()
        {
            string driverDir = Path.Combine(Path.GetTempPath(), "sgtelemetry-" + Guid.NewGuid());
            Directory.CreateDirectory(driverDir);
            // Only the nonzero counters should become metrics: Encrypted Local Drive 5 and Key
            // Missing 1. Decrypted Local Drive 0 is left out.
            File.WriteAllText(Path.Combine(driverDir, "counters.txt"), "Encrypted Local Drive=5\nDecrypted Local Drive=0\nKey Missing=1\n");
            settings.SetEnv("LANVANIA_DRIVER_DIR", driverDir);
            settings.Set(TelemetryKey, "CreateInstalledEvent", "8.10.1");
            // Inventory flags of 1: DeviceEncryption is expected under a display name, FileShare
            // under its own name, and Unknown not at all.
            settings.Set(InventoryKey, "DeviceEncryption", 1);
            settings.Set(InventoryKey, "Unknown", 1);
            settings.Set(InventoryKey, "FileShare", 1);
            using (var service = new TelemetryWinService())
            {
                TelemetryConfiguration.Active.TelemetryChannel = channel;
                settings.Set(TelemetryKey, "TelemetryEnabled", 0);
                // TimerElapsed is called with a null sender and null arguments. With the policy at
                // 0, it must neither send nor flush.
                Call(service, "TimerElapsed", null, null);
                Assert.Empty(channel.Events);
                Assert.Equal(0, channel.Flushes);

                settings.Set(TelemetryKey, "TelemetryEnabled", 1);
                // The first enabled tick sends the counter event and then the installed event.
                // Both enabled ticks flush, which gives the expected Flushes count of 2.
                Call(service, "TimerElapsed", null, null);
                Call(service, "TimerElapsed", null, null); // counters reset, no installed flag left: nothing to send
            }

            Assert.Equal(2, channel.Events.Count);
            Assert.Equal("Transparent Encryption/Decryption", channel.Events[0].Name);
            Assert.Equal(new[] { "Encrypted Local Drive=5", "Key Missing=1" }, channel.Events[0].Metrics.Select(m => m.Key + "=" + m.Value).OrderBy(m => m));
            Assert.Equal("SafeGuard Installed/Updated", channel.Events[1].Name);
            Assert.Equal("8.10.1", channel.Events[1].Properties["LANVANIA Version"]);
            // A separator of ", " with option 0 (StringSplitOptions.None). Sorting makes the check
            // independent of the module order.
            Assert.Equal(new[] { "Evtenia DE", "FileShare" }, channel.Events[1].Properties["Modules Installed"].Split(new[] { ", " }, 0).OrderBy(m => m));
            Assert.Equal(2, channel.Flushes);
            // The version value is removed once the installed event has been sent, so it is sent
            // only once.
            Assert.Null(Registry.GetValue(TelemetryKey, "CreateInstalledEvent", null));
            // After sending, every counter line in the file is reset to =0.
            Assert.All(File.ReadAllLines(Path.Combine(driverDir, "counters.txt")), line => Assert.EndsWith("=0", line));
            Directory.Delete(driverDir, true);
        }

        [Fact]
        public void ClientGuid_IsCreatedOnlyWhenClientIsReady_KeyAndCustomerFromRegistry()
        {
            settings.Set(TelemetryKey, "TelemetryInstrumentationKey", "11111111-2222-3333-4444-555555555555");
            settings.Set(ProductKey, "CustomerId", "C-42");
            settings.Set(ProductKey, "StandaloneClientConfigInstalled", 0);
            var adapter = new AzureAdapter();
            TelemetryConfiguration.Active.TelemetryChannel = channel;
            adapter.TelemetryEnabled = true;

            // Here ManagedClientConfigInstalled is 1, StandaloneClientConfigInstalled is 0 and
            // there is no server contact.
            Assert.False(adapter.Initialize()); // managed config without standalone config and without server contact
            settings.Set(ProductKey, "ManagedClientConfigInstalled", 0);
            settings.Set(ProductKey, "HadContactToLanvaniaServer", 1);
            // Neither configuration flag is set, only the server contact. Initialize still fails,
            // and no GUID is written.
            Assert.False(adapter.Initialize());
            Assert.Null(Registry.GetValue(TelemetryKey, "TelemetryClientGuid", null));

            settings.Set(ProductKey, "ManagedClientConfigInstalled", 1);
            // With the managed flag and the server contact both set, Initialize succeeds and
            // stores a new GUID.
            Assert.True(adapter.Initialize());
            string guid = (string)Registry.GetValue(TelemetryKey, "TelemetryClientGuid", null);
            Assert.True(Guid.TryParse(guid, out _));
            Assert.True(new AzureAdapter().Initialize()); // a new adapter takes the stored GUID

            // Set again after the second adapter's Initialize, so the event is recorded.
            TelemetryConfiguration.Active.TelemetryChannel = channel;
            adapter.AddEvent("Identity", new Dictionary<string, string> { { "a", "b" } }, null);
            EventTelemetry sent = channel.Events.Single();
            // The instrumentation key comes from the registry, the user id is the stored GUID, and
            // the account id is the customer id.
            Assert.Equal("11111111-2222-3333-4444-555555555555", sent.Context.InstrumentationKey);
            Assert.Equal(guid, sent.Context.User.Id);
            Assert.Equal("C-42", sent.Context.User.AccountId);
            Assert.Equal(guid, (string)Registry.GetValue(TelemetryKey, "TelemetryClientGuid", null));
        }

        /// <summary>
        /// Writes one UTF-8 message to the local "SGTelemetry" pipe and closes it, which ends the
        /// stream the server reads. Connect throws TimeoutException if no server accepts the
        /// connection within the timeout.
        /// </summary>
        static void Send(string text, int timeout = 5000)
        {
            using (var pipe = new NamedPipeClientStream(".", "SGTelemetry", PipeDirection.Out))
            {
                pipe.Connect(timeout);
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                pipe.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Invokes a non-public instance method by name. An exception thrown by that method arrives
        /// wrapped in TargetInvocationException, and a method name that does not exist fails with
        /// NullReferenceException.
        /// </summary>
        static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Reads a non-public instance field by name and casts it to T.
        /// </summary>
        static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Keeps each sent item in memory instead of transmitting it. Send casts to EventTelemetry,
        /// so any other telemetry type throws InvalidCastException. The lock is there because pipe
        /// events are sent from threads other than the test thread.
        /// </summary>
        class RecordingChannel : ITelemetryChannel
        {
            public readonly List<EventTelemetry> Events = new List<EventTelemetry>();
            public int Flushes;

            public bool? DeveloperMode { get; set; }

            public string EndpointAddress { get; set; }

            public void Send(ITelemetry item)
            {
                lock (Events)
                {
                    Events.Add((EventTelemetry)item);
                }
            }

            public void Flush()
            {
                Flushes++;
            }

            public void Dispose()
            {
            }
        }
    }
}
