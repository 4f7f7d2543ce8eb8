namespace SafeGuard.OutlookPlugin.UI.DialogActions
{
  partial class DisplayListControl
  {
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayListControl));
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this.labelDescription = new SafeGuard.OutlookPlugin.UI.AdvancedLabel();
      this.labelList = new SafeGuard.OutlookPlugin.UI.AdvancedLabel();
      this.flowLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // flowLayoutPanel1
      // 
      resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
      this.flowLayoutPanel1.Controls.Add(this.labelDescription);
      this.flowLayoutPanel1.Controls.Add(this.labelList);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      // 
      // labelDescription
      // 
      resources.ApplyResources(this.labelDescription, "labelDescription");
      this.labelDescription.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
      this.labelDescription.Name = "labelDescription";
      // 
      // labelList
      // 
      resources.ApplyResources(this.labelList, "labelList");
      this.labelList.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
      this.labelList.Name = "labelList";
      // 
      // DisplayListControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.Controls.Add(this.flowLayoutPanel1);
      this.Name = "DisplayListControl";
      this.flowLayoutPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private SafeGuard.OutlookPlugin.UI.AdvancedLabel labelDescription;
    private SafeGuard.OutlookPlugin.UI.AdvancedLabel labelList;
  }
}
