/*
 * Holds settable dialog inputs: which encryption forms to offer, the attachments, the mail subject
 * and body, and a SpecialDialog value.
 */
using System.Collections.Generic;
using SafeGuard.OutlookPlugin.DataTypes;

namespace SafeGuard.OutlookPlugin.UI
{
    public class DialogOptions
    {
        public bool OfferNextGen { get; set; }
        public bool OfferHtml { get; set; }
        public bool OfferPlain { get; set; }
        public IEnumerable<AttachmentInfo> Attachments { get; set; }
        public string MailSubject { get; set; }
        public string MailBody { get; set; }
        public SpecialDialog SpecialDialog { get; set; }
    }
}
