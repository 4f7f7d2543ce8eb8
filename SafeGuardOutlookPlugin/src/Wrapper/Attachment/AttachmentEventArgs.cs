namespace SafeGuard.OutlookPlugin.Wrapper.Attachment
{
    /// <summary>
    /// Provides a wrapper for the Attachment instance via IAttachment event args.
    /// </summary>
    public class AttachmentEventArgs : GenericEventArgs<IAttachment>
    {
        public AttachmentEventArgs(IAttachment attachment) : base(attachment)
        {
        }
    }
}
