// The main window's start: an account's row loaded into the window, the week's chart or
// the "settled" notice, a skin picked and kept for the next start. (Minimising to the tray needs a
// window manager, which the test display has not: it was tried by hand.)
using System;
using System.Configuration;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SyriNix;
using Xunit;

namespace SyriNix.Tests
{
    public class MainTests
    {
        /// <summary>Signs email in as the login does and shows its main window (Load runs).</summary>
        internal static FormMain Open(string email)
        {
            Network.UserEmail = email;
            FormMain form = new FormMain(new MyDataSql(Network.GetStr(2), "User_email", email, false), false, 0);
            form.Show();
            return form;
        }

        [Fact]
        public void LoadsTheAccountRowAndTheChartOrTheSettledNotice()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                string today = Mbase.GetTime(Network.GetStr(3)).ToString("yyyy-MM-dd");
                string email = Ui.NewAccount("pw123", false, "shareNickName", "小明", "MyCharts", "2500", "MyEarn", "12.34",
                    "MyCalendarMark", today, "MyPointToday", "7", "MyQuestion1", "您的出生地是?", "paytype", "5", "payuser", "张三");
                for (Ui.Beat(); Network.GetStr(4).Split('|').Length <= 10; Ui.Beat())
                {
                    Ui.NewAccount();
                }
                FormMain form = Open(email);
                Assert.Equal("小明", Ui.Find<Label>(form, "labUserName").Text);
                Assert.Equal(Ui.Column(email, "name"), Ui.Find<Label>(form, "labID").Text);
                Assert.Equal("12.3", Ui.Find<Label>(form, "labMyEarn").Text);
                Assert.Equal("12.3", Ui.Find<Label>(form, "labGearn").Text);
                Assert.Equal("250", Ui.Find<Label>(form, "labScore").Text);
                Assert.Equal("银牌成员", Ui.Find<Label>(form, "labTitle").Text);
                Assert.Equal("您的出生地是?", Ui.Find<Label>(form, "labQuestion").Text);
                Assert.Equal(7, Ui.Get(form, "todayPoint"));
                Assert.Equal("127.0.0.1", Ui.Find<Label>(form, "labIP").Text);
                ComboBox bank = Ui.Find<ComboBox>(form, "cbBankName");
                Assert.Equal("支付宝", bank.Text);
                Assert.False(bank.Enabled);
                Assert.Equal(Network.GetStr(4).Split('|').Length, Ui.Find<ListView>(form, "lvCharts").Items.Count);
                Assert.Empty(Ui.Messages);

                Network.InitStr = Regex.Replace(Network.InitStr, "\"s4\":\"[^\"]*\"", "\"s4\":\"a>9|b>8\"");
                form = Open(email);
                Assert.Empty(Ui.Find<ListView>(form, "lvCharts").Items);
                Assert.Contains("本周已经结算,上周统计，明日恢复！", Ui.Messages);
            });
        }

        [Fact]
        public void KeepsThePickedSkinForTheNextStart()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                FormMain form = Open(Ui.NewAccount());
                Ui.When<SetSkin>(dialog => Ui.Call(dialog, "picSkin_Click", Ui.Find<PictureBox>(dialog, "picSkin3"), EventArgs.Empty));
                Ui.Click(form, "btnSkin_Click");
                Assert.Equal((short)3, Ui.Get(form, "skinNum"));
                Assert.Equal(((Bitmap)SetSkin.SkinImage(3)).GetPixel(0, 0), ((Bitmap)form.BackgroundImage).GetPixel(0, 0));
                // Read afresh from the file that this process's next start would read.
                Configuration saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                Assert.Equal("3", saved.AppSettings.Settings["SkinNum"].Value);
                // A deleted setting stays deleted for the next start.
                typeof(FormMain).Assembly.GetType("SyriNix.AppConfig").GetMethod("DelValue").Invoke(null, new object[] { "SkinNum" });
                Assert.Null(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["SkinNum"]);
                Ui.Call(form, "SetSkin", (short)0);
            });
        }
    }
}
