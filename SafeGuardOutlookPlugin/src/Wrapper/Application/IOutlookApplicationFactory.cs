/*
 * Factory contract that returns the IOutlookApplication wrapper for a raw Outlook Application.
 */
using Microsoft.Office.Interop.Outlook;

namespace SafeGuard.OutlookPlugin.Wrapper.Application
{
    interface IOutlookApplicationFactory
    {
        IOutlookApplication Get(Microsoft.Office.Interop.Outlook.Application application);
    }
}
