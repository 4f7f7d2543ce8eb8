/*
 * A label with AutoSize off whose height follows its wrapped text. Changes to text, font, size or
 * padding each call the base handler first and then UpdateSize, which measures the text at the
 * current width and sets Height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SafeGuard.OutlookPlugin.UI
{
    public class AdvancedLabel : Label
    {
        public AdvancedLabel()
        {
            this.AutoSize = false;            
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.UpdateSize();
        }

        protected override void OnFontChanged(EventArgs e) 
        {
            base.OnFontChanged(e);
            this.UpdateSize();        
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.UpdateSize();
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            this.UpdateSize();
        }

        private bool busy;

        private void UpdateSize()
        {
            // Setting Height raises OnSizeChanged, which would call back in here; the flag stops
            // that recursion after one pass.
            if (this.busy)
            {
                return;
            }

            try
            {
                this.busy = true;

                TextFormatFlags flags = TextFormatFlags.WordBreak;

                // Measures with word wrap at the width less 14 and with unbounded height, then
                // adds the vertical padding plus 3; a 200-pixel-wide label wraps its text within
                // 186 pixels.
                Size proposedSize = new Size(this.Width - 14, int.MaxValue);
                proposedSize = TextRenderer.MeasureText(this.Text, this.Font, proposedSize, flags);
                proposedSize.Height += this.Padding.Vertical + 3;
                this.Height = proposedSize.Height;
            }
            finally
            {
                this.busy = false;
            }
        }


        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);

        }
    }
    
}
