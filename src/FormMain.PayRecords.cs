/*
 * Handles the account pages of the main window: saving a security question and answer, choosing a
 * skin, coloring the labTopAd label, and the withdrawal flow with its record list. btnApply_Click
 * checks the connection, the WeChat binding, a minimum balance and a pending flag in the registry.
 * It then deducts the whole-yuan part of the balance, stores the new balance, appends a
 * '>'-separated record to payRec.txt and shows it in lvPayRec. btnRefPaying_Click later reloads
 * that file through setLvPay, which marks each record settled once 15 days have passed. All width
 * updates index the ten columns that iniLvPay creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SyriNix
{
    public partial class FormMain : Form
    {
        #region 设置密保入口方法
        /// <summary>
        /// Sets question 1 and answer 1 without an old answer when no question is stored; otherwise
        /// replaces them only when the trimmed txtAnswer matches the stored answer.
        /// </summary>
        private void btnNewAnswerOk_Click(object sender, EventArgs e)
        {
            if (!Network.IsConnectNetwork(Variable.问小王之纯真服务器()))
            {
                MessageBox.Show(@"亲，您的网络断开了。请先打开网络连接，然后再登录。谢谢！", @"抱歉", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // An empty stored question skips the old-answer comparison entirely.
            if (string.IsNullOrEmpty(myData.MyQuery(Network.UserEmail, "MyQuestion1")) || txtAnswer.Text.Trim() == myData.MyQuery(Network.UserEmail, "MyAnswer1"))
            {
                if (!string.IsNullOrEmpty(txtNewAnswer.Text.Trim()))
                {
                    // MyList collects key/value pairs and MyAdd writes them together under
                    // Network.UserEmail; the question is saved as typed in cbQuestion and the
                    // answer is trimmed.
                    List<string[]> lstr = new List<string[]>();
                    myData.MyList(lstr,@"MyQuestion1", cbQuestion.Text);
                    myData.MyList(lstr, @"MyAnswer1", txtNewAnswer.Text.Trim());
                    myData.MyAdd(Network.UserEmail, lstr);
                    MessageBox.Show(@"密保设置成功，请牢记你的密保问题和密保答案。关闭对话框。");
                    labQuestion.Text = cbQuestion.Text;
                    // Clearing the selection before setting Text puts the placeholder prompt back
                    // into the combo box.
                    cbQuestion.SelectedIndex = -1;
                    cbQuestion.Text = @"密保问题1";
                    txtAnswer.Text = "";
                    txtNewAnswer.Text = "";
                }
                else
                {
                    MessageBox.Show(@"请输入密保答案。");
                }
            }
            else
            {
                MessageBox.Show(@"原密保答案错误，设置密保失败！");
            }
        }
        #endregion 设置密保入口方法
        
        #region *皮肤方法入口*
        
        /// <summary>
        /// The dialog opens on the current skinNum, and its SkinNum is read back after it closes
        /// and applied, whatever button closed it.
        /// </summary>
        private void btnSkin_Click(object sender, EventArgs e)
        {
            SetSkin ss = new SetSkin(skinNum);
            ss.ShowDialog();
            skinNum = ss.SkinNum;
            SetSkin(skinNum);
            ClearMemory();
        }
        
        #endregion *皮肤方法入口*

        #region 顶栏广告标签事件方法入口
        
        /// <summary>
        /// The label turns Yellow on hover, Goldenrod while pressed and Khaki when the pointer
        /// leaves.
        /// </summary>
        private void labTopAd_MouseEnter(object sender, EventArgs e)
        {
            labTopAd.ForeColor = Color.Yellow;
        }
        
        private void labTopAd_MouseDown(object sender, MouseEventArgs e)
        {
            labTopAd.ForeColor = Color.Goldenrod;
        }
        
        private void labTopAd_MouseLeave(object sender, EventArgs e)
        {
            labTopAd.ForeColor = Color.Khaki;
        }
        
        #endregion 顶栏广告标签事件方法入口
        
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (!Network.IsConnectNetwork(Variable.问小王之纯真服务器()))
            {
                MessageBox.Show(@"亲，您的网络断开了。请先打开网络连接，然后再登录。谢谢！", @"抱歉", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (string.IsNullOrEmpty(myData.MyQuery(Network.UserEmail, "MyOpenID")))
            {
                MessageBox.Show(@"您还没有关联微信，无法提现，请先绑定微信。", @"提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The minimum depends on appVer: 100 by default, 50 for 2 and 10 for 3. Because the
            // minimum is at least 10, t below is never zero, so the ratio never divides by zero.
            int minTixian = 100;
            if (appVer == 2)
            {
                minTixian = 50;
            }

            if (appVer == 3)
            {
                minTixian = 10;
            }

            if (myEarn < minTixian)
            {
                MessageBox.Show(@"您的账户余额为：" + myEarn.ToString("#0.0") + @"元，提现额度不足，无法提现申请。", @"提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // payState is a registry flag that is set to TRUE after a successful request; while it
            // reads true, no new request is accepted.
            if (Convert.ToBoolean(Mbase.GetReg("payState")))
            {
                MessageBox.Show(@"您提交的提现申请还在处理中，请您耐心等待24个小时。", @"提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Only the whole-yuan part is withdrawn: a balance of 123.7 gives t = 123 and leaves
            // 0.7.
            var t = (int)myEarn;
            if (MessageBox.Show(@"您的账户余额为：" + myEarn.ToString("#0.0") + @"元，可提现" + t + @"元，马上体验“秒结”功能，快速提走您的积分。", @"提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK) return;
            
            // Server time comes from Network.GetStr(3). If it formats the same as GetTime("0"),
            // the lookup is treated as failed and nothing is deducted.
            var s = Mbase.GetTime(Network.GetStr(3)).ToString("yyyy-MM-dd HH:mm");
            if (s == Mbase.GetTime(@"0").ToString("yyyy-MM-dd HH:mm"))
            {
                MessageBox.Show(@"时间验证失败，内部不最大，积分暂时无法提现。", @"对不起", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // f is the payout percentage: for t = 100, Convert.ToInt32(92.0) = 92, and 92 / 100.0
            // × 100 = 92, which is formatted as "92".
            var f = Convert.ToInt32(t * 0.92) / (double)t * 100;
            // The record has nine fields joined by '>': time, amount, express fee 0, 3% labor fee,
            // 5% referrer share, requested amount, payout (int)(t × 0.92), percentage and a
            // settlement-time placeholder. For t = 100 it reads
            // "…>100>0>3.0>5.0>100>92>92>00:00:00".
            string strl = s + ">" + t + ">" + 0 + ">" + (t * 0.03).ToString("#0.0") +
                          ">" + (t * 0.05).ToString("#0.0") + ">" + t + ">" + (int)(t * 0.92) +
                          ">" + f.ToString("#") + ">00:00:00";
            // The reduced balance is stored both in the registry and in the user's myData record.
            myEarn = myEarn - t;
            Mbase.SetReg("MyEarn", myEarn.ToString("#0.0"));
            var q = new List<string[]>();
            myData.MyList(q, "MyEarn", myEarn.ToString("#0.0"));
            myData.MyAdd(Network.UserEmail, q);
            MessageBox.Show(@"恭喜，秒结积分提现申请成功！结算状态将会显示于提现记录之中，请您关注状态的更改。");
            Mbase.SetReg("payState", @"TRUE");
            lvPayRec.BeginUpdate();
            var mLv = new ListViewItem();
            var ls = strl.Split('>');
            // The new row gets a salmon background and a tenth column with the status 申请中; the
            // file line does not carry this status.
            mLv.BackColor = Color.Salmon;
            mLv.SubItems[0].Text = ls[0];
            mLv.SubItems.Add(ls[1]);
            mLv.SubItems.Add(ls[2]);
            mLv.SubItems.Add(ls[3]);
            mLv.SubItems.Add(ls[4]);
            mLv.SubItems.Add(ls[5]);
            mLv.SubItems.Add(ls[6]);
            mLv.SubItems.Add(ls[7]);
            mLv.SubItems.Add(ls[8]);
            mLv.SubItems.Add(@"申请中");
            lvPayRec.Items.Add(mLv);
            // Each new row grows the list by 23 pixels until the list comes within 95 pixels of
            // the panel height.
            if (lvPayRec.Height < plPay.Height - 95)
            {
                lvPayRec.Height += 23;
            }
            var mWidth = lvPayRec.Width - 55;
            lvPayRec.Columns[0].Width = mWidth / 8;
            lvPayRec.Columns[1].Width = mWidth / 9;
            // A width of -2 lets WinForms size columns 2 and 7 itself, while the other columns
            // split the width minus 55.
            lvPayRec.Columns[2].Width = -2;
            lvPayRec.Columns[3].Width = mWidth / 9;
            lvPayRec.Columns[4].Width = mWidth / 9;
            lvPayRec.Columns[5].Width = mWidth / 9;
            lvPayRec.Columns[6].Width = mWidth / 9;
            lvPayRec.Columns[7].Width = -2;
            lvPayRec.Columns[8].Width = mWidth / 9;
            lvPayRec.Columns[9].Width = mWidth / 9;
            lvPayRec.EndUpdate();
            btnRefPaying.Enabled = true;
            labPayRec.Visible = false;
            // The record goes to payRec.txt, which btnRefPaying_Click reloads.
            wToFile(userPath + @"payRec.txt", strl);
        }
        
        private void FormMain_SizeChanged(object sender, EventArgs e)
        {
            // Minimizing hides the window to the tray only when the ToScaleBar registry setting is
            // true.
            if (WindowState == FormWindowState.Minimized && Convert.ToBoolean(Mbase.GetReg("ToScaleBar")))
            {
                Hide();
                notifyIcon1.Visible = true;
            }

            if (!plPay.Visible || !lvPayRec.Visible) return;

            lvPayRec.BeginUpdate();
            var mWidth = lvPayRec.Width - 55;
            lvPayRec.Columns[0].Width = mWidth / 8;
            lvPayRec.Columns[1].Width = mWidth / 9;
            lvPayRec.Columns[2].Width = -2;
            lvPayRec.Columns[3].Width = mWidth / 9;
            lvPayRec.Columns[4].Width = mWidth / 9;
            lvPayRec.Columns[5].Width = mWidth / 9;
            lvPayRec.Columns[6].Width = mWidth / 9;
            lvPayRec.Columns[7].Width = -2;
            lvPayRec.Columns[8].Width = mWidth / 9;
            lvPayRec.Columns[9].Width = mWidth / 9;
            // payrecls is set only after a refresh has loaded the file. The height then follows
            // the row count (5 rows give 5 × 24 + 30 = 150 pixels) and is capped at the panel
            // height minus 95.
            if (payrecls != null)
            {
                if (lvPayRec.Height < plPay.Height - 95)
                {
                    lvPayRec.Height = (lvPayRec.Items.Count * 24) + 30;
                }
                if (lvPayRec.Height > plPay.Height - 95)
                {
                    lvPayRec.Height = plPay.Height - 95;
                }
            }

            lvPayRec.EndUpdate();
        }
        
        private void btnRefPaying_Click(object sender, EventArgs e)
        {
            // The list stays hidden during the check and the 200 ms pause and is shown again on
            // every exit path.
            lvPayRec.Visible = false;
            if (!Network.IsConnectNetwork(Variable.问小王之纯真服务器()))
            {
                lvPayRec.Visible = true;
                MessageBox.Show(@"亲，您的网络断开了。请先打开网络连接，然后再登录。谢谢！", @"抱歉", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Thread.Sleep(200);
            // Random.Next(1, 4) returns 1 to 3, so the reload happens only when refPaying exceeds
            // that draw. Once the counter reaches 4, every click reloads.
            if (refPaying > random.Next(1, 4))
            {
                lvPayRec.Items.Clear();
                // Records are read as UTF-8, the encoding that File.CreateText and File.AppendText
                // write in wToFile.
                payrecls = File.ReadAllLines(userPath + @"payRec.txt", System.Text.Encoding.UTF8);
                setLvPay(payrecls);
                // 1296000 is 15 × 86400, which matches the 15-day span setLvPay uses to mark
                // records settled when the value counts seconds.
                var t = Convert.ToInt64(Network.GetStr(3)) + 1296000;
                var s = Mbase.GetTime(t.ToString()).ToString("yyyy年MM月dd日");
                MessageBox.Show(@"截止到" + s + @"，您的收益结算已更新！如需手动结算，请先猛戳一下财神爷，然后再点击下方的结算链接即可。", @"提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The button is disabled after a reload and enabled again by the next withdrawal
                // request.
                btnRefPaying.Enabled = false;
                labMyEarn.Text = myEarn.ToString("#0.0");
                labGearn.Text = labMyEarn.Text;
            }
            lvPayRec.Visible = true;
            refPaying++;
        }
        
        /// <summary>
        /// Column keys equal their header texts. The width base here is Width - 30 rather than the
        /// Width - 55 used elsewhere, and column 3 starts at a fixed 55 pixels.
        /// </summary>
        private void iniLvPay()
        {
            lvPayRec.Columns.Add("申请时间", "申请时间");
            lvPayRec.Columns.Add("提现额度", "提现额度");
            lvPayRec.Columns.Add("速结手续费", "速结手续费");
            lvPayRec.Columns.Add("劳务费", "劳务费");
            lvPayRec.Columns.Add("推荐人分成", "推荐人分成");
            lvPayRec.Columns.Add("申请提现", "申请提现");
            lvPayRec.Columns.Add("实际到账", "实际到账");
            lvPayRec.Columns.Add("计算比例", "计算比例");
            lvPayRec.Columns.Add("结算时间", "结算时间");
            lvPayRec.Columns.Add("结算状态", "结算状态");
            lvPayRec.Columns[0].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[1].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[2].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[3].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[4].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[5].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[6].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[7].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[8].TextAlign = HorizontalAlignment.Center;
            lvPayRec.Columns[9].TextAlign = HorizontalAlignment.Center;
            int mWidth = lvPayRec.Width - 30;
            lvPayRec.Columns[0].Width = mWidth / 9;
            lvPayRec.Columns[1].Width = mWidth / 9;
            lvPayRec.Columns[2].Width = -2;
            lvPayRec.Columns[3].Width = 55;
            lvPayRec.Columns[4].Width = mWidth / 9;
            lvPayRec.Columns[5].Width = mWidth / 9;
            lvPayRec.Columns[6].Width = mWidth / 9;
            lvPayRec.Columns[7].Width = -2;
            lvPayRec.Columns[8].Width = mWidth / 9;
            lvPayRec.Columns[9].Width = mWidth / 9;
        }
        
        private void setLvPay(string[] ls)
        {
            // All rows are judged against a single server time fetched before the loop.
            var dt = Mbase.GetTime(Network.GetStr(3));
            ListViewItem mLv = null;
            lvPayRec.BeginUpdate();
            for (var i = 0; i < ls.Length; i++)
            {
                // The first empty line ends the loop, so lines after it are not shown. Each
                // nonblank line needs at least nine fields for the indexing below.
                if (string.IsNullOrEmpty(ls[i])) break;
                mLv = new ListViewItem();
                var mLs = ls[i].Split('>');
                // Rows at even indexes (the first, third, and so on) are shaded light yellow.
                if (i % 2 == 0)
                {
                    mLv.BackColor = Color.LightYellow;
                }
                mLv.SubItems[0].Text = mLs[0];
                mLv.SubItems.Add(mLs[1]);
                mLv.SubItems.Add(mLs[2]);
                mLv.SubItems.Add(mLs[3]);
                mLv.SubItems.Add(mLs[4]);
                mLv.SubItems.Add(mLs[5]);
                mLv.SubItems.Add(mLs[6]);
                mLv.SubItems.Add(mLs[7]);
                mLv.SubItems.Add(mLs[8]);
                // At 15 or more whole days after the apply time, the row shows a tenth field if
                // one is present and 已结算 otherwise; a record 14 days old still shows 申请中.
                // Convert.ToDateTime parses the "yyyy-MM-dd HH:mm" text written by btnApply_Click.
                if ((dt - Convert.ToDateTime(mLs[0])).Days >= 15)
                {
                    mLv.SubItems.Add(mLs.Length > 9 ? mLs[9] : @"已结算");
                }
                else
                {
                    mLv.SubItems.Add(@"申请中");
                }
                lvPayRec.Items.Add(mLv);
                // The margin here is 105 pixels, 10 more than in btnApply_Click and
                // FormMain_SizeChanged.
                if (lvPayRec.Height < plPay.Height - 105)
                {
                    lvPayRec.Height += 23;
                }
            }
            var mWidth = lvPayRec.Width - 55;
            lvPayRec.Columns[0].Width = mWidth / 8;
            lvPayRec.Columns[1].Width = mWidth / 9;
            lvPayRec.Columns[2].Width = -2;
            lvPayRec.Columns[3].Width = mWidth / 9;
            lvPayRec.Columns[4].Width = mWidth / 9;
            lvPayRec.Columns[5].Width = mWidth / 9;
            lvPayRec.Columns[6].Width = mWidth / 9;
            lvPayRec.Columns[7].Width = -2;
            lvPayRec.Columns[8].Width = mWidth / 9;
            lvPayRec.Columns[9].Width = mWidth / 9;
            lvPayRec.EndUpdate();
        }
        
        /// <summary>
        /// Writes s as one line, creating the file first if it does not exist, so each withdrawal
        /// takes exactly one line for ReadAllLines to return.
        /// </summary>
        private void wToFile(string path, string s)
        {
            if (!File.Exists(path))
            {
                using (var sw = File.CreateText(path))
                {
                    sw.WriteLine(s);
                }
            }
            else
            {
                using (var sw = File.AppendText(path))
                {
                    sw.WriteLine(s);
                }
            }
        }
        
        /// <summary>
        /// Opens the version dialog modally with zero, the current skin and an empty string, then
        /// calls ClearMemory after it closes.
        /// </summary>
        private void btnOtherVer_Click(object sender, EventArgs e)
        {
            VerForm vForm = new VerForm(0, skinNum, string.Empty);
            vForm.ShowDialog();
            ClearMemory();
        }
    }
}
