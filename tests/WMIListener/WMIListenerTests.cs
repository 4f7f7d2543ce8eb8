/*
 * Runs the WMI listener service in-process through a subclass that exposes its protected start,
 * stop, power and session handlers. Environment variables redirect the trace file, the WMI event
 * file and Mono's event log into a per-test temporary directory, and Dispose restores them and
 * deletes the directory. The tests check the trace text and the tab-separated event lines only
 * after Stop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using WMIListener;
using Xunit;

namespace Tests.WMIListener
{
    // Shares SGMTRACE_FILE with the other tests of the "SGM log" collection.
    [Collection("SGM log")]
    public class WMIListenerTests : IDisposable
    {
        private class Service : WMIListenerWinService
        {
            public void Start() => OnStart(null);
            public void Stop() => OnStop();
            public bool Power(PowerBroadcastStatus status) => OnPowerEvent(status);
            /// <summary>
            /// SessionChangeDescription has no public constructor, so the non-public constructor is
            /// called with the reason and the session id.
            /// </summary>
            public void Session(SessionChangeReason reason, int id) =>
                OnSessionChange((SessionChangeDescription)Activator.CreateInstance(typeof(SessionChangeDescription),
                    BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { reason, id }, null));
            /// <summary>
            /// Waits up to 3 s for the private recovery thread. A timeout is not reported, because
            /// the result of Join is discarded.
            /// </summary>
            public void JoinRecoveryThread() =>
                ((Thread)typeof(WMIListenerWinService).GetField("m_recoveryListenerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).Join(3000);
        }

        /// <summary>
        /// The "N" format gives a unique name without hyphens, so test instances do not share
        /// files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "wmilistener-" + Guid.NewGuid().ToString("N"));
        private readonly TestSettings settings = new TestSettings();

        public WMIListenerTests()
        {
            Directory.CreateDirectory(dir);
            settings.SetEnv("SGMTRACE_FILE", Path.Combine(dir, "trace.log"));
            settings.SetEnv("WMI_EVENT_FILE", Path.Combine(dir, "events.log"));
            // The "local:" prefix makes Mono keep the event log as files under the directory,
            // where LogEntry writes and the service polls.
            settings.SetEnv("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(dir, "eventlog"));
        }

        public void Dispose()
        {
            // The environment is restored first, then the directory that it pointed into is
            // removed.
            settings.Dispose();
            Directory.Delete(dir, true);
        }

        // Read only after the stop: Mono refuses a write to a file that is open for reading in the same process.
        private string Trace => File.Exists(Path.Combine(dir, "trace.log")) ? File.ReadAllText(Path.Combine(dir, "trace.log")) : "";
        /// <summary>
        /// Returns an empty array when no event was written, so tests that fire nothing can compare
        /// against an empty array.
        /// </summary>
        private string[] Events => File.Exists(Path.Combine(dir, "events.log")) ? File.ReadAllLines(Path.Combine(dir, "events.log")) : new string[0];

        /// <summary>
        /// Creates the source in the System log when it is missing, then writes a warning entry
        /// with event id 1.
        /// </summary>
        private static void LogEntry(string source, string message)
        {
            if (!EventLog.SourceExists(source))
                EventLog.CreateEventSource(source, "System");
            EventLog.WriteEntry(source, message, EventLogEntryType.Warning, 1);
        }

        [Fact]
        public void Start_StartsBothThreads_StopEndsThemWithinTheTimeout()
        {
            var service = new Service();
            service.Start();
            var watch = Stopwatch.StartNew();
            service.Stop();
            // Stop has to join both threads within 3000 ms.
            Assert.InRange(watch.ElapsedMilliseconds, 0, 3000);
            Assert.Contains("Start Proceed", Trace);
            Assert.Contains("Start PollForRecoveryEvent", Trace);
            Assert.Contains("End Start", Trace);
            Assert.Contains("RecoveryListenerThread stopped.", Trace);
            Assert.Contains("BitLockerProceedThread stopped.", Trace);
        }

        [Fact]
        public void Stop_WithThreadsNeverStarted_EndsQuietly()
        {
            // Stop before Start must not throw and must not log any thread as stopped.
            new Service().Stop();
            Assert.DoesNotContain("stopped.", Trace);
        }

        [Fact]
        public void SessionChange_IsFiredAsWmiEvent()
        {
            var service = new Service();
            service.Start();
            service.Session(SessionChangeReason.SessionLock, 3);
            service.Stop();
            // Each WMI event is written as its name followed by tab-separated key=value pairs.
            Assert.Equal(new[] { "BitLockerSessionChangeEvent\tReason=SessionLock\tSessionId=3" }, Events);
        }

        [Fact]
        public void Suspend_IsFiredWithTheSessionState_ResumeWhilePollingStartsNoSecondPoll()
        {
            var service = new Service();
            service.Start();
            service.Session(SessionChangeReason.SessionUnlock, 1);
            Assert.True(service.Power(PowerBroadcastStatus.Suspend));
            Assert.True(service.Power(PowerBroadcastStatus.ResumeSuspend));
            service.Stop();
            // The suspend event carries the reason of the last session change, SessionUnlock.
            Assert.Equal("BitLockerSuspendEvent\tSessionState=SessionUnlock", Events.Last());
            // Exactly one polling trace line means that the resume did not start a second poll.
            Assert.Single(Trace.Split('\n'), l => l.Contains("Polling for recovery events"));
        }

        [Fact]
        public void RecoveryPoll_AfterResume_HandsOnOnlyRecoveryEntriesLoggedSinceTheSuspend()
        {
            // This entry exists before the service starts, so the first poll hands it on.
            LogEntry("BitLocker-Driver", "before suspend");
            var service = new Service();
            service.Start();
            service.JoinRecoveryThread(); // the first poll (since ever) hands the old entry on and ends
            service.Power(PowerBroadcastStatus.Suspend);
            Thread.Sleep(20);
            service.Power(PowerBroadcastStatus.ResumeAutomatic);
            Thread.Sleep(500); // the poll since the suspend passes the older entry by, then waits a second
            LogEntry("BitLocker-Driver", "after suspend");
            // A different source must not be handed on as a recovery event.
            LogEntry("Other-Source", "not a recovery event");
            service.JoinRecoveryThread();
            service.Stop();

            string[] recovery = Events.Where(e => e.StartsWith("BitLockerRecoveryEvent")).ToArray();
            // Exactly two entries are expected: the old entry is not handed on again after the
            // resume, and the other source is left out.
            Assert.Equal(2, recovery.Length);
            Assert.EndsWith("Message=before suspend", recovery[0]);
            Assert.EndsWith("Message=after suspend", recovery[1]);
        }
    }
}
