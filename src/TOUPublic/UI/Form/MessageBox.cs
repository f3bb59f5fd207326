/*
 * Shows a topmost, non-modal notice as soon as it is constructed and closes it when its timer
 * first ticks, disposing the timer once the form has closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TOUPublic.UI.Form
{
    /// <summary>
    /// 自动关闭的提示框：创建即显示，seconds 秒后关闭
    /// </summary>
    public class MessageBox : System.Windows.Forms.Form
    {
        private readonly Timer timer = new Timer();

        public MessageBox(string text, double seconds)
        {
            Text = "提示";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(320, 100);
            Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            // Seconds become milliseconds, at least 1 because Timer rejects smaller intervals: 1.5
            // gives 1500, and 0 or less gives 1.
            timer.Interval = Math.Max(1, (int)(seconds * 1000));
            timer.Tick += (s, e) => Close();
            FormClosed += (s, e) => timer.Dispose();
            Show();
            timer.Start();
        }
    }
}
