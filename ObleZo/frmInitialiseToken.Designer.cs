namespace ObleZo
{
    using System.Windows.Forms;

    partial class frmInitialiseToken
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
            this.lblLabel = new System.Windows.Forms.Label();
            this.tbLabel = new System.Windows.Forms.TextBox();
            this.lblPin = new System.Windows.Forms.Label();
            this.tbPin = new System.Windows.Forms.TextBox();
            this.lblPinRepeat = new System.Windows.Forms.Label();
            this.tbPinRepeat = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblLabel
            // 
            this.lblLabel.AutoSize = true;
            this.lblLabel.Location = new System.Drawing.Point(12, 15);
            this.lblLabel.Name = "lblLabel";
            this.lblLabel.Text = "Token label:";
            // 
            // tbLabel
            // 
            this.tbLabel.Location = new System.Drawing.Point(110, 12);
            this.tbLabel.Name = "tbLabel";
            this.tbLabel.Size = new System.Drawing.Size(160, 20);
            this.tbLabel.TabIndex = 0;
            // 
            // lblPin
            // 
            this.lblPin.AutoSize = true;
            this.lblPin.Location = new System.Drawing.Point(12, 41);
            this.lblPin.Name = "lblPin";
            this.lblPin.Text = "New PIN:";
            // 
            // tbPin
            // 
            this.tbPin.Location = new System.Drawing.Point(110, 38);
            this.tbPin.Name = "tbPin";
            this.tbPin.Size = new System.Drawing.Size(160, 20);
            this.tbPin.TabIndex = 1;
            this.tbPin.UseSystemPasswordChar = true;
            // 
            // lblPinRepeat
            // 
            this.lblPinRepeat.AutoSize = true;
            this.lblPinRepeat.Location = new System.Drawing.Point(12, 67);
            this.lblPinRepeat.Name = "lblPinRepeat";
            this.lblPinRepeat.Text = "Repeat new PIN:";
            // 
            // tbPinRepeat
            // 
            this.tbPinRepeat.Location = new System.Drawing.Point(110, 64);
            this.tbPinRepeat.Name = "tbPinRepeat";
            this.tbPinRepeat.Size = new System.Drawing.Size(160, 20);
            this.tbPinRepeat.TabIndex = 2;
            this.tbPinRepeat.UseSystemPasswordChar = true;
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(114, 97);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 3;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(195, 97);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            // 
            // frmInitialiseToken
            // 
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(282, 132);
            this.Controls.Add(this.lblLabel);
            this.Controls.Add(this.tbLabel);
            this.Controls.Add(this.lblPin);
            this.Controls.Add(this.tbPin);
            this.Controls.Add(this.lblPinRepeat);
            this.Controls.Add(this.tbPinRepeat);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInitialiseToken";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Initialise token";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label lblLabel;
        private TextBox tbLabel;
        private Label lblPin;
        private TextBox tbPin;
        private Label lblPinRepeat;
        private TextBox tbPinRepeat;
        private Button btOK;
        private Button btCancel;
    }
}
