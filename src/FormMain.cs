/*
 * Main form logic for the ad-forwarding client: stopping the timed forwarding loop, filling a
 * ranking list, editing and saving the account profile, running a verification-code countdown,
 * checking typed fields, turning points into a rank badge, choosing an avatar and cycling ad text
 * into a log box. Account data goes two ways: Mbase.SetReg writes registry values locally, and
 * myData.MyList collects key/value pairs that myData.MyAdd sends to the server under
 * Network.UserEmail. Each server write here is first checked with Network.IsConnectNetwork.
 * refGjInfo and StopEarn share the intRefgj cursor, so stopping always restarts the ad text from
 * its first entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SyriNix
{
    /// <summary>
    /// 核心程序
    /// </summary>
    public partial class FormMain : Form
    {
        /// <summary>
        /// 关闭转发延时赚取数值
        /// </summary>
        /// <param name="stat">原因</param>
        private void StopEarn(string stat)
        {
            // Both timers stop first so that no further tick can append ad lines or advance the
            // cursor after the separator line is written; the cursor is then reset to 0.
            this.timerSec.Stop();
            this.timerRefGjInfo.Stop();
            this.intRefgj = 0;
            this.txtGjInfo.AppendText(Environment.NewLine
                    + "─────█[ CODING BY DEVSTUDIO.EXAMPLE ]█──────" + Environment.NewLine);
            this.btnStartGj.Text = "转发广告";
            this.btnStartGj.ForeColor = Color.Black;
            // The status label shows the reason passed in by the caller, while the strip and tray
            // text go back to the fixed ready state.
            this.labRunStatus.Text = stat;
            this.labRunStatus.ForeColor = Color.Maroon;
            this.picBoxRunGIF.Enabled = false;
            this.tslStatus.Text = "准备转发广告!";
            this.tslStatus.Image = Properties.Resources.stop;
            this.notifyIcon1.Text = "准备转发广告 - Earning!";
        }

        /// <summary>
        /// Each entry is "name&gt;value": the part before '&gt;' becomes the item text and the part
        /// after becomes its sub-item. An entry without '&gt;' makes str[1] throw
        /// IndexOutOfRangeException.
        /// </summary>
        private void SetCharts(string[] chartsLs)
        {
            // A list of ten entries or fewer is treated as the weekly settlement period, and only
            // a message is shown; the list is left unchanged.
            if (chartsLs.Length > 10)
            {
                // BeginUpdate/EndUpdate hold back redrawing so the list paints once after all
                // items are added, not once per item.
                this.lvCharts.BeginUpdate();
                for (int k = 0; k < chartsLs.Length; k++)
                {
                    string[] str = chartsLs[k].Split('>');
                    ListViewItem item = new ListViewItem();
                    // The first five ranks get their own image (indexes 0 to 4) and orange-red
                    // text; every later entry shares image 5. For example, k = 2 uses image 2, and
                    // k = 7 uses image 5.
                    if (k < 5)
                    {
                        item.ImageIndex = k;
                        item.ForeColor = Color.OrangeRed;
                    }
                    else
                    {
                        item.ImageIndex = 5;
                    }
                    item.Text = str[0];
                    item.SubItems.Add(str[1]);
                    this.lvCharts.Items.Add(item);
                }
                this.lvCharts.EndUpdate();
            }
            else
            {
                MessageBox.Show("本周已经结算,上周统计，明日恢复！", "友情链接", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
        #region//界面控制区
        /// <summary>
        /// The button toggles between modes through its Tag: "Save" checks, uploads and locks the
        /// fields, and any other tag only unlocks them for editing through userInfoControl(true).
        /// </summary>
        private void btnAOK_Click(object sender, EventArgs e)
        {
            if (this.btnAOK.Tag.Equals("Save"))
            {
                // The QQ number and mobile number are the only required fields; the others may be
                // empty and are still sent as empty strings.
                if (string.IsNullOrEmpty(this.txtAQQ.Text.Trim()))
                {
                    MessageBox.Show("必须输入您的QQ号，不能为空.", "友情链接", MessageBoxButtons.OK);
                    return;
                }
                if (string.IsNullOrEmpty(this.txtAPhone.Text.Trim()))
                {
                    MessageBox.Show("必须输入您的联系手机，不能为空.", "友情链接", MessageBoxButtons.OK);
                    return;
                }
                if (Network.IsConnectNetwork("https://passport.devstudio.example"))
                {
                    // If the QQ number changed but the nickname still matches the one stored on
                    // the server, the nickname belongs to the old number, so it is cleared and
                    // looked up again below.
                    if (this.txtAQQ.Text.Trim() != this.myData.MyQuery(Network.UserEmail, "qqNum")
                        && this.txtAName.Text.Trim() == this.myData.MyQuery(Network.UserEmail, "shareNickName"))
                    {
                        this.txtAName.Text = "";
                    }
                    if (string.IsNullOrEmpty(this.txtAName.Text.Trim()))
                    {
                        // getQQInfo is only asked when the nickname is empty; an empty reply keeps
                        // the field empty, and the label later shows the anonymous name.
                        string qqname = getQQInfo(this.txtAQQ.Text.Trim());
                        if (!string.IsNullOrEmpty(qqname))
                        {
                            this.txtAName.Text = qqname;
                        }
                    }
                    // All seven profile fields are collected into one list and sent in a single
                    // MyAdd call under the logged-in email.
                    List<string[]> infoarr = new List<string[]>();
                    myData.MyList(infoarr, "shareNickName", this.txtAName.Text.Trim());
                    myData.MyList(infoarr, "phoneNum", this.txtAPhone.Text.Trim());
                    myData.MyList(infoarr, "fixedPhone", this.txtADianHua.Text.Trim());
                    myData.MyList(infoarr, "qqNum", this.txtAQQ.Text.Trim());
                    myData.MyList(infoarr, "realName", this.txtAZhenName.Text.Trim());
                    myData.MyList(infoarr, "address", this.txtAddress.Text.Trim());
                    myData.MyList(infoarr, "postalCode", this.txtAPostalCode.Text.Trim());
                    myData.MyAdd(Network.UserEmail, infoarr);
                    MessageBox.Show("账户资料已保存至服务器.", "友情链接", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (!string.IsNullOrEmpty(this.txtAddress.Text.Trim()))
                    {
                        // A tooltip shows an address longer than 16 characters; a shorter or empty
                        // address removes it.
                        toolTip1.SetToolTip(this.label63, this.txtAddress.Text.Length > 16 ? this.txtAddress.Text : null);
                    }
                    else
                    {
                        toolTip1.SetToolTip(this.label63, null);
                    }
                    // Locking the fields also sets the Tag back to "Update", so the next click
                    // reopens editing instead of saving again.
                    this.userInfoControl(false);
                    if (!string.IsNullOrEmpty(this.txtAName.Text.Trim()))
                    {
                        this.labUserName.Text = this.txtAName.Text.Trim();
                    }
                    else
                    {
                        this.labUserName.Text = "匿名用户";
                    }
                    // The avatar URL is built from the QQ number just saved, so changing that
                    // number also changes the displayed head picture.
                    string url = ("http://q1.qlogo.cn/g?b=qq&nk=" + this.txtAQQ.Text.Trim()) + "&s=140";//获取更换的头像路径
                    this.picbHead.ImageLocation = url;
                    // This writes the same "HeadPic" key that picbHead_Click writes, so whichever
                    // avatar was set last is the one stored.
                    Mbase.SetReg("HeadPic", url);
                }
                else
                {
                    MessageBox.Show("连接服务器失败,请确保网络稳定或者联系管理员.", "友情链接", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                this.userInfoControl(true);
            }
        }
        /// <summary>
        /// 完善信息界面控件调整
        /// </summary>
        /// <param name="onoff">true/false控制开启编辑</param>
        private void userInfoControl(bool onoff)
        {
            if (onoff)
            {
                this.txtAName.Enabled = true;
                this.txtAPhone.Enabled = true;
                this.txtADianHua.Enabled = true;
                this.txtAQQ.Enabled = true;
                this.txtAZhenName.Enabled = true;
                this.txtAddress.Enabled = true;
                this.txtAPostalCode.Enabled = true;
                this.btnAOK.Tag = "Save";
                this.btnAOK.Text = "完成保存";
            }
            else
            {
                this.txtAName.Enabled = false;
                this.txtAPhone.Enabled = false;
                this.txtADianHua.Enabled = false;
                this.txtAQQ.Enabled = false;
                this.txtAZhenName.Enabled = false;
                this.txtAddress.Enabled = false;
                this.txtAPostalCode.Enabled = false;
                this.btnAOK.Tag = "Update";
                this.btnAOK.Text = "修改信息";
            }
        }
        private void txtAPhone_Enter(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Before starting, the number is checked: an empty number is refused, and a number equal
        /// to the bound phone hides the code panel because nothing needs verifying.
        /// </summary>
        private void btnGetCode_Click(object sender, EventArgs e)
        {
            if (!getCode)
            {
                getCode = true;
            }
            if (this.getCodeTimer == null)
            {
                // The countdown timer is created once and reused, so the Tick handler is attached
                // only one time however often the button is clicked.
                this.getCodeTimer = new Timer();
                this.getCodeTimer.Tick += GetCodeTimer_Tick;
                this.getCodeTimer.Interval = 1000;
            }
            string phone = this.txtAPhone.Text.Trim();
            if (string.IsNullOrEmpty(phone))
            {
                MessageBox.Show("请输入更换手机号;新增客户请在个人信息录入页面填写!");
                return;
            }
            else if (phone == myData.MyQuery(Network.UserEmail, "phoneNum"))
            {
                MessageBox.Show("绑定手机一致,无需重复验证;如更新多个手机请新开账号！");
                this.panelCode.Visible = false;
                return;
            }

            // While the background worker is still busy, a click does nothing: no new code is made
            // and the countdown is not restarted.
            if (!bgWorker.IsBusy)
            {
                // Random.Next excludes its upper bound, so the code is a six-digit number from
                // 100000 to 999998.
                phoneCode = this.random.Next(100000, 999999).ToString();
                refPaying = 90;
                this.pbGetCode.Value = 0;
                this.pbGetCode.Visible = true;
                if (this.btnGetCode.Enabled)
                {
                    this.btnGetCode.Enabled = false;
                }
                this.getCodeTimer.Start();
                this.bgWorker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// refPaying starts at 90 and is shown before it is lowered, so the ticks display 90, 89 …
        /// 0 and the progress bar goes 0, 1 … 90. On the tick that shows 0 the timer stops and the
        /// button is re-enabled, about 91 seconds after the start.
        /// </summary>
        private void GetCodeTimer_Tick(object sender, EventArgs e)
        {
            this.btnGetCode.Text = "再次发送(" + refPaying.ToString() + "秒)";
            this.pbGetCode.Value = 90 - refPaying;
            if (refPaying <= 0)
            {
                this.getCodeTimer.Stop();
                this.btnGetCode.Enabled = true;
                this.pbGetCode.Visible = false;
                this.btnGetCode.Text = "发送验证码";
            }
            refPaying--;
        }
        //检查手机号是否正确格式
        private void txtAPhone_Leave(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtAPhone.Text))
            {
                long phoneNum = 0;
                // The number must parse as a long and be greater than 13000000000. "12345" fails
                // and the field is cleared, while a valid 11-digit number beginning with 13 or
                // higher passes.
                if (!long.TryParse(this.txtAPhone.Text.Trim(), out phoneNum) || phoneNum <= 13000000000)
                {
                    MessageBox.Show("您所输入的不是合法的手机号.");
                    this.txtAPhone.Text = string.Empty;
                    return;
                }
            }
        }
        private void txtADianHua_Leave(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtADianHua.Text))
            {
                long phoneNum = 0;
                // Unlike the mobile check, a failed landline, QQ or postal code check only warns
                // and keeps the typed text.
                if (!long.TryParse(this.txtADianHua.Text.Trim(), out phoneNum) || phoneNum <= 1000000)
                {
                    MessageBox.Show("请再次确定所输入的固定电话是否合法;如无注明请留空！");
                    return;
                }
            }
        }
        private void txtAQQ_Leave(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtAQQ.Text))
            {
                long qqNum = 0;
                if (!long.TryParse(this.txtAQQ.Text.Trim(), out qqNum) || qqNum <= 10000)
                {
                    MessageBox.Show("请再次确定是否是合法的QQ账户.");
                    return;
                }
            }
        }
        private void txtAPostalCode_Leave(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtAPostalCode.Text))
            {
                int po = 0;
                // Postal codes are parsed as int and must be above 10000, so "100000" passes and
                // "01000" (parsed as 1000) fails.
                if (!int.TryParse(this.txtAPostalCode.Text.Trim(), out po) || po <= 10000)
                {
                    MessageBox.Show("请再次确定邮政编码是否合法;如无注明请留空！");
                    return;
                }
            }
        }
        #endregion
        #region//自主方法区
        /// <summary>
        /// The duration is in seconds, and the largest unit reached decides the form. 45 gives
        /// "45秒", 3725 gives 1小时2分5秒, and 90061 gives 1天1小时1分, because the day form drops the
        /// seconds.
        /// </summary>
        private string FormatTime(int value)
        {
            string s = "";
            // m and h are taken modulo 60 and 24 so they hold only the remainder left after the
            // larger units. They are used only in the hour and day branches.
            int m = (value / 60) % 60;
            int h = (value / 3600) % 24;
            if (value < 60)
            {
                s = value + "秒";
            }
            else if (value >= 60 && value < 60 * 60)
            {
                s = (value / 60) + "分" + (value % 60) + "秒";
            }
            else if (value >= 60 * 60 && value < 60 * 60 * 24)
            {
                s = (value / (60 * 60)) + "小时" + m + "分" + (value % 60) + "秒";
            }
            else
            {
                s = (value / (60 * 60 * 24)) + "天" + h + "小时" + m + "分";
            }
            return s;
        }
        /// <summary>
        /// 刷新注册表的记录,记录/同步会员数据
        /// </summary>
        private void upUserData()
        {
            // The registry is written every time, whether or not the server can be reached, so the
            // local copy stays current while offline.
            Mbase.SetReg("MyCharts", this.totalPoint.ToString());
            Mbase.SetReg("MyEarn", this.myEarn.ToString("0.00"));
            Mbase.SetReg("MyTodayProfit", this.todayProfit.ToString("0.00"));
            Mbase.SetReg("MyPointToday", this.todayPoint.ToString());
            Mbase.SetReg("MyTodayEarn", this.todayMyEarn.ToString("0.00"));
            Mbase.SetReg("MyCalendarMark", this.appDate);
            if (Network.IsConnectNetwork("https://passport.devstudio.example"))
            {
                List<string[]> infoarr = new List<string[]>();
                myData.MyList(infoarr, "MyCharts", this.totalPoint.ToString());
                myData.MyList(infoarr, "MyEarn", this.myEarn.ToString("0.00"));
                myData.MyList(infoarr, "MyTodayProfit", this.todayProfit.ToString("0.00"));
                myData.MyList(infoarr, "MyPointToday", this.todayPoint.ToString());
                myData.MyList(infoarr, "MyTodayEarn", this.todayMyEarn.ToString("0.00"));
                myData.MyList(infoarr, "MyCalendarMark", this.appDate);
                // The server copy also receives the IP and area label texts, which are not kept in
                // the registry.
                myData.MyList(infoarr, "ipNum", this.labIP.Text);
                myData.MyList(infoarr, "cityArea", this.labArea.Text);
                myData.MyAdd(Network.UserEmail, infoarr);
            }
        }
        /// <summary>
        /// 更新段位和积分数据
        /// </summary>
        private void refClass()
        {
            // The score is total points divided by verScore using integer division. For example,
            // 1500 / 10 = 150, which falls in the 100–199 band and gets class4. A verScore of 0
            // throws DivideByZeroException.
            int zongfen = this.totalPoint / this.verScore;
            this.labScore.Text = zongfen.ToString();
            // A score below 20 matches no band, so the badge image and title keep whatever they
            // showed before.
            if (zongfen >= 20 && zongfen < 50)
            {
                this.picBoxClass.Image = Properties.Resources.class2;
                this.labTitle.Text = "铜牌成员";
            }
            else if (zongfen >= 50 && zongfen < 100)
            {
                this.picBoxClass.Image = Properties.Resources.class3;
                this.labTitle.Text = "铜牌成员";
            }
            else if (zongfen >= 100 && zongfen < 200)
            {
                this.picBoxClass.Image = Properties.Resources.class4;
                this.labTitle.Text = "银牌成员";
            }
            else if (zongfen >= 200 && zongfen < 450)
            {
                this.picBoxClass.Image = Properties.Resources.class5;
                this.labTitle.Text = "银牌成员";
            }
            else if (zongfen >= 450 && zongfen < 1000)
            {
                this.picBoxClass.Image = Properties.Resources.class6;
                this.labTitle.Text = "银牌成员";
            }
            else if (zongfen >= 1000 && zongfen < 3000)
            {
                this.picBoxClass.Image = Properties.Resources.class7;
                this.labTitle.Text = "金牌用户";
            }
            else if (zongfen >= 3000 && zongfen < 8000)
            {
                this.picBoxClass.Image = Properties.Resources.class8;
                this.labTitle.Text = "金牌用户";
            }
            else if (zongfen >= 8000 && zongfen < 20000)
            {
                this.picBoxClass.Image = Properties.Resources.class9;
                this.labTitle.Text = "金牌用户";
            }
            else if (zongfen >= 20000 && zongfen < 50000)
            {
                this.picBoxClass.Image = Properties.Resources.class10;
                this.labTitle.Text = "水晶用户";
            }
            else if (zongfen >= 50000 && zongfen < 100000)
            {
                this.picBoxClass.Image = Properties.Resources.class11;
                this.labTitle.Text = "水晶用户";
            }
            else if (zongfen >= 100000 && zongfen < 200000)
            {
                this.picBoxClass.Image = Properties.Resources.class12;
                this.labTitle.Text = "水晶用户";
            }
            else if (zongfen >= 200000 && zongfen < 300000)
            {
                this.picBoxClass.Image = Properties.Resources.class13;
                this.labTitle.Text = "钻石用户";
            }
            else if (zongfen >= 300000 && zongfen < 400000)
            {
                this.picBoxClass.Image = Properties.Resources.class14;
                this.labTitle.Text = "钻石用户";
            }
            else if (zongfen >= 400000 && zongfen < 550000)
            {
                this.picBoxClass.Image = Properties.Resources.class15;
                this.labTitle.Text = "钻石用户";
            }
            else if (zongfen >= 550000 && zongfen < 700000)
            {
                this.picBoxClass.Image = Properties.Resources.class16;
                this.labTitle.Text = "超神员工";
            }
            else if (zongfen >= 700000 && zongfen < 900000)
            {
                this.picBoxClass.Image = Properties.Resources.class17;
                this.labTitle.Text = "超神员工";
            }
            else if (zongfen >= 900000 && zongfen < 1300000)
            {
                this.picBoxClass.Image = Properties.Resources.class18;
                this.labTitle.Text = "超神员工";
            }
            else if (zongfen >= 1300000 && zongfen < 1800000)
            {
                this.picBoxClass.Image = Properties.Resources.class19;
                this.labTitle.Text = "最强决斗者";
            }
            else if (zongfen >= 1800000)
            {
                this.picBoxClass.Image = Properties.Resources.class20;
                this.labTitle.Text = "荣耀王者";//最高级别称号
            }
        }
        #endregion
        #region//用户头像选择
        /// <summary>
        /// 选择本地图片作为头像
        /// </summary>
        private void picbHead_Click(object sender, EventArgs e)
        {
            // The chosen picture is copied into the user folder as "users_icon" plus its own
            // extension. A result of "-1" means the copy failed and was already reported, so the
            // avatar and registry are left unchanged.
            if (this.ofdHeadPic.ShowDialog() == DialogResult.OK)
            {
                string strPath = this.ofdHeadPic.FileName;
                string newHeadPath = copyFile(strPath, "users_icon");
                if (newHeadPath != "-1")
                {
                    this.picbHead.ImageLocation = newHeadPath;
                    Mbase.SetReg("HeadPic", newHeadPath);
                }
            }
        }
        /// <summary>
        /// 复制文件到当前运行程序目录下
        /// </summary>
        /// <param name="fileName">要复制的文件名称</param>
        /// <returns>成功复制后的文件</returns>
        private string copyFile(string fileName)
        {
            // This overload keeps the source file name. The copy overwrites any file of the same
            // name, and the folder is created if it is missing.
            string name = Path.GetFileName(fileName);
            if (!Directory.Exists(this.userPath))
            {
                Directory.CreateDirectory(this.userPath);
            }
            try
            {
                string savePath = this.userPath + @"\" + name;
                File.Copy(fileName, savePath, true);
                return savePath;
            }
            catch (Exception E)
            {
                MessageBox.Show("codeID(788999)头像处理错误." + E.Message);
                return "-1";
            }
        }
        /// <summary>
        /// 复制文件到当前运行程序目录下
        /// </summary>
        /// <param name="fileName">要复制的文件名称</param>
        /// <param name="newName">保存重命名的文件</param>
        /// <returns>成功复制后的文件</returns>
        private string copyFile(string fileName, string newName)
        {
            string name = Path.GetExtension(fileName);
            if (!Directory.Exists(this.userPath))
            {
                Directory.CreateDirectory(this.userPath);
            }
            try
            {
                string savePath = this.userPath + @"\" + newName + name;
                File.Copy(fileName, savePath, true);
                return savePath;
            }
            catch (Exception E)
            {
                MessageBox.Show("codeID(788999)头像处理错误." + E.Message);
                return "-1";
            }
        }
        #endregion
        /// <summary>
        /// 退出登录切换账号登录
        /// </summary>
        private void btnLInout_Click(object sender, EventArgs e)
        {
            // Nothing changes unless the user confirms; on Yes the stored login and auto-start
            // flags are turned off before the whole application exits.
            if (MessageBox.Show("是否为[ " + Network.UserEmail + " ]切换账号?", "友情链接", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                // The auto-login flag that the login form reads is cleared before exiting, so its
                // box starts unchecked at the next start.
                Mbase.SetReg("isAutoLogin", "false");
                Mbase.SetReg("usrWin", "false");
                Mbase.SetReg("isAutoRun", "false");
                Application.Exit();
            }
        }
        /// <summary>
        /// 采集广告关键词对应的栏目项
        /// </summary>
        private void refGjInfo()
        {
            // gjInfoStr is split on '&' only on the first call and the result is kept in gjLs, so
            // later changes to gjInfoStr are not read again while gjLs is set.
            if (this.gjLs == null)
            {
                gjLs = this.gjInfoStr.Split('&');
            }
            // The cursor wraps to 0 once it passes the last entry, so the ad lines repeat in a
            // cycle.
            if (this.intRefgj == gjLs.Length)
            {
                this.intRefgj = 0;
            }
            // Each entry is split on '$', and the time from timeStamp is placed between the two
            // halves. For example, "A$B" at 08:05:09 appends "A08:05:09B". An entry without '$'
            // makes ggLs[1] throw.
            string[] ggLs = gjLs[intRefgj].Split('$');
            DateTime dateTimeStart = Mbase.TimestampToDateTime(this.timeStamp);
            string thisTime = dateTimeStart.ToString("HH:mm:ss");
            // Only entry index 11 also appends the user's email and the labID text.
            if (this.intRefgj == 11)
            {
                this.txtGjInfo.AppendText(ggLs[0] + thisTime + ggLs[1] + Network.UserEmail + " (" + this.labID.Text + ")" + Environment.NewLine);//添加用户信息
            }
            else
            {
                this.txtGjInfo.AppendText(ggLs[0] + thisTime + ggLs[1] + Environment.NewLine);
            }
            intRefgj++;
        }
    }
}
