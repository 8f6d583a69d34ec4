// FormFindKey: the password recovery dialog opened from FormLogin; after the security question is
// answered it writes the new password.
using SyriNix.Controls;
using SyriNix.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SyriNix
{
    /// <summary>
    /// Borderless recovery dialog. After it closes, the caller reads ResKeyed and Mysql to learn
    /// whether a new password was written and through which connection.
    /// </summary>
    public class FormFindKey : Form
    {
        private bool resKeyed;
        private MyDataSql mysql;
        private Point dragStart;
        private MyDataSql found;
        private string foundEmail;
        private Label labTitle;
        private WaterTextBox wtxtEmail;
        private Button btnFind;
        private Label labQuestion;
        private WaterTextBox txtAnswer;
        private WaterTextBox txtNewKey;
        private Button btnSave;
        private Button btnClose;
        private Label labMsg;

        /// <summary>
        /// Raised with the new location whenever the form moves, so the owner can follow it.
        /// </summary>
        public event KeyDelgate KeyEvent;

        public FormFindKey(short skinNum, Point location)
        {
            this.InitializeComponent();
            this.BackgroundImage = SetSkin.SkinImage(skinNum);
            this.Location = location;
        }

        public bool ResKeyed
        {
            get { return this.resKeyed; }
        }

        public MyDataSql Mysql
        {
            get { return this.mysql; }
        }

        /// <summary>
        /// Looks the email up with act false first, then true, and keeps the first MyDataSql whose
        /// email query is not "MysqlWrong". A DataOK failure stops the search and shows its
        /// message. found is cleared first, so a failed search leaves Save blocked.
        /// </summary>
        private void btnFind_Click(object sender, EventArgs e)
        {
            string email = this.wtxtEmail.Text.Trim();
            this.found = null;
            this.labQuestion.Text = "";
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
                    this.found = look;
                    break;
                }
            }
            if (this.found == null)
            {
                this.labMsg.Text = "该邮箱帐号不存在！";
                return;
            }
            // An account with an empty question cannot be recovered, so found is reset to keep
            // Save blocked.
            string question = this.found.MyQuery(email, "MyQuestion1");
            if (string.IsNullOrEmpty(question))
            {
                this.found = null;
                this.labMsg.Text = "该帐号没有设置密保问题，无法找回密码！";
                return;
            }
            // foundEmail pins the address that was looked up, so later edits to the email box do
            // not change which account Save writes.
            this.foundEmail = email;
            this.labQuestion.Text = question;
            this.labMsg.Text = "请回答密保问题并输入新密码。";
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (this.found == null)
            {
                this.labMsg.Text = "请先输入邮箱帐号并查找！";
                return;
            }
            // The trimmed answer must equal the stored value exactly, case included.
            if (this.txtAnswer.Text.Trim() != this.found.MyQuery(this.foundEmail, "MyAnswer1"))
            {
                this.labMsg.Text = "密保答案错误！";
                return;
            }
            if (string.IsNullOrEmpty(this.txtNewKey.Text))
            {
                this.labMsg.Text = "请输入新密码！";
                return;
            }
            // Only User_key is written. On success the email becomes the current user and this
            // connection is handed to the caller through Mysql.
            List<string[]> list = new List<string[]>();
            this.found.MyList(list, "User_key", this.txtNewKey.Text);
            if (!this.found.MyAdd(this.foundEmail, list))
            {
                this.labMsg.Text = this.found.TipMsg;
                return;
            }
            Network.UserEmail = this.foundEmail;
            this.mysql = this.found;
            this.resKeyed = true;
            this.Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void FormFindKey_LocationChanged(object sender, EventArgs e)
        {
            if (this.KeyEvent != null)
            {
                this.KeyEvent(this.Location);
            }
        }

        // Borderless: dragged by any free spot of the form.
        private void FormFindKey_MouseDown(object sender, MouseEventArgs e)
        {
            this.dragStart = e.Location;
        }

        private void FormFindKey_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Moves by how far the cursor has drifted from the point grabbed in MouseDown, and
                // only while the left button is held.
                this.Location = new Point(this.Left + e.X - this.dragStart.X, this.Top + e.Y - this.dragStart.Y);
            }
        }

        private void InitializeComponent()
        {
            this.labTitle = new Label();
            this.wtxtEmail = new WaterTextBox();
            this.btnFind = new Button();
            this.labQuestion = new Label();
            this.txtAnswer = new WaterTextBox();
            this.txtNewKey = new WaterTextBox();
            this.btnSave = new Button();
            this.btnClose = new Button();
            this.labMsg = new Label();
            this.SuspendLayout();
            // labTitle
            this.labTitle.AutoSize = true;
            this.labTitle.BackColor = Color.Transparent;
            this.labTitle.ForeColor = Color.White;
            this.labTitle.Location = new Point(10, 5);
            this.labTitle.Name = "labTitle";
            this.labTitle.Text = "密码找回";
            // wtxtEmail
            this.wtxtEmail.Location = new Point(60, 45);
            this.wtxtEmail.MaxLength = 60;
            this.wtxtEmail.Name = "wtxtEmail";
            this.wtxtEmail.Size = new Size(185, 23);
            this.wtxtEmail.TabIndex = 0;
            this.wtxtEmail.WaterText = "邮箱";
            // btnFind
            this.btnFind.Location = new Point(255, 41);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new Size(70, 30);
            this.btnFind.TabIndex = 1;
            this.btnFind.Text = "查找";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new EventHandler(this.btnFind_Click);
            // labQuestion
            this.labQuestion.BackColor = Color.Transparent;
            this.labQuestion.ForeColor = Color.White;
            this.labQuestion.Location = new Point(60, 78);
            this.labQuestion.Name = "labQuestion";
            this.labQuestion.Size = new Size(265, 20);
            // txtAnswer
            this.txtAnswer.Location = new Point(60, 105);
            this.txtAnswer.Name = "txtAnswer";
            this.txtAnswer.Size = new Size(185, 23);
            this.txtAnswer.TabIndex = 2;
            this.txtAnswer.WaterText = "密保答案";
            // txtNewKey
            this.txtNewKey.Location = new Point(60, 140);
            this.txtNewKey.MaxLength = 18;
            this.txtNewKey.Name = "txtNewKey";
            this.txtNewKey.Size = new Size(185, 23);
            this.txtNewKey.TabIndex = 3;
            this.txtNewKey.UseSystemPasswordChar = true;
            this.txtNewKey.WaterText = "新密码";
            // labMsg
            this.labMsg.BackColor = Color.Transparent;
            this.labMsg.ForeColor = Color.Cornsilk;
            this.labMsg.Location = new Point(20, 172);
            this.labMsg.Name = "labMsg";
            this.labMsg.Size = new Size(345, 40);
            this.labMsg.TextAlign = ContentAlignment.MiddleCenter;
            // btnSave
            this.btnSave.Location = new Point(150, 222);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(85, 30);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // btnClose
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(224, 67, 67);
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Image = Resources.btn_close_normal;
            this.btnClose.Location = new Point(349, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(40, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // FormFindKey
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(389, 275);
            this.Controls.Add(this.labTitle);
            this.Controls.Add(this.wtxtEmail);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.labQuestion);
            this.Controls.Add(this.txtAnswer);
            this.Controls.Add(this.txtNewKey);
            this.Controls.Add(this.labMsg);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClose);
            this.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FormFindKey";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "密码找回";
            this.LocationChanged += new EventHandler(this.FormFindKey_LocationChanged);
            this.MouseDown += new MouseEventHandler(this.FormFindKey_MouseDown);
            this.MouseMove += new MouseEventHandler(this.FormFindKey_MouseMove);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
