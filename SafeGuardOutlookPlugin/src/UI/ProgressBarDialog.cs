/*
 * Shows the progress of replacing the attachments. It runs its own message loop on the thread
 * that shows it; DialogShown is set once it is on screen, and UpdateProgress and CloseWindow may
 * be called from any other thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace SafeGuard.OutlookPlugin.UI
{
    public partial class ProgressBarDialog : Form, IProgressDialog
    {
        private readonly ManualResetEvent dialogShown = new ManualResetEvent(false);

        public ProgressBarDialog()
        {
            InitializeComponent();

            this.Text = Properties.Resources.ID_EVTENIA_SAFEGUARD;
            this.Shown += (sender, e) => this.dialogShown.Set();
        }

        public WaitHandle DialogShown
        {
            get { return this.dialogShown; }
        }

        public void UpdateProgress(int val)
        {
            this.Invoke(new MethodInvoker(() => this.progressBar.Value = val));
        }

        public void CloseWindow()
        {
            this.Invoke(new MethodInvoker(this.Close));
        }
    }
}
