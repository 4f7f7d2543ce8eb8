namespace SafeGuard.OutlookPlugin.UI.DialogActions
{
  partial class DisplayListAttachmentsControl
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

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayListAttachmentsControl));
      this.groupAttachments = new System.Windows.Forms.GroupBox();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this.groupAttachments.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupAttachments
      // 
      resources.ApplyResources(this.groupAttachments, "groupAttachments");
      this.groupAttachments.Controls.Add(this.flowLayoutPanel1);
      this.groupAttachments.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(47)))), ((int)(((byte)(60)))));
      this.groupAttachments.Name = "groupAttachments";
      this.groupAttachments.TabStop = false;
      // 
      // flowLayoutPanel1
      // 
      resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      // 
      // DisplayListAttachmentsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.Controls.Add(this.groupAttachments);
      this.Name = "DisplayListAttachmentsControl";
      this.groupAttachments.ResumeLayout(false);
      this.groupAttachments.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.GroupBox groupAttachments;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
  }
}
