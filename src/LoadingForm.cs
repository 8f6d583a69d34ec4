/*
 * Shows a small borderless splash form that runs a startup check on a background thread. It passes
 * the decrypted start string plus the cycle string to Network.GetHtml and keeps the reply in
 * Network.InitStr. If the reply signals success, it loads the user's row into a MyDataSql.
 * Progress messages flow back to the label and bar. The completion handler then either closes
 * quietly, shows the init-error dialog, or reveals the Exit button. The outcome is left in
 * LoadFailed and MyData.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace SyriNix
{
    public class LoadingForm : Form
    {
        private BackgroundWorker bgWorkerLoading;
        private bool isAct;
        private string startStr = string.Empty;
        private string cycleStr = string.Empty;
        private MyDataSql myData;
        /// <summary>
        /// Set by the worker on a bad reply and by the completion handler on each failure path;
        /// read in ProgressChanged on the UI thread to request cancellation.
        /// </summary>
        private bool loadFailed;
        private short skinNum;
        private IContainer components;
        private Label labelLoadMsg;
        private ProgressBar pbLoading;
        private Button btnLoadExit;

        public LoadingForm(string startStr, string cycleStr, bool isAct, short skinNum)
        {
            InitializeComponent();
            this.startStr = startStr;
            this.cycleStr = cycleStr;
            this.isAct = isAct;
            this.skinNum = skinNum;
            // The worker is built here rather than in InitializeComponent, so all three handlers
            // are attached before Load calls RunWorkerAsync.
            bgWorkerLoading = new BackgroundWorker();
            bgWorkerLoading.WorkerReportsProgress = true;
            bgWorkerLoading.WorkerSupportsCancellation = true;
            bgWorkerLoading.DoWork += bgWorkerLoading_DoWork;
            bgWorkerLoading.ProgressChanged += bgWorkerLoading_ProgressChanged;
            bgWorkerLoading.RunWorkerCompleted += bgWorkerLoading_RunWorkerCompleted;
        }

        //从心跳机制URL获得验证数据，成功后以之为参数进行启动
        private void LoadingForm_Load(object sender, EventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException if the worker is already running, so
            // IsBusy keeps a second start out.
            if (!bgWorkerLoading.IsBusy)
            {
                bgWorkerLoading.RunWorkerAsync();
            }
            // skinNum values 0 to 9 each pick a fixed background color; any other value, including
            // negatives, falls back to MediumBlue.
            switch (skinNum)
            {
                case 0:
                    this.BackColor = Color.FromArgb(8, 91, 168);
                    break;
                case 1:
                    this.BackColor = Color.FromArgb(255, 34, 3);
                    break;
                case 2:
                    this.BackColor = Color.FromArgb(1, 79, 90);
                    break;
                case 3:
                    this.BackColor = Color.FromArgb(67, 67, 67);
                    break;
                case 4:
                    this.BackColor = Color.FromArgb(0, 135, 146);
                    break;
                case 5:
                    this.BackColor = Color.FromArgb(140, 1, 192);
                    break;
                case 6:
                    this.BackColor = Color.FromArgb(32, 108, 0);
                    break;
                case 7:
                    this.BackColor = Color.FromArgb(255, 136, 3);
                    break;
                case 8:
                    this.BackColor = Color.FromArgb(255, 55, 125);
                    break;
                case 9:
                    this.BackColor = Color.FromArgb(76, 34, 27);
                    break;
                default:
                    this.BackColor = Color.MediumBlue;
                    break;
            }
        }

        //正式启动是异步的

        private void bgWorkerLoading_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Runs on a pool thread. startStr is decrypted with the default key, and if Decrypt
            // returns null the concatenation yields cycleStr alone. The reply is stored in the
            // static Network.InitStr.
            Network.InitStr = Network.GetHtml(Mbase.Decrypt(startStr, "") + cycleStr, "Beat");
            
            worker.ReportProgress(80, "心跳获取完成");

            // Success requires the literal text "ex":1 somewhere in the reply; a null or empty
            // reply counts as failure, and myData is not assigned on this path.
            if (string.IsNullOrEmpty(Network.InitStr) || !Network.InitStr.Contains("\"ex\":1"))
            {
                loadFailed = true;
                worker.ReportProgress(90, "心跳获取失败");
                return;
            }

            worker.ReportProgress(99, "数据库验证中……");
            // Reached only after a good reply; the lookup matches the Email column, and isAct
            // selects which table is read.
            myData = new MyDataSql(Network.GetStr(2), "Email", Network.UserEmail, isAct);
        }

        private void bgWorkerLoading_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, so the controls can be touched here; the reported values 80,
            // 90 and 99 all fit the bar's default 0 to 100 range.
            labelLoadMsg.Text = e.UserState.ToString();
            pbLoading.Value = e.ProgressPercentage;

            if (loadFailed) { bgWorkerLoading.CancelAsync(); }
        }

        private void bgWorkerLoading_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Checks run in a fixed order: a bad reply, then a failed database load, then an ERROR
            // column equal to Y for this email, then an exception from DoWork. Only when none
            // applies does the form close at the end.
            if (loadFailed)
            {
                loadingError();
                return;
            }

            if (myData != null && !myData.DataOK)
            {
                loadFailed = true;
                loadingError();
                return;
            }

            // MyQuery returns MysqlWrong when no row matches the email, and that is not Y, so a
            // missing row passes this check.
            if (myData != null && myData.MyQuery(Network.UserEmail, "ERROR") == "Y")
            {
                Mbase.SetReg("SyriNix_ver", "Apply4");
                Mbase.SetReg("SyriNix_srd", "Regedit");
                loadFailed = true;
                loadingError();
                return;
            }

            // An exception in DoWork means the MyDataSql was never assigned there, so the earlier
            // checks are skipped. This branch keeps the form open and swaps the progress bar for
            // the Exit button.
            if (e.Error != null)
            {
                labelLoadMsg.Text = "初始化错误，请检查网络和权限问题。";
                Mbase.SetReg("SyriNix_step", "Regedit");
                Mbase.SetReg("SyriNix_stage", "Regedit");
                loadFailed = true;
                pbLoading.Visible = false;
                btnLoadExit.Visible = true;
                return;
            }
            Close();
        }//RunWorkerCompleted End

        //加载失败的错误信息
        private void loadingError()
        {
            Mbase.SetReg("SyriNix_stage", "Regedit");
            Mbase.SetReg("SyriNix_step", "Regedit");
            FormInitError fie = new FormInitError();
            fie.ShowDialog();
            fie.Dispose();
            Close();
        }

        /********************Public********************/
        public MyDataSql MyData
        {
            // Null when the reply check failed or DoWork threw before the assignment, unless the
            // setter supplies a value.
            get { return myData; }
            set { myData = value; }
        }

        /// <summary>
        /// True after every failure path, including an ERROR value of Y; false only when the
        /// completion handler reached its final Close, unless the setter changes it.
        /// </summary>
        public bool LoadFailed
        {
            get { return loadFailed; }
            set { loadFailed = value; }
        }

        //退出按钮实现
        private void btnLoadExit_Click(object sender, EventArgs e)
        {
            // The form has no border or control box, so after a worker exception this button is
            // the only way to close it.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the 325 by 80 borderless layout; the Exit button starts hidden and sits over the
        /// progress bar's area, taking its place when shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelLoadMsg = new Label();
            this.pbLoading = new ProgressBar();
            this.btnLoadExit = new Button();
            this.SuspendLayout();
            // 
            // labelLoadMsg
            // 
            this.labelLoadMsg.ForeColor = SystemColors.ButtonHighlight;
            this.labelLoadMsg.Location = new Point(12, 9);
            this.labelLoadMsg.Name = "labelLoadMsg";
            this.labelLoadMsg.Size = new Size(294, 24);
            this.labelLoadMsg.TabIndex = 0;
            this.labelLoadMsg.Text = "Loading";
            this.labelLoadMsg.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pbLoading
            // 
            this.pbLoading.Location = new Point(12, 50);
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Size = new Size(301, 11);
            this.pbLoading.TabIndex = 1;
            // 
            // btnLoadExit
            // 
            this.btnLoadExit.Location = new Point(120, 45);
            this.btnLoadExit.Name = "btnLoadExit";
            this.btnLoadExit.Size = new Size(75, 23);
            this.btnLoadExit.TabIndex = 2;
            this.btnLoadExit.Text = "Exit";
            this.btnLoadExit.UseVisualStyleBackColor = true;
            this.btnLoadExit.Visible = false;
            this.btnLoadExit.Click += new EventHandler(this.btnLoadExit_Click);
            // 
            // LoadingForm
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(325, 80);
            this.ControlBox = false;
            this.Controls.Add(this.btnLoadExit);
            this.Controls.Add(this.pbLoading);
            this.Controls.Add(this.labelLoadMsg);
            this.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.Margin = new Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "LoadingForm";
            this.Load += new EventHandler(this.LoadingForm_Load);
            this.ResumeLayout(false);
        }
    }
}
