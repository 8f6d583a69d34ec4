// WaterTextBox: a TextBox that shows a grey hint (WaterText) while it is empty and not focused.
// The hint is painted over the box after WM_PAINT, so Text itself stays empty.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriNix.Controls
{
    public class WaterTextBox : TextBox
    {
        private string waterText = string.Empty;

        public string WaterText
        {
            get { return waterText; }
            set
            {
                waterText = value ?? string.Empty;
                Invalidate();
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // WM_PAINT
            if (m.Msg == 0x000F && !Focused && TextLength == 0 && waterText.Length > 0)
            {
                using (Graphics g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, waterText, Font, new Point(1, 1), Color.Gray, TextFormatFlags.NoPrefix);
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }
    }
}
