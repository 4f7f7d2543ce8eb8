/*
 * Stand-in for the WMI event watcher of System.Management, compiled into part 013 only: WMI is a
 * Windows host, and Mono's own class throws from its constructor. It takes the event query and
 * Start; no WMI host runs here, so EventArrived is never raised.
 */
namespace System.Management
{
    internal delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    internal class EventArrivedEventArgs : EventArgs
    {
    }

    internal class ManagementEventWatcher
    {
        public ManagementEventWatcher(string query)
        {
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
        }
    }
}
