namespace SafeGuard.OutlookPlugin.Wrapper.MailItem
{
    using System;

    using Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Factory to create MailItem instances.
    /// </summary>
    internal class MailItemFactory : IMailItemFactory
    {
        /// <summary>
        /// This class is realized as a singleton
        /// </summary>
        private static readonly Lazy<IMailItemFactory> FactoryObject = new Lazy<IMailItemFactory>(() => new MailItemFactory());

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static IMailItemFactory Instance
        {
            get
            {
                return FactoryObject.Value;
            }
        }

        /// <summary>
        /// Creates a wrapper for the given Outlook mail item.
        /// </summary>
        /// <param name="mailItem">The mail item.</param>
        /// <returns>The IMailItem.</returns>
        public IMailItem Get(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            return new MailItem(mailItem);
        }
    }
}
