/*
 * Contract that wraps a raw Outlook MailItem COM object in the plugin's IMailItem.
 */
using Microsoft.Office.Interop.Outlook;

using SafeGuard.OutlookPlugin.Wrapper.MailItem;

namespace SafeGuard.OutlookPlugin
{
    interface IMailItemFactory
    {
        IMailItem Get(Microsoft.Office.Interop.Outlook.MailItem mailItem);
    }
}
