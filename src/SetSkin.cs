// SetSkin: the skin picker dialog (ten skin pictures; a click keeps the pick in SkinNum and closes),
// and SkinImage, the skin-number-to-background switch shared by the newer forms.
using SyriNix.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriNix
{
    public class SetSkin : Form
    {
        private short skinNum;

        public SetSkin(short skinNum)
        {
            this.InitializeComponent();
            this.skinNum = skinNum;
        }

        public short SkinNum
        {
            get { return this.skinNum; }
            set { this.skinNum = value; }
        }

        /// <summary>
        /// Skin 0 and any number outside 1 to 9, negatives included, fall to default_bg.
        /// </summary>
        public static Image SkinImage(short skinNum)
        {
            switch (skinNum)
            {
                case 1:
                    return Resources.chinared_bg;
                case 2:
                    return Resources.app_bg;
                case 3:
                    return Resources.app_bg_apple005;
                case 4:
                    return Resources.tool;
                case 5:
                    return Resources.file;
                case 6:
                    return Resources.safe;
                case 7:
                    return Resources.opti;
                case 8:
                    return Resources.visual;
                case 9:
                    return Resources.black;
                default:
                    return Resources.default_bg;
            }
        }

        private void picSkin_Click(object sender, EventArgs e)
        {
            // Tag holds the boxed short loop counter; unboxing it as int would throw.
            this.skinNum = (short)((PictureBox)sender).Tag;
            this.Close();
        }

        /// <summary>
        /// Five pictures a row, 92 px apart and 62 down: picture 7 sits at (196, 74).
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            for (short i = 0; i < 10; i++)
            {
                PictureBox pic = new PictureBox();
                pic.Cursor = Cursors.Hand;
                pic.Image = SkinImage(i);
                pic.Location = new Point(12 + (i % 5) * 92, 12 + (i / 5) * 62);
                pic.Name = "picSkin" + i;
                pic.Size = new Size(84, 54);
                pic.SizeMode = PictureBoxSizeMode.StretchImage;
                pic.Tag = i;
                pic.Click += new EventHandler(this.picSkin_Click);
                this.Controls.Add(pic);
            }
            // SetSkin
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(476, 140);
            this.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetSkin";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "更换皮肤";
            this.ResumeLayout(false);
        }
    }
}
