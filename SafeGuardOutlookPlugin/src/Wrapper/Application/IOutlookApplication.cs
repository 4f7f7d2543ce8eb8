/*
 * Contract for the wrapped Outlook application. It raises ItemSend with MailItemEventArgs, reports
 * the version, and opens a saved file as an IMailItem.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;

namespace SafeGuard.OutlookPlugin.Wrapper.Application
{
    delegate IOutlookApplication CreateOutlookApplicationDelegate(Microsoft.Office.Interop.Outlook.Application app);

    interface IOutlookApplication : IDisposable
    {
        event EventHandler<MailItemEventArgs> ItemSend;
        string GetVersion();
        IMailItem OpenSharedItem(string fileName);
    }
}
