namespace WMIListener
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.ServiceProcess;
    using System.Threading;

    public class WMIListenerWinService : ServiceBase
    {
        // Gives the threads 3 seconds to wrap up before forcibly moving on
        private static int THREAD_STOP_TIMEOUT = 3000; // In miliseconds

        private ManualResetEventSlim m_stopEvent; // Controls the shutdown of the thread pool
        private ListenerThread m_Listener;
        private SessionChangeReason m_LockStatus;
        private Thread m_proceedThread;
        private Thread m_recoveryListenerThread;
        private DateTime m_SuspendTime;
        private bool m_stop = false;

        // public methods ---------------------------------------
        public WMIListenerWinService()
        {
            this.AutoLog = false;

            // Create a ManualResetEvent that defaults to unset, and manually triggers instead of auto-resetting
            m_stopEvent = new ManualResetEventSlim(false);

            // Create a class to handle listening for various events
            m_Listener = new ListenerThread(m_stopEvent);

            InitializeComponent();
        }

        // OnStart
        protected override void OnStart(string[] args)
        {
            using (Tracer tracer = new Tracer("d:\\ps\\fl\\lanvania820\\mswin32\\sgm_bitlocker\\sw\\wmilistener\\WMIListenerWinService.h", 40))
            {
                Thread thread = new Thread(StartThreads);
                thread.Start("StarterThread");
                if (thread.Join(10000))
                {
                    // The starter thread finished its job.
                    return;
                }
                else
                {
                    do
                    {
                        // The starter thread is not completed but we should respond anyway instead of going to the unresponsive state.
                        RequestAdditionalTime(10010);
                    }
                    while (!thread.Join(10 * 1000));
                }
            }
        }

        // OnStop
        protected override void OnStop()
        {
            using (Tracer tracer = new Tracer("d:\\ps\\fl\\lanvania820\\mswin32\\sgm_bitlocker\\sw\\wmilistener\\WMIListenerWinService.h", 40))
            {
                StopAndWaitForThreads();
            }
        }        

        // OnSessionChange
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            m_Listener.SessionState = changeDescription.Reason;
            m_Listener.TriggerWMI_Event_SessionChange(changeDescription.Reason, changeDescription.SessionId);
        }

        // OnPowerEvent
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            if (m_stop) return true;
            switch(powerStatus)
            {
                case PowerBroadcastStatus.ResumeCritical:
                case PowerBroadcastStatus.ResumeAutomatic:
                case PowerBroadcastStatus.ResumeSuspend:
                    Thread recoveryThread = m_recoveryListenerThread;
                    if (recoveryThread != null && !recoveryThread.IsAlive)
                    {
                        m_recoveryListenerThread = new Thread(m_Listener.PollForRecoveryEvent);
                        m_recoveryListenerThread.Name =  "RecoveryListenerThread";
                        m_recoveryListenerThread.Start(m_SuspendTime); 
                    }
                    return true;
                case PowerBroadcastStatus.Suspend:
                         // Suspending
                        m_SuspendTime = DateTime.Now;
                        m_Listener.OnSuspendEvent();
                        return true;
                    
                default:
                    return true;
            }
        }

        // End of public methods ---------------------------------------

        // private methods ---------------------------------------
        private void StartThreads(object statusStr)
        {
            using (Tracer tracer = new Tracer("WMIListenerWinService.cpp", 40))
            {
                string func = "WMIListenerWinService::StartThreads";
                if (m_stopEvent.IsSet)
                // Stop event has already been set before this thread is launched to start listening, don't continue
                // and just wrap up
                {
                    return;
                }

                m_Listener.Init();

                tracer.trace(func, "Start Proceed", 123);
                m_proceedThread = new Thread(m_Listener.Proceed);
                m_proceedThread.Name = "BitLockerProceedThread";
                m_proceedThread.Start();

                tracer.trace(func, "Start PollForRecoveryEvent", 128);
                m_recoveryListenerThread = new Thread(m_Listener.PollForRecoveryEvent);
                m_recoveryListenerThread.Name = "RecoveryListenerThread";
                m_recoveryListenerThread.Start(m_SuspendTime);
                tracer.trace(func, "End Start", 133);
            }
        }

        private void StopAndWaitForThreads()
        {
            using (Tracer tracer = new Tracer("WMIListenerWinService.cpp", 40))
            {
                m_stopEvent.Set();

                // Wait for threads to gracefully close out their recovery poll then be aborted
                // if they are not done within 3 seconds
                WaitAndKillThread(m_recoveryListenerThread);
                WaitAndKillThread(m_proceedThread);
            }
        }

        private void WaitAndKillThread(Thread threadToWaitAndKill)
        {
            using (Tracer tracer = new Tracer("WMIListenerWinService.cpp", 40))
            {
                string func = "WMIListenerWinService::WaitAndKillThread";
                TimeSpan timeout = TimeSpan.FromMilliseconds(THREAD_STOP_TIMEOUT);

                if (threadToWaitAndKill == null || threadToWaitAndKill.ThreadState == ThreadState.Unstarted)
                {
                    return;
                }
                if(!threadToWaitAndKill.Join(timeout))
                {
                    tracer.trace(func, threadToWaitAndKill.Name + " did not stop within 3 seconds. Waiting another 3 seconds, then killing it.", 163);
                    
                    // Initial thread.Join did not complete in time, wait another 3 seconds and then kill the thread 
                    if(!threadToWaitAndKill.Join(timeout))
                    {
                        tracer.trace(func, "Killing it.", 167);
                        threadToWaitAndKill.Abort();
                        return;
                    }
                }

                tracer.trace(func, threadToWaitAndKill.Name + " stopped.", 174);
            }
        }

        private void InitializeComponent()
        {
            using(Tracer tracer = new Tracer("d:\\ps\\fl\\lanvania820\\mswin32\\sgm_bitlocker\\sw\\wmilistener\\WMIListenerWinService.h", 40))
            {
                CanPauseAndContinue = false;
                ServiceName = ListenerThread.GetServiceName();

                CanHandleSessionChangeEvent = true; // For notification of user logged in and out
                CanHandlePowerEvent = true;
            }
        }
    }
}
