/*
 * Shows a fixed-size, centred modal dialog with the given text and Yes and No buttons. ShowDialog
 * hides the base method and returns true only for Yes; No, Escape or closing the window give
 * false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TOUPublic.UI.Form
{
    /// <summary>
    /// 确认框：ShowDialog() 选“是”返回 true，否则 false
    /// </summary>
    public class DetermineBox : System.Windows.Forms.Form
    {
        public DetermineBox(string text)
        {
            Text = "确认";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(320, 120);
            var yes = new Button { Text = "是", DialogResult = DialogResult.Yes, Location = new Point(70, 80) };
            var no = new Button { Text = "否", DialogResult = DialogResult.No, Location = new Point(175, 80) };
            Controls.Add(new Label { Text = text, Location = new Point(10, 10), Size = new Size(300, 60), TextAlign = ContentAlignment.MiddleCenter });
            Controls.Add(yes);
            Controls.Add(no);
            // Enter presses Yes and Escape presses No, closing the dialog with that button's
            // DialogResult.
            AcceptButton = yes;
            CancelButton = no;
        }

        /// <summary>
        /// Never returns null; a call through a Form-typed reference reaches the base method
        /// instead.
        /// </summary>
        public new bool? ShowDialog()
        {
            return base.ShowDialog() == DialogResult.Yes;
        }
    }
}
