// FormInitError: the dialog LoadingForm shows when the heartbeat or the database check fails.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriNix
{
    /// <summary>
    /// Fixed error dialog with one close button. Enter also closes it because the button is the
    /// AcceptButton.
    /// </summary>
    public class FormInitError : Form
    {
        private Label labMsg;
        private Button btnClose;

        public FormInitError()
        {
            this.InitializeComponent();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.labMsg = new Label();
            this.btnClose = new Button();
            this.SuspendLayout();
            // labMsg
            this.labMsg.Location = new Point(12, 12);
            this.labMsg.Name = "labMsg";
            this.labMsg.Size = new Size(296, 50);
            this.labMsg.Text = "初始化失败，请检查网络连接后重新启动软件。";
            this.labMsg.TextAlign = ContentAlignment.MiddleCenter;
            // btnClose
            this.btnClose.Location = new Point(122, 68);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 30);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // FormInitError
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(320, 110);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.labMsg);
            this.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormInitError";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "初始化错误";
            this.ResumeLayout(false);
        }
    }
}
