/*
 * A borderless login window that checks an entered email and password through a MyDataSql lookup
 * run on a BackgroundWorker. The load flag selects between two passes. On Load, if
 * Network.UserEmail already holds an address containing "@", the worker builds MyDataSql for that
 * cached user, and the completion handler refills the boxes and checkboxes from registry values.
 * After a Login click, load is false, and the completion handler compares the password box with
 * the stored key, writes registry entries and closes with IsLogin set. The registration and
 * password-recovery dialogs can replace myData and the account text, and callers read IsLogin,
 * MyData and IsAct after closing.
 */
namespace SyriNix
{
    using SyriNix.Controls;
    using SyriNix.Properties;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class FormLogin : Form
    {
        /// <summary>
        /// Created in FormLogin_Load rather than the constructor, so btnLogin_Click depends on Load
        /// having run before any click.
        /// </summary>
        private BackgroundWorker loginBgWorker;
        /// <summary>
        /// Connection value handed to every MyDataSql the worker builds.
        /// </summary>
        private string dataCon;
        /// <summary>
        /// Becomes true only in the completion branch where the typed password matches the stored
        /// key.
        /// </summary>
        private bool isLogin;
        private MyDataSql myData;
        /// <summary>
        /// When true, Load disables the account box so only the password can be changed.
        /// </summary>
        private bool reKey;
        /// <summary>
        /// Email that the current myData was built for. DoWork compares Network.UserEmail against
        /// it to decide whether a new MyDataSql is needed, and the load pass clears it when the
        /// lookup fails.
        /// </summary>
        private string cacheUser;
        /// <summary>
        /// Passed into every MyDataSql, then replaced by the stored activation value after a
        /// successful login.
        /// </summary>
        private bool isAct;
        /// <summary>
        /// Picks the background in Load: values 0 to 9 map to images, and anything else falls back
        /// to the default.
        /// </summary>
        private short skinNum;
        /// <summary>
        /// True from construction until the first Login click, and it never returns to true; both
        /// worker handlers branch on it.
        /// </summary>
        private bool load;
        private IContainer components;
        private Panel panel1;
        private Button btnClose;
        private PictureBox pictureBox1;
        private Button btnLogin;
        private CheckBox cbAutoLogin;
        private CheckBox cbRemPassword;
        private PictureBox picbLoginHead;
        private Button btnForPassword;
        private Button btnReg;
        private Label labMsg;
        private ProgressBar pbarLogin;
        private Button btnLoginHelp;
        private WaterTextBox wtxtKey;
        private WaterTextBox wtxtUserAccout;

        [DllImport("user32.dll", EntryPoint="AnimateWindow")]
        private static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);
        /// <summary>
        /// load is set before InitializeComponent, so an auto-restore started from Load takes the
        /// restore path.
        /// </summary>
        public FormLogin(bool isAct, short skinNum, bool reKey = false)
        {
            this.dataCon = string.Empty;
            this.load = true;
            this.InitializeComponent();
            this.skinNum = skinNum;
            this.reKey = reKey;
            this.isAct = isAct;
            this.dataCon = Network.GetStr(2);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void btnForPassword_Click(object sender, EventArgs e)
        {
            // An empty Network.InitStr makes this button do nothing; registration and login apply
            // the same check.
            if (!string.IsNullOrEmpty(Network.InitStr))
            {
                FormFindKey key = new FormFindKey(this.skinNum, base.Location);
                // The dialog reports points that ff_KeyEvent copies into this form's Location, so
                // the login window follows it.
                key.KeyEvent += new KeyDelgate(this.ff_KeyEvent);
                key.ShowDialog();
                // On success, the dialog's MyDataSql is adopted, and the password and remember
                // flag are cleared so a previously remembered password is not kept.
                if (key.ResKeyed)
                {
                    this.wtxtUserAccout.Text = Network.UserEmail;
                    this.myData = key.Mysql;
                    this.wtxtKey.Text = "";
                    this.cbRemPassword.Checked = false;
                }
            }
        }

        private void btnForPassword_MouseEnter(object sender, EventArgs e)
        {
            this.btnForPassword.ForeColor = Color.White;
        }

        private void btnForPassword_MouseLeave(object sender, EventArgs e)
        {
            this.btnForPassword.ForeColor = Color.DodgerBlue;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // Switches the worker and completion handler to the password-check path for the rest
            // of the form's life.
            this.load = false;
            if (string.IsNullOrEmpty(Network.InitStr))
            {
                this.labMsg.Text = "网络连接异常。SOCKET请求被拒绝，可能该SOCKET端口没有开放。请检查您的网络环境，确保http://www.service.example可以正常访问,能正常访问说明网络没问题，重启试试，还不行就是您的网络受限，联系网管或安装一个代理程序。";
            }
            else
            {
                // Stored trimmed in Network.UserEmail before validation so DoWork and the
                // completion handler read the same value.
                Network.UserEmail = this.wtxtUserAccout.Text.Trim();
                if (string.IsNullOrEmpty(Network.UserEmail))
                {
                    this.labMsg.Text = "请输入邮箱帐号！";
                }
                else if (string.IsNullOrEmpty(this.wtxtKey.Text))
                {
                    this.labMsg.Text = "请输入您的密码！";
                }
                else if (!this.loginBgWorker.IsBusy)
                {
                    this.labMsg.Text = "正在登录中...";
                    this.pbarLogin.Visible = true;
                    this.btnLogin.Enabled = false;
                    this.loginBgWorker.RunWorkerAsync();
                }
            }
        }

        private void btnLoginHelp_Click(object sender, EventArgs e)
        {
            // Concatenates Network.GetStr(1) with a page name and hands the result to the shell to
            // open.
            Process.Start(Network.GetStr(1) + "login_help.jsp");
        }

        private void btnLoginHelp_MouseEnter(object sender, EventArgs e)
        {
            this.btnLoginHelp.ForeColor = Color.White;
        }

        private void btnLoginHelp_MouseLeave(object sender, EventArgs e)
        {
            this.btnLoginHelp.BackColor = Color.Transparent;
            this.btnLoginHelp.ForeColor = Color.Teal;
        }

        private void btnReg_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Network.InitStr))
            {
                FormReg reg = new FormReg(this.skinNum, base.Location);
                reg.RegEvent += new RegDelegate(this.fr_RegEvent);
                reg.ShowDialog();
                // A non-empty RegEmail marks a finished registration: the new account fills the
                // box, and the help button, hidden at design time, appears.
                if (!string.IsNullOrEmpty(reg.RegEmail))
                {
                    this.myData = reg.Mysql;
                    this.wtxtUserAccout.Text = reg.RegEmail;
                    this.btnLoginHelp.Visible = true;
                }
            }
        }

        private void btnReg_MouseEnter(object sender, EventArgs e)
        {
            this.btnReg.ForeColor = Color.White;
        }

        private void btnReg_MouseLeave(object sender, EventArgs e)
        {
            this.btnReg.ForeColor = Color.OrangeRed;
        }

        private void cbAutoLogin_CheckedChanged(object sender, EventArgs e)
        {
            // Auto login implies remember password. This handler and the next keep the two boxes
            // consistent, and their conditions stop the mutual CheckedChanged calls after one
            // round.
            if (this.cbAutoLogin.Checked)
            {
                this.cbRemPassword.Checked = true;
            }
        }

        private void cbRemPassword_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking remember password also drops auto login.
            if (!this.cbRemPassword.Checked)
            {
                this.cbAutoLogin.Checked = false;
            }
        }

        private void ff_KeyEvent(Point keyPoint)
        {
            base.Location = keyPoint;
        }

        private void FormLogin_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Flags are saved only once a User_email entry exists, which the successful-login
            // branch writes before closing.
            if (Mbase.IsExistReg("User_email"))
            {
                Mbase.SetReg("isRemPw", this.cbRemPassword.Checked.ToString());
                Mbase.SetReg("isAutoLogin", this.cbAutoLogin.Checked.ToString());
            }
            // AW_HIDE slides the window out vertically over 300 ms.
            AnimateWindow(base.Handle, 300, Mbase.AW_SLIDE | Mbase.AW_HIDE | Mbase.AW_VER_POSITIVE);
        }

        private void FormLogin_Load(object sender, EventArgs e)
        {
            // Snapshot used by the load pass of DoWork; it is later compared with the typed email
            // to skip rebuilding myData.
            this.cacheUser = Network.UserEmail;
            if (this.reKey)
            {
                this.wtxtUserAccout.Enabled = false;
            }
            this.loginBgWorker = new BackgroundWorker();
            this.loginBgWorker.WorkerSupportsCancellation = true;
            this.loginBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.LoginBgWorker_RunWorkerCompleted);
            this.loginBgWorker.DoWork += new DoWorkEventHandler(this.LoginBgWorker_DoWork);
            // Auto-restore needs a cached email containing "@". For example, an empty value or
            // "guest" skips it, and the form waits idle with load still true.
            if (!string.IsNullOrEmpty(this.cacheUser) && (this.cacheUser.Contains("@") && !this.loginBgWorker.IsBusy))
            {
                this.labMsg.Text = "正在尝试自动登录...";
                this.pbarLogin.Visible = true;
                this.btnLogin.Enabled = false;
                this.loginBgWorker.RunWorkerAsync();
            }
            switch (this.skinNum)
            {
                case 0:
                    this.BackgroundImage = Resources.default_bg;
                    break;

                case 1:
                    this.BackgroundImage = Resources.chinared_bg;
                    break;

                case 2:
                    this.BackgroundImage = Resources.app_bg;
                    break;

                case 3:
                    this.BackgroundImage = Resources.app_bg_apple005;
                    break;

                case 4:
                    this.BackgroundImage = Resources.tool;
                    break;

                case 5:
                    this.BackgroundImage = Resources.file;
                    break;

                case 6:
                    this.BackgroundImage = Resources.safe;
                    break;

                case 7:
                    this.BackgroundImage = Resources.opti;
                    break;

                case 8:
                    this.BackgroundImage = Resources.visual;
                    break;

                case 9:
                    this.BackgroundImage = Resources.black;
                    break;

                default:
                    this.BackgroundImage = Resources.default_bg;
                    break;
            }
            // Slides the window in as it first appears.
            AnimateWindow(base.Handle, 300, Mbase.AW_SLIDE | Mbase.AW_VER_NEGATIVE);
        }

        private void fr_RegEvent(Point regPoint)
        {
            base.Location = regPoint;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires wtxtKey.TextChanged to the account box's handler so editing
        /// either box clears a status message, and it makes btnLogin the AcceptButton so Enter
        /// starts a login.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.btnLoginHelp = new Button();
            this.btnForPassword = new Button();
            this.btnReg = new Button();
            this.btnLogin = new Button();
            this.cbAutoLogin = new CheckBox();
            this.cbRemPassword = new CheckBox();
            this.picbLoginHead = new PictureBox();
            this.btnClose = new Button();
            this.pictureBox1 = new PictureBox();
            this.labMsg = new Label();
            this.pbarLogin = new ProgressBar();
            this.wtxtKey = new WaterTextBox();
            this.wtxtUserAccout = new WaterTextBox();
            this.panel1.SuspendLayout();
            ((ISupportInitialize) this.picbLoginHead).BeginInit();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            base.SuspendLayout();
            this.panel1.BackColor = Color.Transparent;
            this.panel1.BackgroundImage = Resources.login_bg_bot;
            this.panel1.Controls.Add(this.wtxtKey);
            this.panel1.Controls.Add(this.wtxtUserAccout);
            this.panel1.Controls.Add(this.btnLoginHelp);
            this.panel1.Controls.Add(this.btnForPassword);
            this.panel1.Controls.Add(this.btnReg);
            this.panel1.Controls.Add(this.btnLogin);
            this.panel1.Controls.Add(this.cbAutoLogin);
            this.panel1.Controls.Add(this.cbRemPassword);
            this.panel1.Controls.Add(this.picbLoginHead);
            this.panel1.Location = new Point(0, 0x7b);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x185, 0x98);
            this.panel1.TabIndex = 0;
            this.btnLoginHelp.BackColor = Color.Transparent;
            this.btnLoginHelp.FlatAppearance.BorderSize = 0;
            this.btnLoginHelp.FlatAppearance.MouseDownBackColor = Color.DarkSlateGray;
            this.btnLoginHelp.FlatAppearance.MouseOverBackColor = Color.Teal;
            this.btnLoginHelp.FlatStyle = FlatStyle.Flat;
            this.btnLoginHelp.ForeColor = Color.Teal;
            this.btnLoginHelp.Location = new Point(0x10, 0x74);
            this.btnLoginHelp.Name = "btnLoginHelp";
            this.btnLoginHelp.Size = new Size(0x55, 0x19);
            this.btnLoginHelp.TabIndex = 8;
            this.btnLoginHelp.Text = "在线帮助";
            this.btnLoginHelp.UseVisualStyleBackColor = false;
            this.btnLoginHelp.Visible = false;
            this.btnLoginHelp.Click += new EventHandler(this.btnLoginHelp_Click);
            this.btnLoginHelp.MouseEnter += new EventHandler(this.btnLoginHelp_MouseEnter);
            this.btnLoginHelp.MouseLeave += new EventHandler(this.btnLoginHelp_MouseLeave);
            this.btnForPassword.BackColor = Color.Transparent;
            this.btnForPassword.FlatAppearance.BorderSize = 0;
            this.btnForPassword.FlatAppearance.MouseDownBackColor = Color.SteelBlue;
            this.btnForPassword.FlatAppearance.MouseOverBackColor = Color.DodgerBlue;
            this.btnForPassword.FlatStyle = FlatStyle.Flat;
            this.btnForPassword.ForeColor = Color.DodgerBlue;
            this.btnForPassword.Location = new Point(0xc5, 0x74);
            this.btnForPassword.Name = "btnForPassword";
            this.btnForPassword.Size = new Size(0x55, 0x19);
            this.btnForPassword.TabIndex = 7;
            this.btnForPassword.Text = "密码找回";
            this.btnForPassword.UseVisualStyleBackColor = false;
            this.btnForPassword.Click += new EventHandler(this.btnForPassword_Click);
            this.btnForPassword.MouseEnter += new EventHandler(this.btnForPassword_MouseEnter);
            this.btnForPassword.MouseLeave += new EventHandler(this.btnForPassword_MouseLeave);
            this.btnReg.BackColor = Color.Transparent;
            this.btnReg.FlatAppearance.BorderSize = 0;
            this.btnReg.FlatAppearance.MouseDownBackColor = Color.Peru;
            this.btnReg.FlatAppearance.MouseOverBackColor = Color.OrangeRed;
            this.btnReg.FlatStyle = FlatStyle.Flat;
            this.btnReg.Font = new Font("微软雅黑", 9f, FontStyle.Bold, GraphicsUnit.Point, 0x86);
            this.btnReg.ForeColor = Color.OrangeRed;
            this.btnReg.Location = new Point(0x120, 0x74);
            this.btnReg.Name = "btnReg";
            this.btnReg.Size = new Size(0x55, 0x19);
            this.btnReg.TabIndex = 6;
            this.btnReg.Text = "免费注册";
            this.btnReg.UseVisualStyleBackColor = false;
            this.btnReg.Click += new EventHandler(this.btnReg_Click);
            this.btnReg.MouseEnter += new EventHandler(this.btnReg_MouseEnter);
            this.btnReg.MouseLeave += new EventHandler(this.btnReg_MouseLeave);
            this.btnLogin.BackColor = Color.Transparent;
            this.btnLogin.FlatAppearance.BorderSize = 0;
            this.btnLogin.FlatAppearance.MouseDownBackColor = Color.FromArgb(0x40, 0, 0);
            this.btnLogin.FlatAppearance.MouseOverBackColor = Color.FromArgb(0xc0, 0, 0);
            this.btnLogin.FlatStyle = FlatStyle.System;
            this.btnLogin.Font = new Font("微软雅黑", 13f);
            this.btnLogin.ForeColor = SystemColors.Info;
            this.btnLogin.Location = new Point(0x12a, 12);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size(0x4b, 0x34);
            this.btnLogin.TabIndex = 3;
            this.btnLogin.Text = "登录";
            this.btnLogin.UseVisualStyleBackColor = false;
            this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
            this.cbAutoLogin.AutoSize = true;
            this.cbAutoLogin.BackColor = Color.Transparent;
            this.cbAutoLogin.ForeColor = Color.DimGray;
            this.cbAutoLogin.Location = new Point(0xd7, 70);
            this.cbAutoLogin.Name = "cbAutoLogin";
            this.cbAutoLogin.Size = new Size(0x4b, 0x15);
            this.cbAutoLogin.TabIndex = 5;
            this.cbAutoLogin.Text = "自动登录";
            this.cbAutoLogin.UseVisualStyleBackColor = false;
            this.cbAutoLogin.CheckedChanged += new EventHandler(this.cbAutoLogin_CheckedChanged);
            this.cbRemPassword.AutoSize = true;
            this.cbRemPassword.BackColor = Color.Transparent;
            this.cbRemPassword.ForeColor = Color.DimGray;
            this.cbRemPassword.Location = new Point(0x75, 70);
            this.cbRemPassword.Name = "cbRemPassword";
            this.cbRemPassword.Size = new Size(0x4b, 0x15);
            this.cbRemPassword.TabIndex = 4;
            this.cbRemPassword.Text = "记住密码";
            this.cbRemPassword.UseVisualStyleBackColor = false;
            this.cbRemPassword.CheckedChanged += new EventHandler(this.cbRemPassword_CheckedChanged);
            this.picbLoginHead.BackColor = Color.Transparent;
            this.picbLoginHead.BackgroundImage = Resources.default_head;
            this.picbLoginHead.BackgroundImageLayout = ImageLayout.Stretch;
            this.picbLoginHead.ErrorImage = Resources.default_head;
            this.picbLoginHead.InitialImage = Resources.loader;
            this.picbLoginHead.Location = new Point(20, 11);
            this.picbLoginHead.Margin = new Padding(0);
            this.picbLoginHead.Name = "picbLoginHead";
            this.picbLoginHead.Size = new Size(0x4e, 0x4e);
            this.picbLoginHead.SizeMode = PictureBoxSizeMode.StretchImage;
            this.picbLoginHead.TabIndex = 0;
            this.picbLoginHead.TabStop = false;
            this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnClose.BackColor = Color.Transparent;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(0x99, 0x3d, 0x3d);
            this.btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(0xe0, 0x43, 0x43);
            this.btnClose.FlatStyle = FlatStyle.Flat;
            this.btnClose.Image = Resources.btn_close_normal;
            this.btnClose.Location = new Point(0x15b, 0);
            this.btnClose.Margin = new Padding(3, 0, 3, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Padding = new Padding(0, 3, 0, 0);
            this.btnClose.Size = new Size(40, 0x17);
            this.btnClose.TabIndex = 10;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.pictureBox1.Anchor = AnchorStyles.Top;
            this.pictureBox1.BackColor = Color.Transparent;
            this.pictureBox1.Image = Resources.login_head;
            this.pictureBox1.Location = new Point(0x56, 0x2d);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0xd8, 0x23);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            this.labMsg.Anchor = AnchorStyles.Top;
            this.labMsg.BackColor = Color.Transparent;
            this.labMsg.ForeColor = Color.Cornsilk;
            this.labMsg.Location = new Point(20, 0x65);
            this.labMsg.Name = "labMsg";
            this.labMsg.Size = new Size(0x161, 0x11);
            this.labMsg.TabIndex = 9;
            this.labMsg.Text = "绿色安全，定制用户操作，交易、浏览全自动！";
            this.labMsg.TextAlign = ContentAlignment.MiddleCenter;
            this.pbarLogin.Location = new Point(1, 0x7b);
            this.pbarLogin.Margin = new Padding(3, 2, 1, 3);
            this.pbarLogin.MarqueeAnimationSpeed = 20;
            this.pbarLogin.Name = "pbarLogin";
            this.pbarLogin.Size = new Size(0x183, 3);
            this.pbarLogin.Style = ProgressBarStyle.Marquee;
            this.pbarLogin.TabIndex = 5;
            this.pbarLogin.Visible = false;
            this.wtxtKey.ImeMode = ImeMode.NoControl;
            this.wtxtKey.Location = new Point(0x75, 0x29);
            this.wtxtKey.MaxLength = 0x12;
            this.wtxtKey.Name = "wtxtKey";
            this.wtxtKey.Size = new Size(0xa5, 0x17);
            this.wtxtKey.TabIndex = 2;
            this.wtxtKey.UseSystemPasswordChar = true;
            this.wtxtKey.WaterText = "";
            this.wtxtKey.TextChanged += new EventHandler(this.wtxtUserAccout_TextChanged);
            this.wtxtUserAccout.ImeMode = ImeMode.Disable;
            this.wtxtUserAccout.Location = new Point(0x75, 11);
            this.wtxtUserAccout.MaxLength = 60;
            this.wtxtUserAccout.Name = "wtxtUserAccout";
            this.wtxtUserAccout.Size = new Size(0xa5, 0x17);
            this.wtxtUserAccout.TabIndex = 1;
            this.wtxtUserAccout.WaterText = "邮箱";
            this.wtxtUserAccout.TextChanged += new EventHandler(this.wtxtUserAccout_TextChanged);
            base.AcceptButton = this.btnLogin;
            base.AutoScaleDimensions = new SizeF(7f, 17f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = Resources.default_bg;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            base.ClientSize = new Size(0x185, 0x113);
            base.Controls.Add(this.pbarLogin);
            base.Controls.Add(this.labMsg);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.btnClose);
            base.Controls.Add(this.panel1);
            base.DoubleBuffered = true;
            base.Font = new Font("微软雅黑", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Margin = new Padding(3, 4, 3, 4);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FormLogin";
            this.Padding = new Padding(0, 1, 0, 0);
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "登录";
            base.FormClosed += new FormClosedEventHandler(this.FormLogin_FormClosed);
            base.Load += new EventHandler(this.FormLogin_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize) this.picbLoginHead).EndInit();
            ((ISupportInitialize) this.pictureBox1).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Runs off the UI thread and touches no controls; it only builds myData, updates cacheUser
        /// and registry values, and sets e.Cancel. The completion handler decides on myData and
        /// Network.InitStr, not on e.Cancelled.
        /// </summary>
        private void LoginBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (this.load)
            {
                this.myData = new MyDataSql(this.dataCon, "User_email", this.cacheUser, this.isAct);
                // A failed lookup clears cacheUser and the reade_mess and isAutoLogin entries, so
                // the next start does not try auto login again.
                if (!this.myData.DataOK)
                {
                    this.cacheUser = null;
                    Mbase.SetReg("reade_mess", "");
                    Mbase.SetReg("isAutoLogin", "");
                    e.Cancel = true;
                }
                else if (this.myData.MyQuery(this.cacheUser, "User_email") == "MysqlWrong")
                {
                    Network.InitStr = null;
                    Mbase.SetReg("User_email", "连接数据库失败。请检查您网络是否正常后重启软件，如果仍不能解决问题，建议访问http://www.service.example/bbs.htm网站或请的电子邮箱support@service.example联系我们...");
                    Mbase.SetReg("reade_mess", "");
                    Mbase.SetReg("isAutoLogin", "");
                    e.Cancel = true;
                }
            }
            else if (Network.UserEmail != this.cacheUser)
            {
                this.myData = new MyDataSql(this.dataCon, "User_email", Network.UserEmail, this.isAct);
                if (!this.myData.DataOK)
                {
                    // Flags are cleared only if the reade_mess entry already exists.
                    if (Mbase.IsExistReg("reade_mess"))
                    {
                        Mbase.SetReg("reade_mess", "");
                        Mbase.SetReg("isAutoLogin", "");
                    }
                    e.Cancel = true;
                }
                else
                {
                    // If the query reports "MysqlWrong", the lookup is rebuilt once with the
                    // negated isAct.
                    if (this.myData.MyQuery(Network.UserEmail, "User_email") == "MysqlWrong")
                    {
                        this.myData = new MyDataSql(this.dataCon, "User_email", Network.UserEmail, !this.isAct);
                    }
                    // Recorded so a second click with the same email skips the rebuild.
                    this.cacheUser = Network.UserEmail;
                    // Cached salt and head image belong to the previous account, so both are
                    // blanked when switching.
                    if (Mbase.IsExistReg("User_email"))
                    {
                        Mbase.SetReg("salt", "");
                        Mbase.SetReg("user_head", "");
                    }
                }
            }
        }

        private void LoginBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.pbarLogin.Visible = false;
            this.btnLogin.Enabled = true;
            // myData is null when no MyDataSql was ever built, for example when the typed email
            // equals a cacheUser for which none was created.
            if ((this.myData == null) || !this.myData.DataOK)
            {
                this.labMsg.Text = "网络连接异常。请检查您是否可以正常访问http://www.service.example网站？如果不能访问请检查您的网络是否正常，如果能访问，说明您的网络受到限制，请安装代理或者通知您的网管管理员开放http://www.service.example网站后再试...";
            }
            else if (Network.InitStr == null)
            {
                this.labMsg.Text = "网络连接异常。SOCKET请求被拒绝，可能该SOCKET端口没有开放。请检查您的网络环境，确保http://www.service.example可以正常访问,能正常访问说明网络没问题，重启试试，还不行就是您的网络受限，联系网管或安装一个代理程序。";
            }
            else
            {
                // The restore pass only refills the form and never logs in; the user still has to
                // click Login.
                if (this.load)
                {
                    this.wtxtUserAccout.Text = Network.UserEmail;
                    if (Convert.ToBoolean(Mbase.GetReg("isRemPw")))
                    {
                        // The stored key is written back into the password box, so a later Login
                        // click compares it with itself.
                        this.wtxtKey.Text = this.myData.MyQuery(Network.UserEmail, "User_key");
                        this.cbRemPassword.Checked = true;
                    }
                    else
                    {
                        this.cbRemPassword.Checked = false;
                    }
                    if (Convert.ToBoolean(Mbase.GetReg("isAutoLogin")))
                    {
                        this.cbAutoLogin.Checked = true;
                    }
                    else
                    {
                        this.cbAutoLogin.Checked = false;
                    }
                    this.picbLoginHead.ImageLocation = Mbase.GetReg("user_head");
                    this.labMsg.Text = "绿色安全，定制用户操作，交易、浏览全自动！";
                }
                else if ((this.myData.MyQuery(Network.UserEmail, "User_email") == "MysqlWrong") || (this.wtxtKey.Text != this.myData.MyQuery(Network.UserEmail, "User_key")))
                {
                    this.labMsg.Text = "登录失败。如果您成功注册本系统的帐号，说明您的网络受限制，需要设置代理服务器或请您的网管解除http://www.service.example网站与Socket[1027]端口的限制！请检查您的帐户名或密码错误。您还可以发送邮件至user@mail.example或support@service.example与我们联系。。";
                }
                else
                {
                    // Success writes registry entries, reads activation from the stored field, and
                    // closes; FormClosed then saves the checkbox flags because User_email now
                    // exists.
                    this.isLogin = true;
                    Mbase.SetReg("User_email", Network.UserEmail);
                    Mbase.SetReg("reade_mess", "yes");
                    this.isAct = Convert.ToBoolean(this.myData.MyQuery(Network.UserEmail, "User_act_key"));
                    Mbase.SetReg("act", this.isAct.ToString());
                    this.labMsg.Text = "登录成功。正在验证激活状态...";
                    base.Close();
                }
            }
        }

        private void wtxtUserAccout_TextChanged(object sender, EventArgs e)
        {
            // Any status message other than the initial banner text is cleared when either box
            // changes.
            if (this.labMsg.Text != "绿色安全，定制用户操作，交易、浏览全自动！")
            {
                this.labMsg.Text = "";
            }
        }
        public bool IsLogin
        {
            get
            {
                return this.isLogin;
            }
        }

        public MyDataSql MyData
        {
            get
            {
                return this.myData;
            }
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Default hit-testing runs first, and only a client-area result is reported as
                // caption, so dragging anywhere on the borderless form moves it while the buttons
                // keep working.
                case Mbase.WM_NCHITTEST:
                {
                    base.DefWndProc(ref m);
                    if (m.Result.ToInt32() == Mbase.HTCLIENT)
                    {
                        m.Result = new IntPtr(Mbase.HTCAPTION);
                        return;
                    }
                    break;
                }
                // Non-client double-clicks are swallowed, so dragging by the client area cannot
                // maximize the window.
                case Mbase.WM_NCLBUTTONDBLCLK:
                    return;

                case 13:
                case 14:
                case 20:
                case 0x4e:
                    base.WndProc(ref m);
                    return;
            }
            base.WndProc(ref m);
        }

        public bool IsAct
        {
            get
            {
                return this.isAct;
            }
        }
    }
}
