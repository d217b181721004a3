namespace ObleZo
{
    using System;
    using System.Windows.Forms;

    using GlobalPlatformLib;
    using GlobalPlatformLib.PCSC;

    /// <summary>
    /// Initialises the token as the initializetoken command does: the label and a PIN typed twice,
    /// then GlobalPlatformManager.initialiseCard. Its question goes to a Yes/No box, its result and
    /// errors to message boxes. OK only after the card was initialised.
    /// </summary>
    public partial class frmInitialiseToken : Form
    {
        private SCardHelper.SCard card;

        public frmInitialiseToken(SCardHelper.SCard card)
        {
            InitializeComponent();
            this.card = card;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            QuestionDelegate question = delegate(string message)
            {
                return Global.MessageBoxYesNo(this, message) == DialogResult.Yes;
            };
            MessageDelegate info = delegate(string message)
            {
                Global.MessageBoxInfo(this, message);
            };

            if (tbLabel.Text.Length == 0)
            {
                Global.MessageBoxError(this, "Missing token label.");
                return;
            }
            if (tbPin.Text != tbPinRepeat.Text)
            {
                Global.MessageBoxError(this, "The new PIN numbers don't match.");
                return;
            }

            System.Windows.Forms.Cursor backupCursor = this.Cursor;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                GlobalPlatformManager.initialiseCard(question, card, tbLabel.Text, tbPin.Text);
            }
            catch (Exception ex)
            {
                this.Cursor = backupCursor;
                Global.MessageBoxError(this, ex.Message);
                return;
            }
            this.Cursor = backupCursor;

            info("Token initialized.");
            DialogResult = DialogResult.OK;
        }
    }
}
