/*
 * Wires the add-in's startup and shutdown handlers. On startup, a worker thread wraps the Outlook
 * application in a Controller and logs the host executable path, whether the driver reports that
 * path as in-app, and the Outlook version. On shutdown, it sets the restart environment variable
 * and clears the encryption temp directory.
 */
using System;
using System.Windows.Forms;
using System.Threading;

using Outlook = Microsoft.Office.Interop.Outlook;

using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Encryption.FileEncryption;
using SafeGuard.OutlookPlugin.Tracing;
using SafeGuard.OutlookPlugin.Wrapper.Application;

namespace SafeGuard.OutlookPlugin
{
    public sealed partial class AddInMain
    {
        /// <summary>
        /// Runs on the worker thread. Every exception is caught and logged here, because an
        /// unhandled exception on a background thread would end the Outlook process.
        /// </summary>
        private void TraceStartup()
        {
            try
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Info, 0u, "Starting sgnoutlook plugin");
                new Controller(new OutlookApplication(Application));
                string executable = AddInMain.ExecutablePath;
                bool inApp = DriverCommunicationFactory.GetDriverCommunication().IsApplicationInApp(executable);
                // The placeholders are out of argument order: {2} is the version, {0} the path and
                // {1} the in-app flag.
                TraceFactory.GetTrace().Trace(TraceLevel.Panic, 0u, string.Format("Outlook version: {2} startup path: {0} In-App: {1}", executable, inApp, Globals.AddInMain.Application.Version));
            }
            catch (Exception e)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Panic, 0u, "Exception in ThisAddIn_Startup", e);
            }
        }
        
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            try
            {
                // The handler returns at once, so TraceStartup runs while Outlook finishes
                // loading.
                new Thread(new ThreadStart(this.TraceStartup)).Start();
            }
            catch (ThreadAbortException tae)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Notice, "ThreadAbortException in ThisAddIn_Startup: " + tae);
                // ResetAbort cancels the pending abort so the exception is not rethrown when the
                // catch block ends.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Panic, 0u, "Exception in ThisAddIn_Startup", ex);
            }
        }
        
        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            TraceFactory.GetTrace().Trace(TraceLevel.Notice, "Outlook addin unloaded.");
            // Indicate that a new Outlook process needs to be started
            Environment.SetEnvironmentVariable(Constants.RestartEnvironmentVariableName, "1");
            Encryption.EncryptionManager.CleanupTempDirectory();
        }
        
        public static string ExecutablePath
        {
            get
            {
                try
                {
                    // If the path cannot be resolved, the empty string is returned and callers
                    // such as IsInApp pass it on to the driver.
                    return System.IO.Path.GetFullPath(System.Windows.Forms.Application.ExecutablePath);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
        
        public static bool IsInApp()
        {
            try
            {
                return DriverCommunicationFactory.GetDriverCommunication().IsApplicationInApp(ExecutablePath);
            }
            catch (Exception ex)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Major, string.Format("Exception querying IsInApp with {0}", ExecutablePath), ex);
                // Any failure to query the driver counts as not in-app.
                return false;
            }
        }
        
        #region VSTO generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        
        private void InternalStartup()
        {
            // FinishInitialization calls InternalStartup before OnStartup, so these handlers are
            // attached before the Startup event is raised.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        #endregion
    }
}
