/*
 * Hosts an embedded browser for a page picked by tent (title "升级VIP" for 0, "充值点数" for 1) and
 * navigates to uri when the form loads. Navigating shows a loading label and marquee bar, and
 * DocumentCompleted hides them and shows the browser. When a navigated URL contains
 * "AccountNoEmail.aspx", the form hides the browser. If that URL also holds a non-empty AccountNo,
 * the form passes it and a mapped tag to MyDataSql's MyList and MyAdd, then moves to an
 * AccountEmail page. Popup windows are cancelled, so navigation stays in this control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Cryptography;

namespace SyriNix
{
    public class FormPay : Form
    {
        private System.ComponentModel.IContainer components;
        private WebBrowser webBrowserPay;

        /// <summary>
        /// Picks the window title in FormPay_Load and then counts Navigating events, so the title
        /// is chosen before any increment.
        /// </summary>
        private int tent;
        private Label labLoading;
        private ProgressBar pbLoading;
        private string uri;
        private bool isAct;
        private MyDataSql myData;

        public MyDataSql MyData
        {
            get { return myData; }
        }

        public FormPay(int tent, string uri)
        {
            this.uri = "http://www.payment-site.example/AccountNoEmail.aspx?AccountNo=";
            // Read before InitializeComponent; later passed to every MyDataSql created in
            // webBrowserPay_Navigated.
            isAct = Convert.ToBoolean(Mbase.GetReg("uIsReg"));

            //构造函数

            InitializeComponent();

            this.tent = tent;
            this.uri = uri;
        }

        private void FormPay_Load(object sender, EventArgs e)
        {
            // Any value other than 0 or 1 leaves the designer title "FormPay".
            switch (tent)
            {
                case 0:
                    this.Text = "升级VIP";
                    break;
                case 1:
                    this.Text = "充值点数";
                    break;

            }

            webBrowserPay.Navigate(uri);
        }

        private void webBrowserPay_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The visibility checks keep repeated DocumentCompleted events (one per frame) from
            // resetting properties that are already set.
            if (labLoading.Visible)
            {
                pbLoading.Visible = labLoading.Visible = false;
            }

            if (!webBrowserPay.Visible)
            {
                webBrowserPay.Visible = true;
            }
        }

        private void webBrowserPay_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            string str = e.Url.ToString();
            if (str.Contains("AccountNoEmail.aspx"))
            {
                webBrowserPay.Visible = false;

                // Both markers must appear in the same URL string, for example as part of a query
                // value, for this branch to run.
                if (str.Contains("index2.aspx") == true)
                {
                    string accountNo = Network.GetValue(str, "AccountNo", "&");
                    if (!string.IsNullOrEmpty(accountNo))
                    {
                        string tag = Network.GetValue(str, "tag", "&");
                        myData = new MyDataSql(Network.GetStr(2), "Email", Network.UserEmail, isAct);
                        List<string[]> sqlColums = new List<string[]>();
                        myData.MyList(sqlColums, "text", accountNo);

                        // Free-text tags reduce to four fixed values; anything that matches none,
                        // including an empty tag, becomes "其他".
                        if (tag.Contains("东西五行星划算"))
                        {
                            tag = "东侧低区";
                        }
                        else if (tag.Contains("南区第25和26号"))
                        {
                            tag = "西侧低区";
                        }
                        else if (tag.Contains("北区第25和26号"))
                        {
                            tag = "东侧高区";
                        }
                        else
                        {
                            tag = "其他";
                        }

                        myData.MyList(sqlColums, "tag", tag);
                        myData.MyAdd(Network.UserEmail, sqlColums);

                    }


                }

                // uri must contain at least one '&', or temp[1] throws. The part after the first
                // '&' becomes tempToken, and the email is escaped for use as a query value.
                string[] temp = this.uri.Split('&');

                webBrowserPay.Navigate(Network.GetStr(1) + "AccountEmail.aspx?tempToken=" + temp[1] + "&email=" + Uri.EscapeDataString(Network.UserEmail));
            }
        }

        private void webBrowserPay_NewWindow(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

      
        private void webBrowserPay_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // With tent starting at 0, the indicator can appear during the first three
            // navigations. With tent at 1, it can appear only during the first two.
            if (tent < 3 && !labLoading.Visible)
            {
                pbLoading.Visible = labLoading.Visible = true;
            } 

            tent++;
        }

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.webBrowserPay = new System.Windows.Forms.WebBrowser();
            this.labLoading = new System.Windows.Forms.Label();
            this.pbLoading = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // webBrowserPay
            // 
            this.webBrowserPay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserPay.Location = new System.Drawing.Point(0, 0);
            this.webBrowserPay.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.webBrowserPay.MinimumSize = new System.Drawing.Size(23, 28);
            this.webBrowserPay.Name = "webBrowserPay";
            this.webBrowserPay.ScriptErrorsSuppressed = true;
            this.webBrowserPay.Size = new System.Drawing.Size(1008, 681);
            this.webBrowserPay.TabIndex = 0;
            this.webBrowserPay.WebBrowserShortcutsEnabled = false;
            this.webBrowserPay.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowserPay_DocumentCompleted);
            this.webBrowserPay.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowserPay_Navigated);
            this.webBrowserPay.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowserPay_Navigating);
            this.webBrowserPay.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowserPay_NewWindow);
            // 
            // labLoading
            // 
            this.labLoading.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labLoading.AutoSize = true;
            this.labLoading.BackColor = System.Drawing.Color.White;
            this.labLoading.ForeColor = System.Drawing.Color.DimGray;
            this.labLoading.Location = new System.Drawing.Point(463, 47);
            this.labLoading.Name = "labLoading";
            this.labLoading.Size = new System.Drawing.Size(65, 17);
            this.labLoading.TabIndex = 1;
            this.labLoading.Text = "页面加载中...";
            this.labLoading.Visible = false;
            // 
            // pbLoading
            // 
            this.pbLoading.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pbLoading.BackColor = System.Drawing.Color.White;
            this.pbLoading.Location = new System.Drawing.Point(315, 72);
            this.pbLoading.MarqueeAnimationSpeed = 15;
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Size = new System.Drawing.Size(352, 3);
            this.pbLoading.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pbLoading.TabIndex = 2;
            this.pbLoading.Visible = false;
            // 
            // FormPay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 681);
            this.Controls.Add(this.pbLoading);
            this.Controls.Add(this.labLoading);
            this.Controls.Add(this.webBrowserPay);
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "FormPay";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormPay";
            this.Load += new System.EventHandler(this.FormPay_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
