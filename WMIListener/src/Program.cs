namespace WMIListener
{
    using System.ServiceProcess;

    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        internal static void Main()
        {
            ServiceBase[] servicesToRun = new ServiceBase[] 
            { 
                new WMIListenerWinService()
            };
            ServiceBase.Run(servicesToRun);
        }
    }
}
