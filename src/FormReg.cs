// FormReg: the registration dialog opened from FormLogin; adds a new account to data_auto.
using SyriNix.Controls;
using SyriNix.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SyriNix
{
    public class FormReg : Form
    {
        private string regEmail;
        private MyDataSql mysql;
        private Point dragStart;
        private Label labTitle;
        private Label labMsg;
        private WaterTextBox wtxtEmail;
        private WaterTextBox wtxtKey;
        private WaterTextBox wtxtKey2;
        private Button btnRegOk;
        private Button btnClose;

        public event RegDelegate RegEvent;

        public FormReg(short skinNum, Point location)
        {
            this.InitializeComponent();
            this.BackgroundImage = SetSkin.SkinImage(skinNum);
            this.Location = location;
        }

        public string RegEmail
        {
            get { return this.regEmail; }
        }

        public MyDataSql Mysql
        {
            get { return this.mysql; }
        }

        private void btnRegOk_Click(object sender, EventArgs e)
        {
            string email = this.wtxtEmail.Text.Trim();
            if (!email.Contains("@"))
            {
                this.labMsg.Text = "请输入正确的邮箱帐号！";
                return;
            }
            if (string.IsNullOrEmpty(this.wtxtKey.Text))
            {
                this.labMsg.Text = "请输入您的密码！";
                return;
            }
            if (this.wtxtKey.Text != this.wtxtKey2.Text)
            {
                this.labMsg.Text = "两次输入的密码不一致！";
                return;
            }
            // The account must be new in both tables.
            foreach (bool act in new bool[] { false, true })
            {
                MyDataSql look = new MyDataSql(Network.GetStr(2), "User_email", email, act);
                if (!look.DataOK)
                {
                    this.labMsg.Text = look.TipMsg;
                    return;
                }
                if (look.MyQuery(email, "User_email") != "MysqlWrong")
                {
                    this.labMsg.Text = "该邮箱已经注册！";
                    return;
                }
            }
            MyDataSql data = new MyDataSql(Network.GetStr(2), "Email", email);
            List<string[]> list = new List<string[]>();
            data.MyList(list, "Email", email);
            data.MyList(list, "User_email", email);
            data.MyList(list, "User_key", this.wtxtKey.Text);
            data.MyList(list, "name", Mbase.GetRnd(8, true, false, false));
            // The row is inserted with every column, so the schema's defaults must be given here:
            // the account pages parse these as booleans and numbers.
            foreach (string col in new string[] { "User_act_key", "isact" })
            {
                data.MyList(list, col, "False");
            }
            foreach (string col in new string[] { "MyCharts", "MyEarn", "MyTodayProfit", "MyPointToday", "MyTodayEarn" })
            {
                data.MyList(list, col, "0");
            }
            data.MyList(list, "ERROR", "N");
            data.MyList(list, "regtime", "");
            data.MyList(list, "MyCalendarMark", "");
            if (!data.DataOK || !data.MyAdd(email, list))
            {
                this.labMsg.Text = data.TipMsg;
                return;
            }
            this.regEmail = email;
            this.mysql = data;
            this.Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FormReg_LocationChanged(object sender, EventArgs e)
        {
            if (this.RegEvent != null)
            {
                this.RegEvent(this.Location);
            }
        }

        // Borderless: dragged by any free spot of the form.
        private void FormReg_MouseDown(object sender, MouseEventArgs e)
        {
            this.dragStart = e.Location;
        }

        private void FormReg_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Location = new Point(this.Left + e.X - this.dragStart.X, this.Top + e.Y - this.dragStart.Y);
            }
        }

        private void InitializeComponent()
        {
            this.labTitle = new Label();
            this.labMsg = new Label();
            this.wtxtEmail = new WaterTextBox();
            this.wtxtKey = new WaterTextBox();
            this.wtxtKey2 = new WaterTextBox();
            this.btnRegOk = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            // labTitle
            this.labTitle.AutoSize = true;
            this.labTitle.BackColor = Color.Transparent;
            this.labTitle.ForeColor = Color.White;
            this.labTitle.Location = new Point(10, 5);
            this.labTitle.Name = "labTitle";
            this.labTitle.Text = "免费注册";
            // wtxtEmail
            this.wtxtEmail.Location = new Point(100, 60);
            this.wtxtEmail.MaxLength = 60;
            this.wtxtEmail.Name = "wtxtEmail";
            this.wtxtEmail.Size = new Size(185, 23);
            this.wtxtEmail.TabIndex = 0;
            this.wtxtEmail.WaterText = "邮箱";
            // wtxtKey
            this.wtxtKey.Location = new Point(100, 95);
            this.wtxtKey.MaxLength = 18;
            this.wtxtKey.Name = "wtxtKey";
            this.wtxtKey.Size = new Size(185, 23);
            this.wtxtKey.TabIndex = 1;
            this.wtxtKey.UseSystemPasswordChar = true;
            this.wtxtKey.WaterText = "密码";
            // wtxtKey2
            this.wtxtKey2.Location = new Point(100, 130);
            this.wtxtKey2.MaxLength = 18;
            this.wtxtKey2.Name = "wtxtKey2";
            this.wtxtKey2.Size = new Size(185, 23);
            this.wtxtKey2.TabIndex = 2;
            this.wtxtKey2.UseSystemPasswordChar = true;
            this.wtxtKey2.WaterText = "确认密码";
            // labMsg
            this.labMsg.BackColor = Color.Transparent;
            this.labMsg.ForeColor = Color.Cornsilk;
            this.labMsg.Location = new Point(20, 165);
            this.labMsg.Name = "labMsg";
            this.labMsg.Size = new Size(345, 40);
            this.labMsg.TextAlign = ContentAlignment.MiddleCenter;
            // btnRegOk
            this.btnRegOk.Location = new Point(150, 215);
            this.btnRegOk.Name = "btnRegOk";
            this.btnRegOk.Size = new Size(85, 30);
            this.btnRegOk.TabIndex = 3;
            this.btnRegOk.Text = "注册";
            this.btnRegOk.UseVisualStyleBackColor = true;
            this.btnRegOk.Click += new EventHandler(this.btnRegOk_Click);
            // btnClose
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(224, 67, 67);
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Image = Resources.btn_close_normal;
            this.btnClose.Location = new Point(349, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(40, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // FormReg
            this.AcceptButton = this.btnRegOk;
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(389, 275);
            this.Controls.Add(this.labTitle);
            this.Controls.Add(this.wtxtEmail);
            this.Controls.Add(this.wtxtKey);
            this.Controls.Add(this.wtxtKey2);
            this.Controls.Add(this.labMsg);
            this.Controls.Add(this.btnRegOk);
            this.Controls.Add(this.btnClose);
            this.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FormReg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "注册";
            this.LocationChanged += new EventHandler(this.FormReg_LocationChanged);
            this.MouseDown += new MouseEventHandler(this.FormReg_MouseDown);
            this.MouseMove += new MouseEventHandler(this.FormReg_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
