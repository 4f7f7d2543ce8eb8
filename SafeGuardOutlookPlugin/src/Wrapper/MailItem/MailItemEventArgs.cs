namespace SafeGuard.OutlookPlugin.Wrapper.MailItem
{
    /// <summary>
    /// Event arguments to pass an IMailItem along with the event
    /// </summary>
    public class MailItemEventArgs : GenericEventArgs<IMailItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MailItemEventArgs"/> class.
        /// </summary>
        /// <param name="mailItem">The mail item.</param>
        public MailItemEventArgs(IMailItem mailItem) : base(mailItem)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel the event.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the event should be cancelled; otherwise, <c>false</c>.
        /// </value>
        public bool Cancel { get; set; }
    }
}
