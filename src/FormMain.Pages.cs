/*
 * Event handlers for the main window's pages. They cover starting and stopping the earning run,
 * the navigation buttons and the panels they switch between, the embedded browser, and the
 * payment, withdrawal-account and password forms. AppMode is the single place that decides which
 * panel is visible, and every navigation click goes through it. The handlers share form fields:
 * myData is the per-user record store, which payment and re-login dialogs can replace. liveUrl is
 * written by the browser's DocumentCompleted handler and read by AppMode. appVer selects between
 * the two product variants' UI.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;

#endregion

namespace SyriNix
{
    public partial class FormMain : Form
    {

        /// <summary>
        /// Toggles the run, using timerSec.Enabled as the running flag. Starting requires a numeric
        /// server timestamp (stored in timeStamp) and a passing account check before both timers
        /// start.
        /// </summary>
        private void btnStartGj_Click(object sender, EventArgs e)
        {

            // Already running, so this click means stop.
            if (timerSec.Enabled)
            {
                this.StopEarn("已手动停止.");
            }
            else
            {
                txtGjInfo.AppendText("验证数据...");
                // The server value must parse as a long; any other text aborts before any UI state
                // changes.
                if (!long.TryParse(Network.GetStr(3), out timeStamp))
                {
                    MessageBox.Show("服务器验证失败.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    txtGjInfo.AppendText("失败!\r\n");
                    return;
                }

                // The button shows "stop" here, before the expiry check below; the expired path
                // leaves through StopEarn.
                picBoxRunGIF.Enabled = true;
                btnStartGj.Text = "停止";
                btnStartGj.ForeColor = Color.Red;
                // A stored regtime that differs from moid means the account has not yet been bound
                // to the current moid. If isact is already true as well, the account is treated as
                // expired. Otherwise the record is bound now.
                if (this.myData.MyQuery(Network.UserEmail, "regtime") != this.moid)
                {
                    // Convert.ToBoolean on a string returns false for null and accepts only
                    // "True"/"False" in any case; any other text throws.
                    if (Convert.ToBoolean(this.myData.MyQuery(Network.UserEmail, "isact")))
                    {
                        labRunStatus.Text = "已过期";
                        labRunStatus.ForeColor = System.Drawing.Color.DarkGoldenrod;
                        tslStatus.Text = "请续费后再使用.";
                        // appVer 0 gets the short renewal message; every other variant is told to
                        // contact support with its registration details.
                        switch (this.appVer)
                        {
                            case 0:
                                MessageBox.Show("帐号已过期,请续费后再使用.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;

                            default:
                                MessageBox.Show("您的帐号已过期!\r\n请联系客服,提供您的注册信息进行续费.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                        }
                        StopEarn("已过期,停止运行.");
                        return;
                    }
                    else
                    {
                        // First binding: write regtime = moid and isact = true in one MyAdd. A
                        // later start with a different moid then takes the expired branch above.
                        List<String[]> list = new List<String[]>();
                        this.myData.MyList(list, "regtime", this.moid);
                        this.myData.MyList(list, "isact", "true");
                        this.myData.MyAdd(Network.UserEmail, list);
                    }
                }
                // timerRefGjInfo drives the log refresh; its first tick then randomizes its own
                // interval.
                timerSec.Start();
                this.timerRefGjInfo.Start();
                labRunStatus.Text = "正在运行";
                labRunStatus.ForeColor = System.Drawing.Color.Green;
                tslStatus.Text = "感谢你使用本软件!";
                tslStatus.Image = global::SyriNix.Properties.Resources.play;
                notifyIcon1.Text = "正在运行";
            }
        }

        private void timerRefGjInfo_Tick(object sender, EventArgs e)
        {
            // Random.Next's upper bound is exclusive, so the next tick comes after 1000 to 3000
            // ms.
            this.timerRefGjInfo.Interval = random.Next(1000, 3001);

            if (txtGjInfo.Lines.Length > 45)
            {
                string[] strArray = new string[45];
                Array.Copy(txtGjInfo.Lines, txtGjInfo.Lines.Length - 45, strArray, 0, 45);
                // Text, not Lines: Mono's Lines setter drops the last (empty) line, and the next
                // entry would then run on from the one before.
                txtGjInfo.Text = string.Join(Environment.NewLine, strArray);
            }
            // refGjInfo runs after trimming, so new output is appended to the shortened log.
            refGjInfo();
        }

        /// <summary>
        /// Hover effect for the four navigation buttons. Only the button under the mouse changes.
        /// </summary>
        private void navBtn_MouseEnter(object sender, EventArgs e)
        {
            // navBtn is filled lazily on first use by whichever of the three handlers runs first,
            // always in the same order.
            if (this.navBtn.Count == 0)
            {
                this.navBtn.Add(btnAccount);
                this.navBtn.Add(btnGuaji);
                this.navBtn.Add(btnPay);
                this.navBtn.Add(btnVideo);
            }
            foreach (Button button in this.navBtn)
            {
                if (sender.Equals(button))
                {
                    // Black text marks the selected tab (set in navBtn_MouseDown), so the selected
                    // tab keeps its colour on hover. Any other tab turns gray.
                    if (button.ForeColor == System.Drawing.Color.Black)
                    {
                        button.ForeColor = System.Drawing.Color.Black;
                        continue;
                    }
                    button.ForeColor = System.Drawing.Color.Gray;
                }
            }
        }

        /// <summary>
        /// Selection styling: the pressed button gets a white background and black text, and every
        /// other navigation button is reset to transparent with white text.
        /// </summary>
        private void navBtn_MouseDown(object sender, EventArgs e)
        {
            if (this.navBtn.Count == 0)
            {
                this.navBtn.Add(btnAccount);
                this.navBtn.Add(btnGuaji);
                this.navBtn.Add(btnPay);
                this.navBtn.Add(btnVideo);
            }
            foreach (Button button in this.navBtn)
            {
                if (sender.Equals(button))
                {
                    button.BackColor = System.Drawing.Color.White;
                    button.ForeColor = System.Drawing.Color.Black;
                    continue;
                }
                button.BackColor = System.Drawing.Color.Transparent;
                button.ForeColor = System.Drawing.Color.White;
            }
        }

        /// <summary>
        /// Undoes the hover colour from navBtn_MouseEnter. Unselected tabs go back to white, and
        /// the black selected tab is left as is.
        /// </summary>
        private void navBtn_MouseLeave(object sender, EventArgs e)
        {
            if (this.navBtn.Count == 0)
            {
                this.navBtn.Add(btnAccount);
                this.navBtn.Add(btnGuaji);
                this.navBtn.Add(btnPay);
                this.navBtn.Add(btnVideo);
            }
            foreach (Button button in this.navBtn)
            {
                if (sender.Equals(button))
                {
                    if (button.ForeColor == System.Drawing.Color.Black)
                    {
                        button.ForeColor = System.Drawing.Color.Black;
                        continue;
                    }
                    button.ForeColor = System.Drawing.Color.White;
                }
            }
        }

        /// <summary>
        /// Forwards to the shared handler so the Guaji button gets the same selection styling as
        /// the others.
        /// </summary>
        private void btnGuaji_MouseDown(object sender, MouseEventArgs e)
        {
            this.navBtn_MouseDown(sender, e);
        }

        private void btnGuaji_Click(object sender, EventArgs e)
        {
            this.AppMode(0);
        }

        /// <summary>
        /// Opens the pay panel. The pay-record file is read only on the first visit after refpayrec
        /// is set.
        /// </summary>
        private void btnPay_Click(object sender, EventArgs e)
        {
            this.AppMode(1);
            if (this.refpayrec)
            {
                this.refpayrec = false;
                // userPath is joined by plain concatenation, so it must already end with a
                // directory separator.
                if (File.Exists(this.userPath + "payRec.txt"))
                {
                    // Hides the placeholder label once a record file exists, even if the list
                    // itself is filled only for appVer above 0.
                    labPayRec.Visible = false;
                    this.payrecls = File.ReadAllLines(this.userPath + "payRec.txt", Encoding.UTF8);
                    if (this.appVer > 0)
                        this.setLvPay(payrecls);
                }
            }
        }

        private void btnAccount_Click(object sender, EventArgs e)
        {
            this.AppMode(2);
        }

        private void btnVideo_Click(object sender, EventArgs e)
        {
            this.AppMode(3);
        }

        /// <summary>
        /// Shows exactly one content area. 0 is Guaji, 1 is Pay, 2 is Account, and 3 is the
        /// full-width web browser with the left panel hidden. Any other value changes nothing
        /// before the final check.
        /// </summary>
        private void AppMode(int appMode)
        {
            switch (appMode)
            {
                case 0:
                    if (plPay.Visible)
                        plPay.Visible = false;
                    if (plAccount.Visible)
                        plAccount.Visible = false;
                    if (webBrowser1.Visible)
                        webBrowser1.Visible = false;
                    panelLeftGua.Visible = true;
                    plGuaji.Visible = true;
                    break;

                case 1:
                    if (plGuaji.Visible)
                        plGuaji.Visible = false;
                    if (plAccount.Visible)
                        plAccount.Visible = false;
                    if (webBrowser1.Visible)
                        webBrowser1.Visible = false;
                    panelLeftGua.Visible = true;
                    plPay.Visible = true;
                    break;

                case 2:
                    if (plGuaji.Visible)
                        plGuaji.Visible = false;
                    if (plPay.Visible)
                        plPay.Visible = false;
                    if (webBrowser1.Visible)
                        webBrowser1.Visible = false;
                    panelLeftGua.Visible = true;
                    plAccount.Visible = true;
                    break;

                case 3:
                    if (panelLeftGua.Visible)
                        panelLeftGua.Visible = false;
                    if (plGuaji.Visible)
                        plGuaji.Visible = false;
                    if (plPay.Visible)
                        plPay.Visible = false;
                    if (plAccount.Visible)
                        plAccount.Visible = false;
                    // Loads the page from the server base only when liveUrl does not contain the
                    // marker after position 0. A page already showing it is not reloaded.
                    if (liveUrl.IndexOf("live.example") <= 0)
                        webBrowser1.Navigate(Network.GetStr(1) + "amv_live.html");
                    webBrowser1.Visible = true;
                    // Focus lets the embedded page take keyboard input straight away.
                    if (!webBrowser1.Focused)
                        webBrowser1.Focus();
                    break;
                default:
                    break;
            }
            // Runs after every non-browser mode unless the "offlive" setting is true. It repoints
            // liveUrl and the hidden browser at a fixed page, so the next mode-3 visit reloads its
            // own page.
            if (!webBrowser1.Visible && !Convert.ToBoolean(Mbase.GetReg("offlive")))
            {
                this.liveUrl = "http://wpa.qq.com/msgrd?v=3&uin=100000000&site=qq&menu=yes";
                webBrowser1.Navigate(liveUrl);
            }
        }

        /// <summary>
        /// Records the loaded address in liveUrl, which AppMode's mode-3 check reads.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            liveUrl = webBrowser1.Url.ToString();
            // Blank pages are ignored and keep no error handling.
            if (liveUrl.IndexOf("about:blank") < 0)
            {
                // A page whose URL does not contain qzs.qq.com after position 0, and whose text
                // lacks the given marker, is replaced by the bundled error page.
                if (liveUrl.IndexOf("qzs.qq.com") <= 0 && !webBrowser1.DocumentText.Contains("cannot load httpunknown"))
                {
                    // The error page is written to the temp folder once and reused on later
                    // failures.
                    string str = Path.GetTempPath() + "lzerr.html";
                    if (!File.Exists(str))
                        File.WriteAllText(str, SyriNix.Properties.Resources.neterror, Encoding.UTF8);
                    webBrowser1.Navigate(str);
                }
            }
        }

        /// <summary>
        /// Blocks pop-up windows. The link under the mouse, taken from StatusText, is opened in the
        /// system's default browser instead.
        /// </summary>
        private void webBrowser1_NewWindow(object sender, CancelEventArgs e)
        {
            string url = webBrowser1.StatusText;
            e.Cancel = true;
            Uri uri;
            // Only absolute http URLs are launched. https and other schemes are dropped with the
            // pop-up still cancelled.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Scheme == Uri.UriSchemeHttp)
                Process.Start(uri.AbsoluteUri);
        }

        /// <summary>
        /// Switches the pay panel from the score view to the records view and styles the two tab
        /// buttons. It does nothing if the records list is already showing.
        /// </summary>
        private void btnPayInfo_Click(object sender, EventArgs e)
        {
            if (!lvPayRec.Visible)
            {
                plScore.Visible = false;
                btnScore.ForeColor = System.Drawing.Color.Black;
                btnScore.BackColor = System.Drawing.Color.Transparent;
                btnRefPaying.Visible = true;
                // appVer 0 shows the buy panel and hides the refresh button. The refresh button
                // stays visible for other variants.
                switch (this.appVer)
                {
                    case 0:
                        plBuy.Visible = true;
                        btnRefPaying.Visible = false;
                        break;
                }
                // An empty records list shows labPayRec as a placeholder.
                if (lvPayRec.Items.Count == 0)
                    labPayRec.Visible = true;
                labPayTip.Visible = true;
                lvPayRec.Visible = true;
                switch (this.appVer)
                {
                    case 0:
                        btnOtherVer.Visible = true;
                        break;
                }
                btnPayInfo.ForeColor = System.Drawing.Color.White;
                btnPayInfo.BackColor = System.Drawing.Color.SteelBlue;
            }
        }

        /// <summary>
        /// Reverse of btnPayInfo_Click. It hides every records-view control and shows the score
        /// panel.
        /// </summary>
        private void btnScore_Click(object sender, EventArgs e)
        {
            if (!plScore.Visible)
            {
                labPayTip.Visible = false;
                lvPayRec.Visible = false;
                labPayRec.Visible = false;
                btnOtherVer.Visible = false;
                plBuy.Visible = false;
                btnRefPaying.Visible = false;
                btnPayInfo.ForeColor = System.Drawing.Color.Black;
                btnPayInfo.BackColor = System.Drawing.Color.Transparent;
                plScore.Visible = true;
                btnScore.ForeColor = System.Drawing.Color.White;
                btnScore.BackColor = System.Drawing.Color.SteelBlue;
            }
        }

        /// <summary>
        /// Builds the purchase page URL for the chosen plan, using the stored user name as UserId.
        /// The URL is opened in FormPay after a confirmation and a connectivity check.
        /// </summary>
        private void btnBuy_Click(object sender, EventArgs e)
        {
            // Default page for the first option. The other two options overwrite remark with their
            // own page.
            string remark = Network.GetStr(1) + "GouMai.aspx?UserId=" + this.myData.MyQuery(Network.UserEmail, "name");
            if (radioButton1.Checked)
            {
                if (MessageBox.Show("您选择 3 个月.\r\n点击[确定]进入支付页面.", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    if (Network.IsConnectNetwork("1000"))
                    {
                        FormPay form = new FormPay(1, remark);
                        form.ShowDialog();
                        // FormPay may hand back a refreshed data store; it replaces myData only
                        // when non-null.
                        if (form.MyData != null)
                            myData = form.MyData;
                    }
                    else
                    {
                        MessageBox.Show("连接超时,请检查您的网络.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // On a failed connection the method returns before ClearMemory.
                        return;
                    }
                }
            }
            else if (radioButton2.Checked)
            {
                remark = Network.GetStr(1) + "GouMai30.aspx?UserId=" + this.myData.MyQuery(Network.UserEmail, "name");
                if (MessageBox.Show("您选择 30 天.\r\n点击[确定]进入支付页面.", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    if (Network.IsConnectNetwork("1000"))
                    {
                        FormPay form = new FormPay(1, remark);
                        form.ShowDialog();
                        if (form.MyData != null)
                            myData = form.MyData;
                    }
                    else
                    {
                        MessageBox.Show("连接超时,请检查您的网络.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
            else if (radioButton3.Checked)
            {
                remark = Network.GetStr(1) + "GouMai3.aspx?UserId=" + this.myData.MyQuery(Network.UserEmail, "name");
                if (MessageBox.Show("您选择 3 天.\r\n点击[确定]进入支付页面.", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    if (Network.IsConnectNetwork("1000"))
                    {
                        FormPay form = new FormPay(1, remark);
                        form.ShowDialog();
                        if (form.MyData != null)
                            myData = form.MyData;
                    }
                    else
                    {
                        MessageBox.Show("连接超时,请检查您的网络.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
            // Also reached when no option is checked or the user cancels.
            this.ClearMemory();
        }

        private void btnVer_Click(object sender, EventArgs e)
        {
            // Opens the version dialog modally, then frees memory once it closes.
            VerForm form = new VerForm(0, skinNum, "");
            form.ShowDialog();
            this.ClearMemory();
        }

        private void btnDuiHuan_Click(object sender, EventArgs e)
        {
            labDuiHuanTip.Visible = true;
        }

        /// <summary>
        /// Saves the withdrawal account once. After a successful save all inputs and the button are
        /// disabled.
        /// </summary>
        private void btnBankOk_Click(object sender, EventArgs e)
        {
            if (!Network.IsConnectNetwork("1000"))
            {
                MessageBox.Show("服务器连接失败,请检查您的网络.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            else if (cbBankName.SelectedIndex >= 0)
            {
                switch (cbBankName.SelectedIndex)
                {
                    // Index 5 requires only the holder and account number; every other index also
                    // requires the bank name in txtBank.
                    case 5:
                        // The empty check uses the untrimmed text, so a field of only spaces
                        // passes and is stored as an empty string after Trim.
                        if (!string.IsNullOrEmpty(txtBankUser.Text) && !string.IsNullOrEmpty(txtBankAccount.Text))
                        {
                            if (MessageBox.Show("选择\"确定\"保存信息,否则选\"取消\".", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                            {
                                List<String[]> list = new List<String[]>();
                                // paytype stores the combo index as text, so a change to the
                                // combo's item order changes the meaning of saved records.
                                this.myData.MyList(list, "paytype", cbBankName.SelectedIndex.ToString());
                                this.myData.MyList(list, "payuser", txtBankUser.Text.Trim());
                                this.myData.MyList(list, "paybank", txtBank.Text.Trim());
                                this.myData.MyList(list, "payaccount", txtBankAccount.Text.Trim());
                                this.myData.MyAdd(Network.UserEmail, list);
                                MessageBox.Show("保存成功!");
                                this.cbBankName.Enabled = false;
                                this.txtBankUser.Enabled = false;
                                this.txtBank.Enabled = false;
                                this.txtBankAccount.Enabled = false;
                                this.btnBankOk.Enabled = false;
                                this.labBankTip.Visible = false;
                            }
                        }
                        else
                        {
                            MessageBox.Show("保存失败,请按要求填写.");
                            return;
                        }
                        break;

                    default:
                        if (!string.IsNullOrEmpty(txtBankUser.Text) && !string.IsNullOrEmpty(txtBank.Text) && !string.IsNullOrEmpty(txtBankAccount.Text))
                        {
                            if (MessageBox.Show("选择\"确定\"保存信息,否则选\"取消\".", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                            {
                                List<String[]> list = new List<String[]>();
                                this.myData.MyList(list, "paytype", cbBankName.SelectedIndex.ToString());
                                this.myData.MyList(list, "payuser", txtBankUser.Text.Trim());
                                this.myData.MyList(list, "paybank", txtBank.Text.Trim());
                                this.myData.MyList(list, "payaccount", txtBankAccount.Text.Trim());
                                this.myData.MyAdd(Network.UserEmail, list);
                                MessageBox.Show("保存成功!");
                                this.cbBankName.Enabled = false;
                                this.txtBankUser.Enabled = false;
                                this.txtBank.Enabled = false;
                                this.txtBankAccount.Enabled = false;
                                this.btnBankOk.Enabled = false;
                                this.labBankTip.Visible = false;
                            }
                        }
                        else
                        {
                            MessageBox.Show("保存失败,请按要求填写.");
                            return;
                        }
                        break;
                }
            }
            else
            {
                // Reached when nothing is selected in the bank combo.
                MessageBox.Show("未指定提现银行，保存失败.");
            }
        }

        private void tableLayoutPanel4_Paint(object sender, PaintEventArgs e)
        {
            // Draws a 1-pixel red separator at y = 28 from x = 0 to x = 713. The pen is disposed
            // straight after.
            Pen p = new System.Drawing.Pen(Color.Red, 1);
            e.Graphics.DrawLine(p, 0, 28, 713, 28);
            p.Dispose();
        }

        /// <summary>
        /// Changes the password against a freshly opened data store, then forces a new login. If
        /// that login fails the app exits; if it succeeds myData is replaced and the Guaji page is
        /// shown.
        /// </summary>
        private void btnNewPwOk_Click(object sender, EventArgs e)
        {
            if (!Network.IsConnectNetwork("1000"))
            {
                MessageBox.Show("服务器连接失败,请检查您的网络.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            else
            {
                // Reopens the store so the current password is checked against server data rather
                // than the cached record.
                myData = new MyDataSql(Network.GetStr(2), "User_email", Network.UserEmail, isAct);
                // The current password is compared untrimmed, while the new one is trimmed before
                // its checks and before saving.
                if (txtCurrentPw.Text == this.myData.MyQuery(Network.UserEmail, "User_key"))
                {
                    if (string.IsNullOrEmpty(txtNewPw.Text.Trim()))
                    {
                        MessageBox.Show("不能密码为空.");
                    }
                    else
                    {
                        if (txtNewPw.Text.Trim() == txtNewPw2.Text.Trim())
                        {
                            List<String[]> list = new List<String[]>();
                            this.myData.MyList(list, "User_key", txtNewPw.Text.Trim());
                            this.myData.MyAdd(Network.UserEmail, list);
                            // Sets the three login-related registry values to "N" so the new
                            // password has to be entered at the next login.
                            Mbase.SetReg("firstrun", "N");
                            Mbase.SetReg("firstrun1", "N");
                            Mbase.SetReg("logcookie", "N");
                            txtCurrentPw.Text = "";
                            txtNewPw.Text = "";
                            txtNewPw2.Text = "";
                            MessageBox.Show("密码修改成功\r\n请重新登录后继续使用.");
                            // Stops any running session before the login dialog opens.
                            StopEarn("已手动停止.");
                            FormLogin fLogin = new FormLogin(isAct, skinNum, true);
                            fLogin.ShowDialog();
                            if (!fLogin.IsLogin)
                            {
                                // The user did not log in again, so the whole application exits.
                                Application.Exit();
                                this.Close();
                            }
                            else
                            {
                                myData = fLogin.MyData;
                                // Restores the selected-tab styling from navBtn_MouseDown on the
                                // Guaji button, to match AppMode(0) below.
                                btnAccount.BackColor = Color.Transparent;
                                btnAccount.ForeColor = Color.White;
                                btnGuaji.BackColor = Color.White;
                                btnGuaji.ForeColor = Color.Black;
                                this.AppMode(0);
                            }
                        }
                        else
                        {
                            MessageBox.Show("两次输入密码不一样.");
                        }
                    }
                }
                else
                {
                    MessageBox.Show("当前密码错误.");
                }
            }
        }
    }

}
