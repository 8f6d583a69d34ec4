// Ad forwarding: a start from the main window runs the rolling log and the run timer's
// points, earnings, class badge and minute sync, and the day change; a bad server time and an
// account bound to another machine are refused, a first start binds this machine.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SyriNix;
using Xunit;

namespace SyriNix.Tests
{
    public class ForwardTests
    {
        /// <summary>
        /// Calls the handler directly, so each call is one second and the test sets the pace.
        /// </summary>
        private static void Tick(FormMain form, int times, string handler = "timerSec_Tick")
        {
            for (int i = 0; i < times; i++)
            {
                Ui.Call(form, handler, form, EventArgs.Empty);
            }
        }

        [Fact]
        public void RunsTheLogAndTheCountersAndSyncsEveryMinute()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                // Starts at 199 points and 1.00 earned, the base for the figures below.
                string email = Ui.NewAccount("pw123", false, "MyCharts", "199", "MyEarn", "1.00");
                FormMain form = MainTests.Open(email);
                Ui.Click(form, "btnStartGj_Click");
                Assert.True(((Timer)Ui.Get(form, "timerSec")).Enabled);
                Assert.Equal("正在运行", Ui.Find<Label>(form, "labRunStatus").Text);
                long start = (long)Ui.Get(form, "timeStamp");
                for (int i = 0; i < 12; i++)
                {
                    Tick(form, 1);
                    Tick(form, 1, "timerRefGjInfo_Tick");
                }
                string[] log = Ui.Find<TextBox>(form, "txtGjInfo").Lines.Where(line => line.Length > 0).ToArray();
                for (int i = 0; i < 12; i++)
                {
                    // Each line carries the second of its own tick: start + 1 for the first.
                    Assert.Contains(Mbase.TimestampToDateTime(start + i + 1).ToString("HH:mm:ss"), log[i]);
                }
                Assert.EndsWith(email + " (" + Ui.Column(email, "name") + ")", log[11]);
                Assert.Equal("已运行12秒", form.Controls.OfType<StatusStrip>().Single().Items["tslStatus"].Text);
                Assert.Equal(12, Ui.Get(form, "todayPoint"));
                Assert.Equal("1.1", Ui.Find<Label>(form, "labMyEarn").Text);
                Assert.Equal("1.1", Ui.Find<Label>(form, "labGearn").Text);
                Assert.Equal("21", Ui.Find<Label>(form, "labScore").Text);
                Assert.Equal("铜牌成员", Ui.Find<Label>(form, "labTitle").Text);
                // The log keeps its last 45 lines, one entry a line.
                Tick(form, 40, "timerRefGjInfo_Tick");
                log = Ui.Find<TextBox>(form, "txtGjInfo").Lines;
                Assert.True(log.Length <= 46);
                Assert.All(log.Where(line => line.Length > 0), line => Assert.Single(Regex.Matches(line, @"\d\d:\d\d:\d\d")));

                // 47 more seconds make 59, and the account row still holds 199.
                Tick(form, 47);
                Assert.Equal("199", Ui.Column(email, "MyCharts"));
                // The 60th second syncs: 199 + 60 = 259 points, 1.00 + 60 × 0.01 = 1.60 earned, 60
                // points today.
                Tick(form, 1);
                string date = Mbase.TimestampToDateTime(start).ToString("yyyy-MM-dd");
                string[] expect = { "MyCharts", "259", "MyEarn", "1.60", "MyPointToday", "60", "MyTodayEarn", "0.60", "MyTodayProfit", "0.55", "MyCalendarMark", date };
                for (int i = 0; i < expect.Length; i += 2)
                {
                    Assert.Equal(expect[i + 1], Ui.Column(email, expect[i]));
                    Assert.Equal(expect[i + 1], Mbase.GetReg(expect[i]));
                }

                // The next day's first second starts today's counters again.
                long midnight = (long)(DateTime.Parse(date).AddDays(1) - Mbase.TimestampToDateTime(0)).TotalSeconds;
                Ui.Set(form, "timeStamp", midnight - 1);
                Tick(form, 1);
                Assert.Equal(1, Ui.Get(form, "todayPoint"));
                // 260 is the synced 259 plus this second's point, while today's count restarts at
                // 1.
                Assert.Equal(260, Ui.Get(form, "totalPoint"));
                Assert.Equal(DateTime.Parse(date).AddDays(1).ToString("yyyy-MM-dd"), Ui.Get(form, "appDate"));

                Ui.Click(form, "btnStartGj_Click");
                Assert.False(((Timer)Ui.Get(form, "timerSec")).Enabled);
                Assert.Equal("已手动停止.", Ui.Find<Label>(form, "labRunStatus").Text);
            });
        }

        [Fact]
        public void RefusesABadServerTimeAndAnotherMachinesAccountAndBindsAFirstStart()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                string email = Ui.NewAccount();
                FormMain form = MainTests.Open(email);
                string beat = Network.InitStr;
                // s3 carries the server's time in seconds; x is no number, so the start is
                // refused.
                Network.InitStr = Regex.Replace(beat, "\"s3\":\"[^\"]*\"", "\"s3\":\"x\"");
                Ui.Click(form, "btnStartGj_Click");
                Assert.Contains("服务器验证失败.", Ui.Messages);
                Assert.False(((Timer)Ui.Get(form, "timerSec")).Enabled);

                Network.InitStr = beat;
                Ui.Click(form, "btnStartGj_Click");
                Assert.True(((Timer)Ui.Get(form, "timerSec")).Enabled);
                // The first start binds the account to this machine's address in regtime and marks
                // it active.
                Assert.Equal(Mbase.GetMoAddress(), Ui.Column(email, "regtime"));
                Assert.True(Convert.ToBoolean(Ui.Column(email, "isact")));

                // An account already bound to another address is refused as expired, and its
                // binding is kept.
                string other = Ui.NewAccount("pw123", false, "regtime", "0A-0B-0C-0D-0E-0F", "isact", "True");
                form = MainTests.Open(other);
                Ui.Click(form, "btnStartGj_Click");
                Assert.Contains("过期", Ui.Messages.Last());
                Assert.Contains("已过期", Ui.Find<Label>(form, "labRunStatus").Text);
                Assert.False(((Timer)Ui.Get(form, "timerSec")).Enabled);
                Assert.Equal("0A-0B-0C-0D-0E-0F", Ui.Column(other, "regtime"));
            });
        }
    }
}
