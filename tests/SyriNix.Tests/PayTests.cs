// The pay page: withdrawal ("秒结") and its refusals, the records' refresh, the record/score
// sub-panels, saving the bank account, buying a plan, the edition dialog and the exchange notice.
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SyriNix;
using Xunit;

namespace SyriNix.Tests
{
    /// <summary>
    /// Each test makes a fresh account, opens its pay page, and reads the withdrawal records from
    /// payRec.txt under the form's userPath; the tests share Ui's static Messages and Reply, which
    /// every Run resets.
    /// </summary>
    public class PayTests
    {
        /// <summary>A new account signed in as the login does, on the pay page of the main window;
        /// unless kept, with no withdrawal pending or recorded.</summary>
        private static FormMain Open(params string[] columns)
        {
            // Beat fetches the heartbeat into Network.InitStr and asserts it carries "ex":1 before
            // any account is made.
            Ui.Beat();
            // The columns are name/value pairs added after NewAccount's defaults, so a call such
            // as Open("MyEarn", "150.5") replaces the default MyEarn of 0 with 150.5.
            return Open(Ui.NewAccount("pw123", false, columns), false);
        }

        private static FormMain Open(string email, bool keep)
        {
            FormMain form = MainTests.Open(email);
            // With keep false, the payState registry value and the record file are cleared before
            // the pay page opens, so a new account starts with nothing pending; with keep true, a
            // reopened window still sees the withdrawal just made.
            if (!keep)
            {
                Mbase.SetReg("payState", "False");
                // File.Delete does not throw when the file is absent, so a first start needs no
                // existence check.
                File.Delete(Ui.Get(form, "userPath") + "payRec.txt");
            }
            Ui.Click(form, "btnPay_Click");
            return form;
        }

        private static string[] Records(FormMain form)
        {
            string path = Ui.Get(form, "userPath") + "payRec.txt";
            // A missing file counts as no records, which lets the refusal cases assert Empty
            // instead of failing on the read.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        private static string Row(ListViewItem item)
        {
            // Sub-item texts are joined with ">", the same separator the saved lines use, so a row
            // can be compared with a file line plus its status, e.g. line + ">申请中".
            return string.Join(">", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
        }

        [Fact]
        public void WithdrawalLowersTheEarningsAndKeepsTheRecord()
        {
            Ui.Run(() =>
            {
                // Earnings of 150.5 lead to a withdrawal of 150, so 150.5 − 150 leaves the 0.5
                // checked in both the database and the registry.
                FormMain form = Open("MyOpenID", "wx-1", "MyEarn", "150.5");
                string email = Network.UserEmail;
                Ui.Click(form, "btnApply_Click");
                Assert.Contains(Ui.Messages, m => m.StartsWith("恭喜"));
                Assert.Equal("0.5", Ui.Column(email, "MyEarn"));
                Assert.Equal("0.5", Mbase.GetReg("MyEarn"));
                // The pending flag is written as "TRUE", the same spelling the refusal cases set
                // to simulate a withdrawal in progress.
                Assert.Equal("TRUE", Mbase.GetReg("payState"));
                string date = Mbase.GetTime(Network.GetStr(3)).ToString("yyyy-MM-dd HH:mm");
                Assert.Equal(new[] { date + ">150>0>4.5>7.5>150>138>92>00:00:00" }, Records(form));
                ListView list = Ui.Find<ListView>(form, "lvPayRec");
                Assert.Equal(Records(form)[0] + ">申请中", Row(list.Items.Cast<ListViewItem>().Single()));
                Assert.True(Ui.Find<Button>(form, "btnRefPaying").Enabled);
                // The window is reopened with keep true, so the record and the flag survive, and
                // the labPayRec label must then be hidden.
                Assert.False(Ui.Find<Label>(Open(email, true), "labPayRec").Visible);
            });
        }

        [Fact]
        public void WithdrawalIsRefusedWithoutOpenIdBelowTheMinimumWhilePendingOrCancelled()
        {
            Ui.Run(() =>
            {
                // Each row gives the OpenID, the earnings, the payState value and a fragment of
                // the one message expected. The fourth row meets the conditions the first three
                // break, so its prompt is answered Cancel and nothing is withdrawn.
                string[][] cases =
                {
                    new[] { "", "500", "False", "关联微信" },
                    new[] { "wx-2", "99.9", "False", "提现额度不足" },
                    new[] { "wx-3", "150", "TRUE", "处理中" },
                    new[] { "wx-4", "150", "False", "马上体验" },
                };
                foreach (string[] c in cases)
                {
                    FormMain form = Open("MyOpenID", c[0], "MyEarn", c[1]);
                    Mbase.SetReg("payState", c[2]);
                    // Messages shown while the window opened are dropped, so Single sees only the
                    // box raised by the apply click.
                    Ui.Messages.Clear();
                    Ui.Reply = DialogResult.Cancel;
                    Ui.Click(form, "btnApply_Click");
                    Assert.Contains(c[3], Ui.Messages.Single());
                    // A refused or cancelled withdrawal leaves the stored earnings exactly as
                    // given, e.g. "99.9" stays "99.9".
                    Assert.Equal(c[1], Ui.Column(Network.UserEmail, "MyEarn"));
                    Assert.Empty(Records(form));
                    Assert.Empty(Ui.Find<ListView>(form, "lvPayRec").Items);
                }
            });
        }

        [Fact]
        public void RefreshReloadsTheRecordsFromTheFile()
        {
            Ui.Run(() =>
            {
                FormMain form = Open("MyOpenID", "wx-5", "MyEarn", "120");
                Ui.Click(form, "btnApply_Click");
                // A record kept from more than fifteen days ago (nine fields, as saved) shows as settled.
                string old = "2020-01-02 10:00>100>0>3.0>5.0>100>92>92>00:00:00";
                // The old line is appended after the new record, so it becomes the second row once
                // the list is rebuilt.
                File.AppendAllText(Ui.Get(form, "userPath") + "payRec.txt", old + "\n");
                ListView list = Ui.Find<ListView>(form, "lvPayRec");
                // The visible row is altered, so the assertion below passes only if the refresh
                // rebuilds the list from the file.
                list.Items[0].SubItems[1].Text = "stale";
                Ui.Set(form, "refPaying", 4);
                Ui.Messages.Clear();
                Ui.Click(form, "btnRefPaying_Click");
                Assert.Contains("收益结算已更新", Ui.Messages.Single());
                Assert.Equal(new[] { Records(form)[0] + ">申请中", old + ">已结算" }, list.Items.Cast<ListViewItem>().Select(Row));
                // The 120 of earnings was withdrawn in full, so 120 − 120 shows as "0.0", with the
                // same one-decimal format as "12.3" on the main window.
                Assert.Equal("0.0", Ui.Find<Label>(form, "labMyEarn").Text);
                Assert.False(Ui.Find<Button>(form, "btnRefPaying").Enabled);
            });
        }

        [Fact]
        public void RecordAndScoreSubPanelsSwitch()
        {
            Ui.Run(() =>
            {
                FormMain form = Open();
                // The score panel replaces the record list and the buy panel; btnPayInfo_Click
                // restores both and hides the score panel.
                Ui.Click(form, "btnScore_Click");
                Assert.True(Ui.Find<Panel>(form, "plScore").Visible);
                Assert.False(Ui.Find<ListView>(form, "lvPayRec").Visible);
                Assert.False(Ui.Find<Panel>(form, "plBuy").Visible);
                Ui.Click(form, "btnPayInfo_Click");
                Assert.False(Ui.Find<Panel>(form, "plScore").Visible);
                Assert.True(Ui.Find<ListView>(form, "lvPayRec").Visible);
                Assert.True(Ui.Find<Panel>(form, "plBuy").Visible);
                Assert.True(Ui.Find<Button>(form, "btnOtherVer").Visible);
            });
        }

        /// <summary>
        /// Index -1 leaves no bank selected. Messages are cleared before the click, so callers can
        /// check the single reply of this save alone.
        /// </summary>
        private static void Bank(FormMain form, int index, string user, string branch, string account)
        {
            Ui.Find<ComboBox>(form, "cbBankName").SelectedIndex = index;
            Ui.Find<TextBox>(form, "txtBankUser").Text = user;
            Ui.Find<TextBox>(form, "txtBank").Text = branch;
            Ui.Find<TextBox>(form, "txtBankAccount").Text = account;
            Ui.Messages.Clear();
            Ui.Click(form, "btnBankOk_Click");
        }

        [Fact]
        public void BankAccountIsSavedAndLocked()
        {
            Ui.Run(() =>
            {
                FormMain form = Open();
                Ui.Click(form, "btnScore_Click");
                // The combo index is stored as paytype, so index 2 is saved as "2".
                Bank(form, 2, "张三", "北京分行", "6222000011112222");
                Assert.Contains("保存成功!", Ui.Messages);
                Assert.Equal("2|张三|北京分行|6222000011112222", string.Join("|", new[] { "paytype", "payuser", "paybank", "payaccount" }.Select(c => Ui.Column(Network.UserEmail, c))));
                Assert.False(Ui.Find<ComboBox>(form, "cbBankName").Enabled);
                Assert.False(Ui.Find<TextBox>(form, "txtBankAccount").Enabled);
                Assert.False(Ui.Find<Button>(form, "btnBankOk").Enabled);
            });
        }

        [Fact]
        public void BankAccountNeedsABankAndAllFieldsButAlipayNeedsNoBranch()
        {
            Ui.Run(() =>
            {
                FormMain form = Open();
                string email = Network.UserEmail;
                Bank(form, -1, "李四", "支行", "123");
                Assert.Equal("未指定提现银行，保存失败.", Ui.Messages.Single());
                // A bank without a branch is refused.
                Bank(form, 0, "李四", "", "123");
                Assert.Equal("保存失败,请按要求填写.", Ui.Messages.Single());
                // Index 5, shown as 支付宝 for paytype 5 on the main window, still needs an account.
                Bank(form, 5, "李四", "", "");
                Assert.Equal("保存失败,请按要求填写.", Ui.Messages.Single());
                // After the refusals nothing is stored and the save button stays usable.
                Assert.Equal("", Ui.Column(email, "paytype"));
                Assert.True(Ui.Find<Button>(form, "btnBankOk").Enabled);
                // With index 5 an empty branch is accepted once an account is given.
                Bank(form, 5, "李四", "", "li@alipay.example");
                Assert.Contains("保存成功!", Ui.Messages);
                Assert.Equal("5", Ui.Column(email, "paytype"));
            });
        }

        [Fact]
        public void EachPlanOpensItsPaymentPageWithTheUsersId()
        {
            Ui.Run(() =>
            {
                FormMain form = Open();
                // The pages follow radioButton1 to radioButton3 in order.
                string[] pages = { "GouMai", "GouMai30", "GouMai3" };
                for (int i = 0; i < 3; i++)
                {
                    Ui.Find<RadioButton>(form, "radioButton" + (i + 1)).Checked = true;
                    string uri = null;
                    // When acts only once, so the handler is registered again on each pass;
                    // closing the payment form lets the loop go on.
                    Ui.When<FormPay>(pay => { uri = (string)Ui.Get(pay, "uri"); pay.Close(); });
                    Ui.Click(form, "btnBuy_Click");
                    // The expected address is Network.GetStr(1), then the page, then
                    // ".aspx?UserId=", then the account's name column.
                    Assert.Equal(Network.GetStr(1) + pages[i] + ".aspx?UserId=" + Ui.Column(Network.UserEmail, "name"), uri);
                }
                Assert.Equal(Mbase.APPVER, Ui.Get(form, "appVer"));
            });
        }

        [Fact]
        public void EditionButtonsShowTheEditionPicture()
        {
            Ui.Run(() =>
            {
                FormMain form = Open();
                foreach (string handler in new[] { "btnVer_Click", "btnOtherVer_Click" })
                {
                    bool shown = false;
                    // The handler is registered anew before each click, because When fires only
                    // once.
                    Ui.When<VerForm>(ver =>
                    {
                        shown = Ui.Find<Panel>(ver, "verPanel").Visible && Ui.Find<PictureBox>(ver, "verPictureBox").Image != null;
                        ver.Close();
                    });
                    Ui.Click(form, handler);
                    // The handler name is the assertion message, so a failure shows which button
                    // did not show the picture.
                    Assert.True(shown, handler);
                }
                Assert.Equal(Mbase.APPVER, Ui.Get(form, "appVer"));
            });
        }

        [Fact]
        public void ExchangeShowsItsNotice()
        {
            Ui.Run(() =>
            {
                FormMain form = Open();
                // The exchange button sits on the score panel, which is opened first.
                Ui.Click(form, "btnScore_Click");
                Ui.Click(form, "btnDuiHuan_Click");
                Assert.True(Ui.Find<Label>(form, "labDuiHuanTip").Visible);
            });
        }
    }
}
