using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solbetec
{
    /// <summary>
    /// Borderless start-up window with the product name and version; tmrClose closes it.
    /// </summary>
    public class SplashScreenForm : Form
    {
        public Timer tmrClose;
        private Label lblProduct;

        public SplashScreenForm()
        {
            tmrClose = new Timer();
            tmrClose.Interval = 2000;
            tmrClose.Tick += new EventHandler(tmrClose_Tick);

            lblProduct = new Label();
            lblProduct.Dock = DockStyle.Fill;
            lblProduct.TextAlign = ContentAlignment.MiddleCenter;
            lblProduct.Font = new Font(lblProduct.Font.FontFamily, 14F, FontStyle.Bold);
            lblProduct.Text = Application.ProductName + Environment.NewLine + Application.ProductVersion;

            Controls.Add(lblProduct);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            ClientSize = new Size(400, 150);
        }

        /// <summary>
        /// Closes the window; while another window is modal, Mono may keep it open, so the timer
        /// then tries again at its next tick.
        /// </summary>
        private void tmrClose_Tick(object sender, EventArgs e)
        {
            Close();
            if (IsDisposed || !Visible)
                tmrClose.Stop();
        }
    }
}
