namespace WMIListener
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Management.Instrumentation;
    using System.ServiceProcess;
    using System.Threading;

    // The service's worker: relays the session and power events the service receives, and BitLocker
    // recovery events found in the event log, as WMI events for the BitLocker client to consume.
    public class ListenerThread
    {
        private const string SERVICE_NAME = "WMIListener";
        private const string RECOVERY_LOG = "System";               // Event log the recovery events are logged in
        private const string RECOVERY_SOURCE = "BitLocker-Driver";  // Source of the recovery events
        private const int POLL_INTERVAL = 1000;                     // In miliseconds
        private const int TAKE_TIMEOUT = 100;                       // In miliseconds

        private ManualResetEventSlim m_stopEvent;
        private BlockingCollection<BaseEvent> m_Events = new BlockingCollection<BaseEvent>();
        private EventLog m_RecoveryLog;

        public ListenerThread(ManualResetEventSlim stopEvent)
        {
            m_stopEvent = stopEvent;
        }

        public SessionChangeReason SessionState { get; set; }

        public static string GetServiceName()
        {
            return SERVICE_NAME;
        }

        public void Init()
        {
            m_RecoveryLog = new EventLog(RECOVERY_LOG);
        }

        // Body of the BitLockerProceedThread: fires the queued events until the stop event is set
        public void Proceed()
        {
            using (Tracer tracer = new Tracer("ListenerThread.cs", 44))
            {
                string func = "ListenerThread::Proceed";
                BaseEvent wmiEvent;
                tracer.trace(func, "Proceeding", 48);
                while (!m_stopEvent.IsSet)
                {
                    if (m_Events.TryTake(out wmiEvent, TAKE_TIMEOUT))
                    {
                        wmiEvent.Fire();
                    }
                }
                // Hand on what came in before the stop
                while (m_Events.TryTake(out wmiEvent))
                {
                    wmiEvent.Fire();
                }
                tracer.trace(func, "Stopped", 61);
            }
        }

        // Body of the RecoveryListenerThread: polls until the stop event is set for a recovery event
        // logged since suspendTime, hands the newest on and ends
        public void PollForRecoveryEvent(object suspendTime)
        {
            using (Tracer tracer = new Tracer("ListenerThread.cs", 69))
            {
                string func = "ListenerThread::PollForRecoveryEvent";
                DateTime since = (DateTime)suspendTime;
                tracer.trace(func, "Polling for recovery events since " + since.ToString("yyyy-MM-dd HH:mm:ss.fff"), 73);
                do
                {
                    EventLogEntryCollection entries = m_RecoveryLog.Entries;
                    int i = EventLog.Exists(RECOVERY_LOG) ? entries.Count - 1 : -1; // A log not yet created holds no entries
                    for (; i >= 0 && entries[i].TimeGenerated >= since; i--)
                    {
                        EventLogEntry entry = entries[i];
                        if (entry.Source == RECOVERY_SOURCE)
                        {
                            tracer.trace(func, "Recovery event found: " + entry.Index, 83);
                            new BitLockerRecoveryEvent { InstanceId = entry.InstanceId, TimeGenerated = entry.TimeGenerated, Message = entry.Message }.Fire();
                            return;
                        }
                    }
                }
                while (!m_stopEvent.Wait(POLL_INTERVAL));
                tracer.trace(func, "Stopped", 90);
            }
        }

        public void OnSuspendEvent()
        {
            m_Events.Add(new BitLockerSuspendEvent { SessionState = SessionState.ToString() });
        }

        public void TriggerWMI_Event_SessionChange(SessionChangeReason reason, int sessionId)
        {
            m_Events.Add(new BitLockerSessionChangeEvent { Reason = reason.ToString(), SessionId = sessionId });
        }
    }

    // The WMI events fired for the BitLocker client
    public class BitLockerSessionChangeEvent : BaseEvent
    {
        public string Reason;
        public int SessionId;
    }

    public class BitLockerSuspendEvent : BaseEvent
    {
        public string SessionState;
    }

    public class BitLockerRecoveryEvent : BaseEvent
    {
        public long InstanceId;
        public DateTime TimeGenerated;
        public string Message;
    }
}
