/*
 * Builds the attachments group box, adding one DisplayListControl for the unknown list and then
 * one for the html list, each only when its list string is non-null.
 */
using System;
using System.Windows.Forms;

namespace SafeGuard.OutlookPlugin.UI.DialogActions
{
  public partial class DisplayListAttachmentsControl : UserControl
  {
    public DisplayListAttachmentsControl(string htmlList, string descriptionHtml, string unknownList, string descriptionUnknown, int width)
    {
      InitializeComponent();

      this.flowLayoutPanel1.Controls.Clear();
      
      this.groupAttachments.Text = Properties.Resources.ID_ATTACHMENTS;

      this.TabStop = false;

      // When both descriptions are blank, the control gets padding of 2 at the top and 8 at the
      // bottom, with none at the sides.
      if (String.IsNullOrWhiteSpace(descriptionHtml) && String.IsNullOrWhiteSpace(descriptionUnknown))
      {
        this.groupAttachments.Text = Properties.Resources.ID_ATTACHMENTS;
        
        System.Windows.Forms.Padding padding = new System.Windows.Forms.Padding();
        padding.Left = 0;
        padding.Top = 2;
        padding.Right = 0;
        padding.Bottom = 8;

        this.Padding = padding;
      }

      // Unknown is added first, so it precedes the html list in the flow panel.
      if (unknownList != null)
      {
        DisplayListControl controlUnknown = new DisplayListControl(unknownList, descriptionUnknown, width);
        flowLayoutPanel1.Controls.Add(controlUnknown);
      }

      if (htmlList != null)
      {
        DisplayListControl controlHtml = new DisplayListControl(htmlList, descriptionHtml, width);
        flowLayoutPanel1.Controls.Add(controlHtml);
      }
    }
  }
}
