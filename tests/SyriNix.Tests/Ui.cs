// Test helpers: runs the program's forms on one STA thread as a user would meet them, answers the
// message boxes and dialogs they open, reaches their controls and handlers, and makes accounts
// through the program's own MyDataSql.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyriNix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyriNix.Tests
{
    internal static class Ui
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>The texts of the message boxes answered during the last Run.</summary>
        public static List<string> Messages = new List<string>();

        /// <summary>The answer given to each message box.</summary>
        public static DialogResult Reply = DialogResult.OK;

        private static readonly List<Func<Form, bool>> handlers = new List<Func<Form, bool>>();

        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        private static Thread uiThread;

        /// <summary>
        /// Runs body on the one STA thread of all tests, with the dialog answerer going; rethrows its
        /// failure. One thread, since Mono's forms post their completions to the first thread that
        /// ran a message loop.
        /// </summary>
        public static void Run(Action body)
        {
            if (uiThread == null)
            {
                uiThread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Start();
            }
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            Messages = new List<string>();
            Reply = DialogResult.OK;
            handlers.Clear();
            work.Add(() =>
            {
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 150 };
                answerer.Tick += (s, e) => Answer();
                answerer.Start();
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                answerer.Stop();
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    form.Dispose();
                }
                done.Set();
            });
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(3)), "the forms did not finish");
            if (error != null)
            {
                throw new Exception(error.Message, error);
            }
        }

        /// <summary>When a form of type T opens, act on it (once).</summary>
        public static void When<T>(Action<T> act) where T : Form
        {
            Func<Form, bool> handler = null;
            handler = form =>
            {
                if (!(form is T))
                {
                    return false;
                }
                handlers.Remove(handler);
                act((T)form);
                return true;
            };
            handlers.Add(handler);
        }

        private static void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible)
                {
                    continue;
                }
                if (form.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)Get(form, "msgbox_text"));
                    form.DialogResult = Reply;
                }
                else
                {
                    handlers.ToList().Any(handler => handler(form));
                }
            }
        }

        /// <summary>Lets the forms handle what is waiting, for about ms milliseconds.</summary>
        public static void Pump(int ms = 300)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Pumps until done holds, for at most 20 s.</summary>
        public static void WaitFor(Func<bool> done, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Pump(50);
            }
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static object Get(object target, string name)
        {
            Type type = target.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any);
                if (field != null)
                {
                    return field.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, Any).SetValue(target, value);
        }

        /// <summary>Calls a handler or method of target by name.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethods(Any).Single(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(target, args);
        }

        public static void Click(Form form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        /// <summary>Fetches the heartbeat from the stand-in service as the loading form does.</summary>
        public static void Beat()
        {
            Network.InitStr = Network.GetHtml(Mbase.Decrypt(Setting("StartStr")) + Setting("CycleStr"), "Beat");
            Assert.Contains("\"ex\":1", Network.InitStr);
        }

        public static string Setting(string key)
        {
            return (string)typeof(FormMain).Assembly.GetType("SyriNix.AppConfig").GetMethod("GetValue").Invoke(null, new object[] { key });
        }

        /// <summary>A new account in data_auto (or data_actu), made with MyDataSql as registration does.</summary>
        public static string NewAccount(string password = "pw123", bool act = false, params string[] columns)
        {
            string email = "t" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@test.example";
            MyDataSql data = new MyDataSql(Network.GetStr(2), "Email", email, act);
            List<string[]> list = new List<string[]>();
            data.MyList(list, "Email", email);
            data.MyList(list, "User_email", email);
            data.MyList(list, "User_key", password);
            data.MyList(list, "name", Mbase.GetRnd(8, true, false, false));
            string[] defaults = { "User_act_key", "False", "isact", "False", "ERROR", "N", "regtime", "", "MyCalendarMark", "", "MyCharts", "0", "MyEarn", "0", "MyTodayProfit", "0", "MyPointToday", "0", "MyTodayEarn", "0" };
            for (int i = 0; i < defaults.Length; i += 2)
            {
                data.MyList(list, defaults[i], defaults[i + 1]);
            }
            for (int i = 0; i + 1 < columns.Length; i += 2)
            {
                data.MyList(list, columns[i], columns[i + 1]);
            }
            Assert.True(data.MyAdd(email, list), data.TipMsg);
            return email;
        }

        /// <summary>A column of an account as the database holds it now.</summary>
        public static string Column(string email, string column, bool act = false)
        {
            return new MyDataSql(Network.GetStr(2), "Email", email, act).MyQuery(email, column);
        }
    }
}
