/*
 * Stand-in for the WMI event watcher of System.Management, compiled into part 013 only: WMI is a
 * Windows host, and Mono's own class throws from its constructor. It does WMI's part for the volume
 * change query: after Start it reads the names of the drives present every second and, when the set
 * changes (a drive mounted or removed), raises EventArrived on the thread that called Start, through
 * its SynchronizationContext when it has one, until Stop.
 */
namespace System.Management
{
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;

    internal delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    internal class EventArrivedEventArgs : EventArgs
    {
    }

    internal class ManagementEventWatcher : Component
    {
        private const int PollMilliseconds = 1000;
        private SynchronizationContext context;
        private Timer timer;
        private string[] volumes;

        public ManagementEventWatcher(string query)
        {
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            context = SynchronizationContext.Current;
            volumes = Volumes();
            timer = new Timer(Poll, null, PollMilliseconds, Timeout.Infinite);
        }

        public void Stop()
        {
            EventArrived = null;
            timer.Dispose();
        }

        private static string[] Volumes() => DriveInfo.GetDrives().Select(drive => drive.Name).OrderBy(name => name).ToArray();

        private void Poll(object state)
        {
            try
            {
                string[] now = Volumes();
                if (!now.SequenceEqual(volumes))
                {
                    volumes = now;
                    if (context == null)
                    {
                        Raise(null);
                    }
                    else
                    {
                        context.Post(Raise, null);
                    }
                }
                timer.Change(PollMilliseconds, Timeout.Infinite);
            }
            catch (Exception)
            {
                // The thread that the events went to is gone, or Stop disposed the timer: stop watching.
                timer.Dispose();
            }
        }

        private void Raise(object state)
        {
            EventArrived?.Invoke(this, new EventArrivedEventArgs());
        }
    }
}
