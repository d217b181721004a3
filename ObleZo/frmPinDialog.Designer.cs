namespace ObleZo
{
    using System.Windows.Forms;

    partial class frmPinDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblPin = new System.Windows.Forms.Label();
            this.tbPin = new System.Windows.Forms.TextBox();
            this.lblNewPin = new System.Windows.Forms.Label();
            this.tbNewPin = new System.Windows.Forms.TextBox();
            this.lblNewPinRepeat = new System.Windows.Forms.Label();
            this.tbNewPinRepeat = new System.Windows.Forms.TextBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPin
            // 
            this.lblPin.AutoSize = true;
            this.lblPin.Location = new System.Drawing.Point(12, 15);
            this.lblPin.Name = "lblPin";
            this.lblPin.Text = "PIN:";
            // 
            // tbPin
            // 
            this.tbPin.Location = new System.Drawing.Point(110, 12);
            this.tbPin.Name = "tbPin";
            this.tbPin.Size = new System.Drawing.Size(160, 20);
            this.tbPin.TabIndex = 0;
            this.tbPin.UseSystemPasswordChar = true;
            // 
            // lblNewPin
            // 
            this.lblNewPin.AutoSize = true;
            this.lblNewPin.Location = new System.Drawing.Point(12, 41);
            this.lblNewPin.Name = "lblNewPin";
            this.lblNewPin.Text = "New PIN:";
            // 
            // tbNewPin
            // 
            this.tbNewPin.Location = new System.Drawing.Point(110, 38);
            this.tbNewPin.Name = "tbNewPin";
            this.tbNewPin.Size = new System.Drawing.Size(160, 20);
            this.tbNewPin.TabIndex = 1;
            this.tbNewPin.UseSystemPasswordChar = true;
            // 
            // lblNewPinRepeat
            // 
            this.lblNewPinRepeat.AutoSize = true;
            this.lblNewPinRepeat.Location = new System.Drawing.Point(12, 67);
            this.lblNewPinRepeat.Name = "lblNewPinRepeat";
            this.lblNewPinRepeat.Text = "Repeat new PIN:";
            // 
            // tbNewPinRepeat
            // 
            this.tbNewPinRepeat.Location = new System.Drawing.Point(110, 64);
            this.tbNewPinRepeat.Name = "tbNewPinRepeat";
            this.tbNewPinRepeat.Size = new System.Drawing.Size(160, 20);
            this.tbNewPinRepeat.TabIndex = 2;
            this.tbNewPinRepeat.UseSystemPasswordChar = true;
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 92);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(338, 30);
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(194, 127);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 3;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(275, 127);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            // 
            // frmPinDialog
            // 
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(362, 162);
            this.Controls.Add(this.lblPin);
            this.Controls.Add(this.tbPin);
            this.Controls.Add(this.lblNewPin);
            this.Controls.Add(this.tbNewPin);
            this.Controls.Add(this.lblNewPinRepeat);
            this.Controls.Add(this.tbNewPinRepeat);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPinDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PIN authenticate";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label lblPin;
        private TextBox tbPin;
        private Label lblNewPin;
        private TextBox tbNewPin;
        private Label lblNewPinRepeat;
        private TextBox tbNewPinRepeat;
        private Label lblMessage;
        private Button btOK;
        private Button btCancel;
    }
}
