// FormMain's state, its start (load of the account), skin, tray, the run timer and the phone code
// sender.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyriNix
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// What one point earns.
        /// </summary>
        private const double PointEarn = 0.01;

        private MyDataSql myData;
        private bool isAct;
        private short skinNum;
        private string userPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"user\");
        private Random random = new Random();
        private List<Button> navBtn = new List<Button>();
        private int verScore = 10;
        private int appVer = Mbase.APPVER;
        private string moid = Mbase.GetMoAddress();
        private string liveUrl = "";
        private bool refpayrec = true;
        private string[] payrecls;
        private string[] gjLs;
        private string gjInfoStr;
        private int intRefgj;
        private long timeStamp;
        private int totalPoint;
        private int todayPoint;
        private double myEarn;
        private double todayProfit;
        private double todayMyEarn;
        private string appDate;
        private int refPaying;
        private bool getCode;
        private string phoneCode;
        private System.Windows.Forms.Timer getCodeTimer;
        private int runSeconds;

        public FormMain(MyDataSql myData, bool isAct, short skinNum)
        {
            this.InitializeComponent();
            this.myData = myData;
            this.isAct = isAct;
            this.skinNum = skinNum;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            this.SetSkin(this.skinNum);
            this.iniLvPay();
            if (!System.IO.Directory.Exists(this.userPath))
            {
                System.IO.Directory.CreateDirectory(this.userPath);
            }
            Func<string, string> row = key => this.myData.MyQuery(Network.UserEmail, key);
            this.labUserName.Text = string.IsNullOrEmpty(row("shareNickName")) ? "匿名用户" : row("shareNickName");
            this.labID.Text = row("name");
            this.txtAName.Text = row("shareNickName");
            this.txtAPhone.Text = row("phoneNum");
            this.txtADianHua.Text = row("fixedPhone");
            this.txtAQQ.Text = row("qqNum");
            this.txtAZhenName.Text = row("realName");
            this.txtAddress.Text = row("address");
            this.txtAPostalCode.Text = row("postalCode");
            this.labQuestion.Text = row("MyQuestion1");
            if (!string.IsNullOrEmpty(row("paytype")))
            {
                this.cbBankName.SelectedIndex = Convert.ToInt32(row("paytype"));
                this.txtBankUser.Text = row("payuser");
                this.txtBank.Text = row("paybank");
                this.txtBankAccount.Text = row("payaccount");
                this.cbBankName.Enabled = false;
                this.txtBankUser.Enabled = false;
                this.txtBank.Enabled = false;
                this.txtBankAccount.Enabled = false;
                this.btnBankOk.Enabled = false;
                this.labBankTip.Visible = false;
            }
            this.picbHead.ImageLocation = Mbase.GetReg("HeadPic");
            this.totalPoint = Convert.ToInt32(row("MyCharts"));
            this.myEarn = Convert.ToDouble(row("MyEarn"));
            this.appDate = Mbase.GetTime(Network.GetStr(3)).ToString("yyyy-MM-dd");
            if (row("MyCalendarMark") == this.appDate)
            {
                this.todayPoint = Convert.ToInt32(row("MyPointToday"));
                this.todayMyEarn = Convert.ToDouble(row("MyTodayEarn"));
                this.todayProfit = Convert.ToDouble(row("MyTodayProfit"));
            }
            this.labMyEarn.Text = this.myEarn.ToString("#0.0");
            this.labGearn.Text = this.labMyEarn.Text;
            this.refClass();
            string[] ipArea = (Network.GetHtml(Variable.问小王之纯真服务器(), "IpArea") ?? "|").Split('|');
            this.labIP.Text = ipArea[0];
            this.labArea.Text = ipArea.Length > 1 ? ipArea[1] : "";
            this.gjInfoStr = Network.GetStr(5);
            this.SetCharts(Network.GetStr(4).Split('|'));
        }

        public void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Shows the skin's picture and keeps the choice for the next start.
        /// </summary>
        public void SetSkin(short skinNum)
        {
            this.BackgroundImage = SyriNix.SetSkin.SkinImage(skinNum);
            AppConfig.SetValue("SkinNum", skinNum.ToString());
        }

        /// <summary>
        /// The nickname of a QQ number, empty when unknown or unreachable.
        /// </summary>
        public string getQQInfo(string qq)
        {
            return (Network.GetHtml(AppConfig.GetValue("QQServer") + qq, "QQ") ?? "").Trim();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.notifyIcon1.Visible = false;
        }

        /// <summary>
        /// The run timer: a point a second, its earnings, the class badge, and every minute the
        /// figures to the registry and the database.
        /// </summary>
        private void timerSec_Tick(object sender, EventArgs e)
        {
            this.timeStamp++;
            this.runSeconds++;
            this.tslStatus.Text = "已运行" + this.FormatTime(this.runSeconds);
            string today = Mbase.TimestampToDateTime(this.timeStamp).ToString("yyyy-MM-dd");
            if (today != this.appDate)
            {
                this.appDate = today;
                this.todayPoint = 0;
                this.todayMyEarn = 0;
                this.todayProfit = 0;
            }
            this.todayPoint++;
            this.totalPoint++;
            this.myEarn += PointEarn;
            this.todayMyEarn += PointEarn;
            // Less the 3% fee and the 5% share that a withdrawal takes.
            this.todayProfit = this.todayMyEarn * 0.92;
            this.labMyEarn.Text = this.myEarn.ToString("#0.0");
            this.labGearn.Text = this.labMyEarn.Text;
            this.refClass();
            if (this.runSeconds % 60 == 0)
            {
                this.upUserData();
            }
        }

        /// <summary>
        /// Sends the code (phoneCode) to the phone in txtAPhone through the service.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string phone = (string)this.Invoke(new Func<string>(() => this.txtAPhone.Text.Trim()));
            e.Result = Network.GetHtml(Network.GetStr(1) + "sms.aspx?phone=" + Uri.EscapeDataString(phone) + "&code=" + this.phoneCode, "Sms");
        }

        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((e.Result as string) != "ok")
            {
                MessageBox.Show("验证码发送失败,请检查手机号或稍后再试.", "友情链接", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
