/*
 * Shows one list of attachment names under its description; a blank description is hidden.
 */
using System;
using System.Windows.Forms;

namespace SafeGuard.OutlookPlugin.UI.DialogActions
{
  public partial class DisplayListControl : UserControl
  {
    public DisplayListControl(string list, string description, int width)
    {
      InitializeComponent();

      this.labelDescription.Width = UiControlHelper.GetTextWidth(width);
      this.labelList.Width = UiControlHelper.GetTextWidth(width);

      this.labelDescription.Text = description;
      this.labelDescription.Visible = !String.IsNullOrWhiteSpace(description);
      this.labelList.Text = list;
    }
  }
}
