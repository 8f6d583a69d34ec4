/*
 * Shows a borderless, draggable dialog in one of two layouts: a scrolling version-information
 * picture, or three purchase offers, each with its own button. The constructor stores a layout
 * mode, a skin index and an ID. The Load handler later reads them to pick the background and
 * reveal one of the two hidden panels. Each purchase button confirms with the user, checks the
 * network and opens a modal FormPay. It then copies any returned data into myData and closes.
 * Callers read the MyData property after this form closes.
 */
using SyriNix.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyriNix
{
    public class VerForm : Form
    {
        private IContainer components;
        private Button btnVClose;
        private Button button1;
        private Button button2;
        private Button button3;
        /// <summary>
        /// Selects the layout in VerForm_Load: 0 shows verPanel and 1 shows plBuyVer. Any other
        /// value reveals neither panel, and label1 keeps the text set in InitializeComponent.
        /// </summary>
        private int mode;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private PictureBox pictureBox3;
        private Panel plBuyVer;
        private Panel panel1;
        /// <summary>
        /// Appended to the end of the string handed to FormPay by every purchase button; it is
        /// empty when the constructor gets no id.
        /// </summary>
        private string ID;
        /// <summary>
        /// Stays null unless a purchase dialog hands back non-null MyData.
        /// </summary>
        private MyDataSql myData;

        public MyDataSql MyData { get => myData; set => myData = value; }

        /// <summary>
        /// Background index from 0 to 9; any other value gets the same default background as 0.
        /// </summary>
        private short skinNum;

        private Label label1;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label label7;
        private Label label6;
        private Panel verPanel;
        private PictureBox verPictureBox;

        [DllImport("user32.dll")]
        private static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);

        
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Swallowed so a double-click on the drag area does not maximize the form.
                case Mbase.WM_NCLBUTTONDBLCLK:
                return;
                // A click on the client area is reported as the caption, so the borderless form
                // can be dragged from anywhere that has no control on it.
                case Mbase.WM_NCHITTEST:
                    {
                        // The default hit test runs first so its result can be inspected. Only a
                        // plain client-area hit is rewritten, and every other result goes on
                        // unchanged.
                        base.DefWndProc(ref m);
                        if (m.Result.ToInt32() == Mbase.HTCLIENT)
                        {
                            m.Result = new IntPtr(Mbase.HTCAPTION);
                            return;
                        }
                        break;
                    }
                default:
                    break;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// The fields are stored here but only read when Load fires, so they are set before the
        /// form first shows.
        /// </summary>
        public VerForm(int mode, short skinNum, string id = "")
        {
            ID = string.Empty;
            InitializeComponent();
            this.mode = mode;
            this.skinNum = skinNum;
            this.ID = id;
        }

        private void VerForm_Load(object sender, EventArgs e)
        {
            // For example, skinNum 9 sets the black background, while 12 or -1 fall through to
            // default_bg.
            switch (skinNum)
            {

                case 0:

                    BackgroundImage = Resources.default_bg;
                    break;

                case 1:

                    BackgroundImage = Resources.chinared_bg;
                    break;

                case 2:

                    BackgroundImage = Resources.app_bg;
                    break;

                case 3:

                    BackgroundImage = Resources.app_bg_apple005;
                    break;

                case 4:

                    BackgroundImage = Resources.tool;
                    break;

                case 5:

                    BackgroundImage = Resources.file;
                    break;

                case 6:

                    BackgroundImage = Resources.safe;
                    break;

                case 7:

                    BackgroundImage = Resources.opti;
                    break;

                case 8:

                    BackgroundImage = Resources.visual;
                    break;

                case 9:

                    BackgroundImage = Resources.black;
                    break;

                default:
                    BackgroundImage = Resources.default_bg;
                    break;

            }
            // Case 1 also gives panel1 its own background image, which the version layout does not
            // use.
            switch (mode)
            {

                case 0:
                    label1.Text = SoftWare.lar_verinfo;
                    verPanel.Visible = true;
                    break;

                case 1:
                    label1.Text = SoftWare.lar_verbuy;
                    panel1.BackgroundImage = Resources.panel_bg_bot;
                    plBuyVer.Visible = true;
                    break;

            }
            // Fades the form in over 200 ms.
            AnimateWindow(Handle, 200, Mbase.AW_BLEND);
        }


        private void btnVClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Buys the offer shown by pictureBox1. Cancelling the prompt or having no network returns
        /// early and leaves the form open. Once FormPay has been shown, the form closes whether or
        /// not data came back.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(SoftWare.lar_verbuy2, SoftWare.lar_hint, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
            {
                return;
            }
            if (!Network.IsConnectNetwork(CheckSoft.strHostName))
            {
                MessageBox.Show(SoftWare.lar_noNetwork, SoftWare.lar_hint, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // For example, GetStr(1) + strIDVerSBuy + "" when the form was built without an id.
            FormPay formPay = new FormPay(1, Network.GetStr(1) + CheckSoft.strIDVerSBuy + ID);
            formPay.ShowDialog();
            // A null result keeps whatever myData already held, so one purchase is not wiped by a
            // later empty one.
            if (formPay.MyData != null)
            {
                myData = formPay.MyData;
            }
            Close();
        }

        /// <summary>
        /// Same flow as button1_Click for the pictureBox2 offer, with the product constant
        /// strIDVerPBuy.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(SoftWare.lar_verbuy3, SoftWare.lar_hint, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
            {
                return;
            }
            if (!Network.IsConnectNetwork(CheckSoft.strHostName))
            {
                MessageBox.Show(SoftWare.lar_noNetwork, SoftWare.lar_hint, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            FormPay formPay = new FormPay(1, Network.GetStr(1) + CheckSoft.strIDVerPBuy + ID);
            formPay.ShowDialog();
            if (formPay.MyData != null)
            {
                myData = formPay.MyData;
            }
            Close();
        }

        /// <summary>
        /// Same flow as button1_Click for the pictureBox3 offer, with the product constant
        /// strIDVerUBuy.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(SoftWare.lar_verbuy4, SoftWare.lar_hint, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
            {
                return;
            }
            if (!Network.IsConnectNetwork(CheckSoft.strHostName))
            {
                MessageBox.Show(SoftWare.lar_noNetwork, SoftWare.lar_hint, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            FormPay formPay = new FormPay(1, Network.GetStr(1) + CheckSoft.strIDVerUBuy + ID);
            formPay.ShowDialog();
            if (formPay.MyData != null)
            {
                myData = formPay.MyData;
            }
            Close();
        }

        /// <summary>
        /// Runs once the form is closed, whether by btnVClose or by a purchase button.
        /// </summary>
        private void VerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Fades the window out over 200 ms as it closes.
            AnimateWindow(Handle, 200, Mbase.AW_BLEND | Mbase.AW_HIDE);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// verPanel and plBuyVer sit overlapped inside panel1, and both start hidden until Load
        /// shows one. verPictureBox is 640 pixels tall inside a 433-pixel verPanel, which has
        /// AutoScroll set, so the version picture scrolls vertically. The Load and FormClosed
        /// handlers are attached here, so the skin, mode and fade logic depend on this method
        /// running in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            verPanel = new Panel();
            verPictureBox = new PictureBox();
            plBuyVer = new Panel();
            label7 = new Label();
            label6 = new Label();
            label5 = new Label();
            label4 = new Label();
            label3 = new Label();
            label2 = new Label();
            button3 = new Button();
            button2 = new Button();
            button1 = new Button();
            pictureBox3 = new PictureBox();
            pictureBox2 = new PictureBox();
            pictureBox1 = new PictureBox();
            label1 = new Label();
            btnVClose = new Button();
            panel1.SuspendLayout();
            verPanel.SuspendLayout();
            ((ISupportInitialize)verPictureBox).BeginInit();
            plBuyVer.SuspendLayout();
            ((ISupportInitialize)pictureBox3).BeginInit();
            ((ISupportInitialize)pictureBox2).BeginInit();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // panel1
            panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel1.BackColor = Color.White;
            panel1.BackgroundImageLayout = ImageLayout.Stretch;
            panel1.Controls.Add(verPanel);
            panel1.Controls.Add(plBuyVer);
            panel1.Location = new Point(2, 39);
            panel1.Margin = new Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new Size(796, 459);
            panel1.TabIndex = 0;
            // verPanel
            verPanel.AutoScroll = true;
            verPanel.Controls.Add(verPictureBox);
            verPanel.Location = new Point(36, 16);
            verPanel.Name = "verPanel";
            verPanel.Size = new Size(723, 433);
            verPanel.TabIndex = 3;
            verPanel.Visible = false;
            // verPictureBox
            verPictureBox.Image = Resources.ver;
            verPictureBox.Location = new Point(35, 3);
            verPictureBox.Name = "verPictureBox";
            verPictureBox.Size = new Size(645, 640);
            verPictureBox.TabIndex = 0;
            verPictureBox.TabStop = false;
            // plBuyVer
            plBuyVer.Anchor = AnchorStyles.Top;
            plBuyVer.BackColor = Color.Transparent;
            plBuyVer.Controls.Add(label7);
            plBuyVer.Controls.Add(label6);
            plBuyVer.Controls.Add(label5);
            plBuyVer.Controls.Add(label4);
            plBuyVer.Controls.Add(label3);
            plBuyVer.Controls.Add(label2);
            plBuyVer.Controls.Add(button3);
            plBuyVer.Controls.Add(button2);
            plBuyVer.Controls.Add(button1);
            plBuyVer.Controls.Add(pictureBox3);
            plBuyVer.Controls.Add(pictureBox2);
            plBuyVer.Controls.Add(pictureBox1);
            plBuyVer.Location = new Point(13, 18);
            plBuyVer.Name = "plBuyVer";
            plBuyVer.Size = new Size(769, 429);
            plBuyVer.TabIndex = 2;
            plBuyVer.Visible = false;
            // label7
            label7.AutoSize = true;
            label7.Font = new Font("", 10f);
            label7.ForeColor = Color.FromArgb(192, 64, 0);
            label7.Location = new Point(592, 305);
            label7.Name = "label7";
            label7.Size = new Size(51, 20);
            label7.TabIndex = 11;
            label7.Text = "";
            // label6
            label6.AutoSize = true;
            label6.Font = new Font("", 10f);
            label6.ForeColor = Color.FromArgb(192, 64, 0);
            label6.Location = new Point(353, 305);
            label6.Name = "label6";
            label6.Size = new Size(51, 20);
            label6.TabIndex = 10;
            label6.Text = "";
            // label5
            label5.AutoSize = true;
            label5.Font = new Font("", 13f);
            label5.ForeColor = Color.Red;
            label5.Location = new Point(571, 272);
            label5.Name = "label5";
            label5.Size = new Size(100, 24);
            label5.TabIndex = 9;
            label5.Text = "";
            // label4
            label4.AutoSize = true;
            label4.Font = new Font("", 13f);
            label4.ForeColor = Color.Blue;
            label4.Location = new Point(333, 274);
            label4.Name = "label4";
            label4.Size = new Size(100, 24);
            label4.TabIndex = 8;
            label4.Text = "";
            // label3
            label3.AutoSize = true;
            label3.Font = new Font("", 10f);
            label3.ForeColor = Color.FromArgb(192, 64, 0);
            label3.Location = new Point(105, 305);
            label3.Name = "label3";
            label3.Size = new Size(51, 20);
            label3.TabIndex = 7;
            label3.Text = "";
            // label2
            label2.AutoSize = true;
            label2.Font = new Font("", 13f);
            label2.Location = new Point(86, 272);
            label2.Name = "label2";
            label2.Size = new Size(100, 24);
            label2.TabIndex = 6;
            label2.Text = "";
            // button3
            button3.Font = new Font("", 11f);
            button3.Location = new Point(563, 358);
            button3.Name = "button3";
            button3.Size = new Size(120, 30);
            button3.TabIndex = 5;
            button3.Text = "";
            button3.UseVisualStyleBackColor = true;
            button3.Click += new EventHandler(button3_Click);
            // button2
            button2.Font = new Font("", 11f);
            button2.Location = new Point(318, 358);
            button2.Name = "button2";
            button2.Size = new Size(120, 30);
            button2.TabIndex = 4;
            button2.Text = "";
            button2.UseVisualStyleBackColor = true;
            button2.Click += new EventHandler(button2_Click);
            // button1
            button1.Font = new Font("", 11f);
            button1.Location = new Point(71, 358);
            button1.Name = "button1";
            button1.Size = new Size(120, 30);
            button1.TabIndex = 3;
            button1.Text = "";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // pictureBox3
            pictureBox3.Image = Resources.syrinix_ultimate;
            pictureBox3.Location = new Point(560, 39);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new Size(139, 205);
            pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox3.TabIndex = 2;
            pictureBox3.TabStop = false;
            // pictureBox2
            pictureBox2.Image = Resources.autoeaan_pro;
            pictureBox2.Location = new Point(315, 39);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(142, 205);
            pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox2.TabIndex = 1;
            pictureBox2.TabStop = false;
            // pictureBox1
            pictureBox1.Image = Resources.syrinix_standard;
            pictureBox1.Location = new Point(69, 39);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(143, 205);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // label1
            label1.Anchor = AnchorStyles.Top;
            label1.AutoSize = true;
            label1.BackColor = Color.Transparent;
            label1.Font = new Font("", 11f);
            label1.ForeColor = Color.LightGray;
            label1.Location = new Point(350, 10);
            label1.Name = "label1";
            label1.Size = new Size(69, 20);
            label1.TabIndex = 1;
            label1.Text = SoftWare.lar_verinfo;
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // btnVClose
            btnVClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnVClose.BackColor = Color.Transparent;
            btnVClose.BackgroundImage = Resources.btn_close_normal;
            btnVClose.BackgroundImageLayout = ImageLayout.Center;
            btnVClose.FlatAppearance.BorderSize = 0;
            btnVClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(153, 61, 61);
            btnVClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(224, 67, 67);
            btnVClose.FlatStyle = FlatStyle.Flat;
            btnVClose.Location = new Point(755, 2);
            btnVClose.Margin = new Padding(3, 1, 3, 3);
            btnVClose.Name = "btnVClose";
            btnVClose.Size = new Size(40, 23);
            btnVClose.TabIndex = 1;
            btnVClose.UseVisualStyleBackColor = false;
            btnVClose.Click += new EventHandler(btnVClose_Click);
            // VerForm
            AutoScaleDimensions = new SizeF(7f, 17f);
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = Resources.default_bg;
            BackgroundImageLayout = ImageLayout.Stretch;
            ClientSize = new Size(800, 500);
            Controls.Add(label1);
            Controls.Add(btnVClose);
            Controls.Add(panel1);
            Font = new Font("", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            ForeColor = Color.FromArgb(64, 64, 64);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(3, 4, 3, 4);
            Name = "VerForm";
            Padding = new Padding(2, 1, 2, 2);
            StartPosition = FormStartPosition.CenterParent;
            Text = "";
            FormClosed += new FormClosedEventHandler(VerForm_FormClosed);
            Load += new EventHandler(VerForm_Load);
            panel1.ResumeLayout(false);
            verPanel.ResumeLayout(false);
            ((ISupportInitialize)verPictureBox).EndInit();
            plBuyVer.ResumeLayout(false);
            plBuyVer.PerformLayout();
            ((ISupportInitialize)pictureBox3).EndInit();
            ((ISupportInitialize)pictureBox2).EndInit();
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
