/*
 * A button that never draws focus cues, disposes its optional component container along with
 * itself, and has a setup routine that sets a gray flat-style border before applying its stored
 * resources.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace SafeGuard.OutlookPlugin.UI
{
  
    public class CustomizedButton : Button
    {
        private IContainer components;

        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomizedButton));
            this.SuspendLayout();
            this.FlatAppearance.BorderColor = System.Drawing.Color.Gray;         
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
    }
}
