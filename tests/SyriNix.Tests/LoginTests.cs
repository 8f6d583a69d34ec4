// The login form's jobs: register (FormReg), sign in, recover the password (FormFindKey), and the
// remember-password / auto-login boxes kept in the registry, driven through FormLogin as Program shows it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SyriNix;
using SyriNix.Controls;
using Xunit;

namespace SyriNix.Tests
{
    public class LoginTests
    {
        // A login form as Program makes it, done with its start-up load.
        private static FormLogin Open()
        {
            FormLogin login = new FormLogin(false, 0);
            login.Show();
            Ui.WaitFor(() => Ui.Find<Button>(login, "btnLogin").Enabled, "the login form's load");
            return login;
        }

        private static void Fill(Form form, string name, string text)
        {
            Ui.Find<WaterTextBox>(form, name).Text = text;
        }

        private static string Msg(Form form)
        {
            return Ui.Find<Label>(form, "labMsg").Text;
        }

        // Signs in; null when it succeeded (the form closed itself), else the refusal shown.
        private static string SignIn(FormLogin login, string email, string password)
        {
            Fill(login, "wtxtUserAccout", email);
            Fill(login, "wtxtKey", password);
            Ui.Click(login, "btnLogin_Click");
            // Waits for either outcome: signed in, or the button enabled again after a refusal.
            Ui.WaitFor(() => login.IsLogin || Ui.Find<Button>(login, "btnLogin").Enabled, "sign-in");
            return login.IsLogin ? null : Msg(login);
        }

        private static string Register(FormReg reg, string email, string key, string key2)
        {
            Fill(reg, "wtxtEmail", email);
            Fill(reg, "wtxtKey", key);
            Fill(reg, "wtxtKey2", key2);
            Ui.Click(reg, "btnRegOk_Click");
            return Msg(reg);
        }

        [Fact]
        public void RegistersThenSignsIn()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                // No remembered account, so the login form starts empty.
                Network.UserEmail = null;
                string email = "r" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@test.example";
                FormLogin login = Open();
                Ui.When<FormReg>(reg =>
                {
                    // The login form takes the registration form's place when it returns, as
                    // checked below.
                    reg.Location = new Point(77, 66);
                    Register(reg, email, "pw1", "pw1");
                });
                Ui.Click(login, "btnReg_Click");
                Assert.Equal(new Point(77, 66), login.Location);
                // The new email is handed back to the login box.
                Assert.Equal(email, Ui.Find<WaterTextBox>(login, "wtxtUserAccout").Text);
                Assert.True(Ui.Find<Button>(login, "btnLoginHelp").Visible);
                // The new account gets a numeric name.
                Assert.True(Mbase.IsNumeric(Ui.Column(email, "name")));
                Assert.Null(SignIn(login, email, "pw1"));
            });
        }

        [Fact]
        public void RegistrationRefusesBadInputDuplicatesAndShowsADatabaseFailure()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                string auto = Ui.NewAccount(), actu = Ui.NewAccount("pw", true);
                string fresh = "n" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@test.example";
                List<string> msgs = new List<string>();
                FormReg reg = new FormReg(0, Point.Empty);
                Ui.When<FormReg>(r =>
                {
                    // Cases: no @, an empty password, passwords differing in case, an existing
                    // account of each table, then a failing database.
                    msgs.Add(Register(r, "nobody.example", "pw", "pw"));
                    msgs.Add(Register(r, fresh, "", ""));
                    msgs.Add(Register(r, fresh, "pw", "pW"));
                    msgs.Add(Register(r, auto, "pw", "pw"));
                    msgs.Add(Register(r, actu, "pw", "pw"));
                    string good = Network.InitStr;
                    Network.InitStr = good.Replace("Pwd=syrinix", "Pwd=wrong"); // the database refuses
                    msgs.Add(Register(r, fresh, "pw", "pw"));
                    // Restored before closing so the rest of the run connects again.
                    Network.InitStr = good;
                    r.Close();
                });
                reg.ShowDialog();
                // Duplicates are caught in both tables.
                Assert.Equal(new[] { "请输入正确的邮箱帐号！", "请输入您的密码！", "两次输入的密码不一致！", "该邮箱已经注册！", "该邮箱已经注册！" }, msgs.GetRange(0, 5));
                // The database's own error text is shown.
                Assert.Contains("Access denied", msgs[5]);
                // No registration succeeded, so no email is handed back.
                Assert.Null(reg.RegEmail);
            });
        }

        [Fact]
        public void RecoversWithTheRightAnswerThenSignsInWithTheNewPassword()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                // the account the last start remembered, as Program hands it to the login form
                string email = Network.UserEmail = Ui.NewAccount("old", false, "MyQuestion1", "Pet?", "MyAnswer1", "cat");
                FormLogin login = Open();
                string wrong = null;
                Ui.When<FormFindKey>(key =>
                {
                    key.Location = new Point(55, 44);
                    Fill(key, "wtxtEmail", email);
                    Ui.Click(key, "btnFind_Click");
                    Fill(key, "txtAnswer", "dog");
                    Fill(key, "txtNewKey", "new");
                    Ui.Click(key, "btnSave_Click");
                    // A wrong answer is refused before the right one saves.
                    wrong = Msg(key);
                    Fill(key, "txtAnswer", "cat");
                    Ui.Click(key, "btnSave_Click");
                });
                Ui.Click(login, "btnForPassword_Click");
                Assert.Equal("密保答案错误！", wrong);
                // As with registration, the login form takes the dialog's last place.
                Assert.Equal(new Point(55, 44), login.Location);
                Assert.Equal("new", Ui.Column(email, "User_key"));
                Assert.Equal(email, Ui.Find<WaterTextBox>(login, "wtxtUserAccout").Text);
                // The old password no longer signs in.
                Assert.NotNull(SignIn(login, email, "old"));
                Assert.Null(SignIn(login, email, "new"));
            });
        }

        [Fact]
        public void RecoveryRefusesBadCasesThenRecoversAnAccountOfDataActu()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                string none = Ui.NewAccount(), actu = Ui.NewAccount("pw", true, "MyQuestion1", "City?", "MyAnswer1", "Rome");
                List<string> msgs = new List<string>();
                Ui.When<FormFindKey>(k =>
                {
                    // An unknown email, an account with no question, and one of data_actu that has
                    // one.
                    foreach (string email in new[] { "x" + none, none, actu })
                    {
                        Fill(k, "wtxtEmail", email);
                        Ui.Click(k, "btnFind_Click");
                        msgs.Add(Msg(k));
                    }
                    Fill(k, "txtAnswer", "Rome");
                    Ui.Click(k, "btnSave_Click");
                    // With the answer but no new password, the question is shown and the new
                    // password asked for.
                    msgs.Add(Ui.Find<Label>(k, "labQuestion").Text + Msg(k));
                    Fill(k, "txtNewKey", "pw2");
                    Ui.Click(k, "btnSave_Click");
                });
                // Nothing is remembered beforehand; the recovered account becomes
                // Network.UserEmail.
                Network.UserEmail = null;
                new FormFindKey(0, Point.Empty).ShowDialog();
                Assert.Equal(new[] { "该邮箱帐号不存在！", "该帐号没有设置密保问题，无法找回密码！", "请回答密保问题并输入新密码。", "City?请输入新密码！" }, msgs);
                Assert.Equal(actu, Network.UserEmail);
                Assert.Equal("pw2", Ui.Column(actu, "User_key", true));
            });
        }

        [Fact]
        public void SignInRefusesEmptyFieldsAndAWrongPasswordAndTakesAnAccountOfTheOtherTable()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                Network.UserEmail = null;
                string email = Ui.NewAccount("right"), actu = Ui.NewAccount("act", true);
                FormLogin login = Open();
                // An email of spaces counts as empty.
                Assert.Equal("请输入邮箱帐号！", SignIn(login, " ", "right"));
                Assert.Equal("请输入您的密码！", SignIn(login, email, ""));
                Assert.StartsWith("登录失败", SignIn(login, email, "wrong"));
                // An unknown email gets the same refusal as a wrong password.
                Assert.StartsWith("登录失败", SignIn(login, "x" + email, "right"));
                Assert.Null(SignIn(login, actu, "act"));
            });
        }

        [Fact]
        public void RemembersPasswordAndAutoLoginInTheRegistryForTheNextStart()
        {
            Ui.Run(() =>
            {
                Ui.Beat();
                Network.UserEmail = null;
                string email = Ui.NewAccount("kept");
                FormLogin login = Open();
                // Only auto-login is ticked; remember-password comes out ticked too at the next
                // start.
                Ui.Find<CheckBox>(login, "cbAutoLogin").Checked = true;
                Assert.Null(SignIn(login, email, "kept"));
                Func<string> filled = () => string.Join("|", Ui.Find<WaterTextBox>(login, "wtxtUserAccout").Text, Ui.Find<WaterTextBox>(login, "wtxtKey").Text,
                    Ui.Find<CheckBox>(login, "cbRemPassword").Checked, Ui.Find<CheckBox>(login, "cbAutoLogin").Checked);

                // As Program would, the next start is handed the email the registry remembered.
                Network.UserEmail = Mbase.GetReg("User_email");
                login = Open();
                Assert.Equal(email + "|kept|True|True", filled());
                // Unticking remember-password before closing clears the password and auto-login
                // for the next start, but keeps the email.
                Ui.Find<CheckBox>(login, "cbRemPassword").Checked = false;
                Ui.Click(login, "btnClose_Click");

                Network.UserEmail = Mbase.GetReg("User_email");
                login = Open();
                Assert.Equal(email + "||False|False", filled());
            });
        }
    }
}
