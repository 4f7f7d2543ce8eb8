/*
 * Runs the telemetry service under the service control manager. When started interactively from a
 * console, it instead starts the service, waits for a key press and stops it again.
 */
using System;
using System.ServiceProcess;

namespace SGTelemetryWinService
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        internal static void Main()
        {
            if (Environment.UserInteractive)
            {
                //For testing purpose only
                using (var service = new TelemetryWinService())
                {
                    service.TestStartStop();
                }
            }
            else
            { 
                ServiceBase[] servicesToRun = new ServiceBase[] 
                { 
                    new TelemetryWinService()
                };
                ServiceBase.Run(servicesToRun);
            }
        }
    }
}
