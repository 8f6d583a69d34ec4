// The account page's jobs driven through FormMain as the program joins it (details, leave-checks,
// phone code, password, security question, local avatar, switch account) and their refusals.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SyriNix;
using Xunit;

namespace SyriNix.Tests
{
    public class AccountTests
    {
        // The outbox of the stand-in service started from the checkout these tests were built in.
        private static readonly string Outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../.run/sms_outbox.txt");

        // Runs body on the account page of a new account (password old1), signed in as login does.
        private static void Job(Action<FormMain, string> body, params string[] columns)
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                string email = Ui.NewAccount("old1", false, columns);
                FormMain form = MainTests.Open(email);
                Ui.Click(form, "btnAccount_Click");
                // The registry's avatar loads in the background; Mono refuses a second load meanwhile.
                Ui.WaitFor(() => Ui.Get(C(form, "picbHead"), "image_download") == null, "the avatar");
                // Messages from signing in and opening the page are dropped, so each test's Said
                // counts only those its own steps raise.
                Ui.Messages.Clear();
                body(form, email);
            });
        }

        // Sets the Text of controls (name, text, ...); returns the first.
        private static Control C(Form form, params string[] pairs)
        {
            // With a lone name the loop does nothing and the control is only looked up; a trailing
            // name without a text is never set.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                Ui.Find<Control>(form, pairs[i]).Text = pairs[i + 1];
            }
            return Ui.Find<Control>(form, pairs[0]);
        }

        // The message boxes shown so far, each by a part of its text.
        private static void Said(params string[] parts)
        {
            // The count must match too, so any message beyond the listed parts fails; parts are
            // matched in order, one per message.
            Assert.Equal(parts.Length, Ui.Messages.Count);
            for (int i = 0; i < parts.Length; i++)
            {
                Assert.Contains(parts[i], Ui.Messages[i]);
            }
        }

        /// <summary>
        /// Joins the account's columns with | in the order given, so one assertion checks several.
        /// </summary>
        private static string Row(string email, params string[] columns)
        {
            return string.Join("|", columns.Select(column => Ui.Column(email, column)));
        }

        [Fact]
        public void SavesDetails()
        {
            Job((f, email) =>
            {
                // This first click raises no message, as Said below counts only one; only the save
                // after typing reports 已保存.
                Ui.Click(f, "btnAOK_Click");
                C(f, "txtAQQ", "12345678", "txtAPhone", "13912345678", "txtAPostalCode", "100080");
                Ui.Click(f, "btnAOK_Click");
                Said("已保存");
                // The nickname is not typed: saving with QQ 12345678 fills in 小王同学.
                Assert.Equal("小王同学|13912345678|12345678|100080", Row(email, "shareNickName", "phoneNum", "qqNum", "postalCode"));
                Assert.Equal("小王同学|False", C(f, "labUserName").Text + "|" + C(f, "txtAQQ").Enabled);
                // The avatar address is built from the QQ number at size 140 and goes both to the
                // registry and to the picture box.
                string url = "http://q1.qlogo.cn/g?b=qq&nk=12345678&s=140";
                Assert.Equal(url + "|" + url, Mbase.GetReg("HeadPic") + "|" + ((PictureBox)C(f, "picbHead")).ImageLocation);
            });
        }

        [Fact]
        public void SaveRefusesEmptyQqOrPhoneAndRenamesForNewQq()
        {
            Job((f, email) =>
            {
                Ui.Click(f, "btnAOK_Click");
                // A QQ of spaces is refused as an empty one.
                C(f, "txtAQQ", " ");
                Ui.Click(f, "btnAOK_Click");
                // The new QQ stays typed while the empty phone is refused, so the save below
                // carries it.
                C(f, "txtAQQ", "23456789", "txtAPhone", "");
                Ui.Click(f, "btnAOK_Click");
                Said("QQ号", "联系手机");
                // Neither refused save reached the account.
                Assert.Equal("12345678|13912345678", Row(email, "qqNum", "phoneNum"));
                // A new QQ with the old QQ's nickname left in place takes the new QQ's nickname.
                C(f, "txtAPhone", "13912345678");
                Ui.Click(f, "btnAOK_Click");
                Assert.Equal("阿明", Ui.Column(email, "shareNickName"));
            }, "qqNum", "12345678", "shareNickName", "小王同学", "phoneNum", "13912345678");
        }

        [Fact]
        public void LeaveChecks()
        {
            Job((f, email) =>
            {
                string[] cases = { "txtAPhone", "12345", "txtADianHua", "123", "txtAQQ", "99x", "txtAPostalCode", "1000",
                    "txtAPhone", "13912345678", "txtADianHua", "01088886666", "txtAQQ", "12345678", "txtAPostalCode", "100080" };
                for (int i = 0; i < cases.Length; i += 2)
                {
                    C(f, cases[i], cases[i + 1]);
                    Ui.Click(f, cases[i] + "_Leave");
                    // Only the phone box is cleared on a bad value; the other three keep what was
                    // typed, and good values are left alone.
                    Assert.Equal(i == 0 ? "" : cases[i + 1], C(f, cases[i]).Text);
                }
                // One message for each bad value, none for the four good ones.
                Said("手机号", "固定电话", "QQ账户", "邮政编码");
            });
        }

        // Sends a code; true when the worker ran (its timer stopped: the test ticks it).
        private static bool Send(FormMain f, string phone)
        {
            bool done = false;
            ((BackgroundWorker)Ui.Get(f, "bgWorker")).RunWorkerCompleted += (s, e) => done = true;
            C(f, "txtAPhone", phone);
            Ui.Click(f, "btnGetCode_Click");
            // A refused phone leaves the countdown timer off, and the worker is not run.
            Timer timer = (Timer)Ui.Get(f, "getCodeTimer");
            if (!timer.Enabled)
            {
                return false;
            }
            timer.Stop();
            // The code goes out on the background worker, so its completion is awaited before the
            // outbox is read.
            Ui.WaitFor(() => done, "the code to be sent");
            return true;
        }

        [Fact]
        public void SendsCodeAndCountsDown()
        {
            Job((f, email) =>
            {
                // 138 and eight random digits make the eleven digits the service takes, and differ
                // from the bound 13900000000, which the form refuses.
                string phone = "138" + new Random().Next(10000000, 99999999);
                Assert.True(Send(f, phone) && Ui.Messages.Count == 0);
                // The outbox line is the phone, a space and the code the form keeps in phoneCode.
                Assert.Contains(phone + " " + Ui.Get(f, "phoneCode"), File.ReadAllLines(Outbox));
                Control button = C(f, "btnGetCode");
                ProgressBar bar = (ProgressBar)C(f, "pbGetCode");
                Assert.True(bar.Visible && !button.Enabled);
                // Tick i shows 90 minus i seconds and a bar value of i: the first tick shows 90
                // seconds, the ninetieth 1.
                for (int i = 0; i < 90; i++)
                {
                    Ui.Click(f, "GetCodeTimer_Tick");
                    Assert.Equal("再次发送(" + (90 - i) + "秒)|" + i + "|False", button.Text + "|" + bar.Value + "|" + button.Enabled);
                }
                // The 91st tick ends the countdown: the button is back and the bar hidden.
                Ui.Click(f, "GetCodeTimer_Tick");
                Assert.Equal("发送验证码|True|False", button.Text + "|" + button.Enabled + "|" + bar.Visible);
            }, "phoneNum", "13900000000");
        }

        [Fact]
        public void CodeRefusesStoredOrEmptyPhoneAndToldOfServiceError()
        {
            Job((f, email) =>
            {
                // The bound phone and a blank one are both refused before anything starts, so no
                // code is kept.
                Assert.False(Send(f, "13900000000") || Send(f, " "));
                Assert.False(C(f, "panelCode").Visible);
                Assert.Null(Ui.Get(f, "phoneCode"));
                // Ten digits pass the form, but the service wants eleven and answers error, so the
                // worker runs and the third message reports the failure.
                Assert.True(Send(f, "1380000000"));
                Said("绑定手机一致", "请输入更换手机号", "验证码发送失败");
            }, "phoneNum", "13900000000");
        }

        [Fact]
        public void ChangesPasswordAndSignsInWithIt()
        {
            Job((f, email) =>
            {
                C(f, "txtCurrentPw", "old1", "txtNewPw", "new2", "txtNewPw2", "new2");
                FormLogin login = null;
                // Set before the click: the login form comes up during btnNewPwOk_Click, and login
                // is read right after it.
                Ui.When<FormLogin>(form =>
                {
                    login = form;
                    Ui.WaitFor(() => C(form, "btnLogin").Enabled, "the login form's load");
                    C(form, "wtxtKey", "new2");
                    Ui.Click(form, "btnLogin_Click");
                    // Signed in, it closes itself; refused, it is closed here so the test can end.
                    for (int i = 0; i < 100 && form.Visible; i++)
                    {
                        Ui.Pump(100);
                    }
                    if (form.Visible)
                    {
                        form.Close();
                    }
                });
                Ui.Click(f, "btnNewPwOk_Click");
                Assert.Equal("new2", Ui.Column(email, "User_key"));
                // The login with the new password succeeded, and the main form was not disposed.
                Assert.True(login.IsLogin && !f.IsDisposed);
            });
        }

        [Fact]
        public void PasswordRefusesWrongCurrentDifferingOrEmptyNew()
        {
            Job((f, email) =>
            {
                bool loginShown = false;
                Ui.When<FormLogin>(form => { loginShown = true; form.Close(); });
                // Triples of current, new and repeated password: a wrong current one, two new ones
                // that differ, and a blank new one.
                string[] cases = { "old2", "new2", "new2", "old1", "new2", "new3", "old1", " ", " " };
                for (int i = 0; i < cases.Length; i += 3)
                {
                    C(f, "txtCurrentPw", cases[i], "txtNewPw", cases[i + 1], "txtNewPw2", cases[i + 2]);
                    Ui.Click(f, "btnNewPwOk_Click");
                }
                Said("当前密码错误", "两次输入密码不一样", "不能密码为空");
                Assert.Equal("old1", Ui.Column(email, "User_key"));
                // No refused change brings up the login form.
                Assert.False(loginShown);
            });
        }

        [Fact]
        public void SetsSecurityQuestionThenAsksOldAnswer()
        {
            Job((f, email) =>
            {
                // Set one, then: a wrong old answer, an empty new answer, the right old answer.
                string[] cases = { "0", "", "张三", "1", "李四", "王五", "1", "张三", "", "1", "张三", "王五" };
                for (int i = 0; i < cases.Length; i += 3)
                {
                    ((ComboBox)C(f, "cbQuestion")).SelectedIndex = int.Parse(cases[i]);
                    C(f, "txtAnswer", cases[i + 1], "txtNewAnswer", cases[i + 2]);
                    Ui.Click(f, "btnNewAnswerOk_Click");
                }
                // The first set asks for no old answer, none being stored; after it, 张三 must be
                // given.
                Said("密保设置成功", "原密保答案错误", "请输入密保答案", "密保设置成功");
                // The last save replaced both the question, now index 1, and the answer.
                Assert.Equal("您父亲的姓名是?|王五", Row(email, "MyQuestion1", "MyAnswer1"));
                Assert.Equal("您父亲的姓名是?", C(f, "labQuestion").Text);
            });
        }

        [Fact]
        public void PicksLocalAvatar()
        {
            Job((f, email) =>
            {
                string picture = Path.GetTempPath() + Guid.NewGuid().ToString("N") + ".png";
                // A 7 by 5 picture, so the check at the end can tell it from the avatar shown
                // before.
                new Bitmap(7, 5).Save(picture, System.Drawing.Imaging.ImageFormat.Png);
                // Mono's file dialog is a form of its own: type the path and press its open button.
                OpenFileDialog dialog = (OpenFileDialog)Ui.Get(f, "ofdHeadPic");
                // The dialog has to be answered while picbHead_Click is still running, so a timer
                // does it.
                Timer answer = new Timer { Interval = 200, Enabled = true };
                answer.Tick += (s, e) =>
                {
                    if (((Form)Ui.Get(dialog, "form")).Visible)
                    {
                        // Stopped first so the open button is pressed only once.
                        answer.Stop();
                        ((ComboBox)Ui.Get(dialog, "fileNameComboBox")).Text = picture;
                        ((Button)Ui.Get(dialog, "openSaveButton")).PerformClick();
                    }
                };
                Ui.Click(f, "picbHead_Click");
                string saved = Ui.Get(f, "userPath") + @"\users_icon.png";
                PictureBox head = (PictureBox)C(f, "picbHead");
                Assert.Equal(saved + "|" + saved, Mbase.GetReg("HeadPic") + "|" + head.ImageLocation);
                // The picture is copied byte for byte, not re-encoded.
                Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(saved));
                // The picture box may show it later, so the test waits rather than asserts at
                // once.
                Ui.WaitFor(() => head.Image?.Size == new Size(7, 5), "the avatar to show");
            });
        }

        [Fact]
        public void SwitchesAccount()
        {
            Job((f, email) =>
            {
                Mbase.SetReg("isAutoLogin", "True");
                // Declining the question leaves auto-login as it was.
                Ui.Reply = DialogResult.No;
                Ui.Click(f, "btnLInout_Click");
                Assert.Equal("True", Mbase.GetReg("isAutoLogin"));
                Ui.Reply = DialogResult.Yes;
                Ui.Click(f, "btnLInout_Click");
                // All three are set to lower-case false, unlike the True set above.
                Assert.Equal("false|false|false", Mbase.GetReg("isAutoLogin") + "|" + Mbase.GetReg("usrWin") + "|" + Mbase.GetReg("isAutoRun"));
                Ui.Pump();
                // Once the forms finish closing, no window is left open.
                Assert.Empty(Application.OpenForms.Cast<Form>());
            });
        }
    }
}
