namespace ObleZo
{
    using System;
    using System.Windows.Forms;

    using GlobalPlatformLib;
    using GlobalPlatformLib.PCSC;

    /// <summary>
    /// Authenticates the user PIN, or changes it (current, new, repeated). The dialog ends with OK
    /// only when the card accepted the PIN; a failure stays open and shows the return code and,
    /// when the card reports them, the remaining attempts.
    /// </summary>
    public partial class frmPinDialog : Form
    {
        private frmDranolinSCardManager.authType authType;
        private MDIWrapper mdiWrapper;

        public frmPinDialog(frmDranolinSCardManager.authType authType, MDIWrapper mdiWrapper)
        {
            InitializeComponent();
            this.authType = authType;
            this.mdiWrapper = mdiWrapper;

            bool change = (authType == frmDranolinSCardManager.authType.change);
            lblNewPin.Visible = change;
            tbNewPin.Visible = change;
            lblNewPinRepeat.Visible = change;
            tbNewPinRepeat.Visible = change;
            if (change)
            {
                this.Text = "PIN change";
                lblPin.Text = "Current PIN:";
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            int remaining = -1;
            SCardHelper.SCARD_RC rc;
            string action;
            try
            {
                if (authType == frmDranolinSCardManager.authType.change)
                {
                    if (tbNewPin.Text != tbNewPinRepeat.Text)
                    {
                        lblMessage.Text = "The new PIN numbers don't match.";
                        return;
                    }
                    action = "PIN change failed: ";
                    rc = mdiWrapper.ChangeAuthenticator(MDIWrapper.CardUserID.user, tbPin.Text, tbNewPin.Text, out remaining);
                }
                else
                {
                    action = "Authenticate failed: ";
                    rc = mdiWrapper.AuthenticatePin(MDIWrapper.CardUserID.user, tbPin.Text, out remaining);
                }
            }
            catch (SCARDException ex)
            {
                lblMessage.Text = ex.Message;
                return;
            }

            if (rc == SCardHelper.SCARD_RC.OK)
            {
                DialogResult = DialogResult.OK;
                return;
            }

            string message = action + String.Format("0x{0:X8} {1}", (int)(uint)rc, rc.ToString());
            if (remaining >= 0)
            {
                message += Environment.NewLine + "Remaining attempts: " + remaining;
            }
            lblMessage.Text = message;
            tbPin.Text = "";
            tbPin.Focus();
        }
    }
}
