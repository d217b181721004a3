using System;
using System.Windows.Forms;

namespace Solbetec
{
    /// <summary>
    /// Keeps a status label readable: whenever its text changes, the whole text is also shown as
    /// the label's tool tip, so a message longer than the label can still be read.
    /// </summary>
    public static class LabelHelper
    {
        public static void MonitorLabel(Label label)
        {
            ToolTip toolTip = new ToolTip();
            label.TextChanged += delegate(object sender, EventArgs e)
            {
                toolTip.SetToolTip(label, label.Text);
            };
            toolTip.SetToolTip(label, label.Text);
        }
    }
}
