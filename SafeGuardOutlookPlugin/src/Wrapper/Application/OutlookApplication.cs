/*
 * Relays Outlook's ItemSend to its own ItemSend event, passing each sent mail wrapped by
 * MailItemFactory, and writes the handler's Cancel back to Outlook. The constructor subscribes and
 * Dispose unsubscribes, so an undisposed instance keeps receiving sends. Items that are not mail
 * items, and sends with no subscriber, leave Outlook's flag untouched.
 */
using System;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;

namespace SafeGuard.OutlookPlugin.Wrapper.Application
{
    /// <summary>
    /// Wraps the Outlook application: hands each sent mail item on as an IMailItem and copies Cancel back to Outlook.
    /// </summary>
    internal class OutlookApplication : IOutlookApplication
    {
        private readonly Microsoft.Office.Interop.Outlook.Application application;

        public OutlookApplication(Microsoft.Office.Interop.Outlook.Application application)
        {
            this.application = application;
            this.application.ItemSend += this.Application_ItemSend;
        }

        public event EventHandler<MailItemEventArgs> ItemSend;

        private void Application_ItemSend(object item, ref bool cancel)
        {
            var mailItem = item as Microsoft.Office.Interop.Outlook.MailItem;
            var handler = this.ItemSend;
            if (mailItem == null || handler == null)
            {
                return;
            }

            var args = new MailItemEventArgs(MailItemFactory.Instance.Get(mailItem));
            handler(this, args);
            // The flag is overwritten, not combined, so whatever Cancel the handlers leave
            // replaces any value it held before.
            cancel = args.Cancel;
        }

        public string GetVersion()
        {
            return this.application.Version;
        }

        public IMailItem OpenSharedItem(string fileName)
        {
            // The cast throws InvalidCastException when the opened file holds an item that is not
            // a mail item.
            return MailItemFactory.Instance.Get((Microsoft.Office.Interop.Outlook.MailItem)this.application.Session.OpenSharedItem(fileName));
        }

        public void Dispose()
        {
            this.application.ItemSend -= this.Application_ItemSend;
        }
    }
}
