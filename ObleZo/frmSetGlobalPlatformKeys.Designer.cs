namespace ObleZo
{
    using System.Windows.Forms;

    partial class frmSetGlobalPlatformKeys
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
            this.lblEncKey = new System.Windows.Forms.Label();
            this.tbEncKey = new System.Windows.Forms.TextBox();
            this.lblMacKey = new System.Windows.Forms.Label();
            this.tbMacKey = new System.Windows.Forms.TextBox();
            this.lblKekKey = new System.Windows.Forms.Label();
            this.tbKekKey = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblEncKey
            // 
            this.lblEncKey.AutoSize = true;
            this.lblEncKey.Location = new System.Drawing.Point(12, 15);
            this.lblEncKey.Name = "lblEncKey";
            this.lblEncKey.Text = "ENC key:";
            // 
            // tbEncKey
            // 
            this.tbEncKey.Location = new System.Drawing.Point(80, 12);
            this.tbEncKey.MaxLength = 32;
            this.tbEncKey.Name = "tbEncKey";
            this.tbEncKey.Size = new System.Drawing.Size(250, 20);
            this.tbEncKey.TabIndex = 0;
            // 
            // lblMacKey
            // 
            this.lblMacKey.AutoSize = true;
            this.lblMacKey.Location = new System.Drawing.Point(12, 41);
            this.lblMacKey.Name = "lblMacKey";
            this.lblMacKey.Text = "MAC key:";
            // 
            // tbMacKey
            // 
            this.tbMacKey.Location = new System.Drawing.Point(80, 38);
            this.tbMacKey.MaxLength = 32;
            this.tbMacKey.Name = "tbMacKey";
            this.tbMacKey.Size = new System.Drawing.Size(250, 20);
            this.tbMacKey.TabIndex = 1;
            // 
            // lblKekKey
            // 
            this.lblKekKey.AutoSize = true;
            this.lblKekKey.Location = new System.Drawing.Point(12, 67);
            this.lblKekKey.Name = "lblKekKey";
            this.lblKekKey.Text = "KEK key:";
            // 
            // tbKekKey
            // 
            this.tbKekKey.Location = new System.Drawing.Point(80, 64);
            this.tbKekKey.MaxLength = 32;
            this.tbKekKey.Name = "tbKekKey";
            this.tbKekKey.Size = new System.Drawing.Size(250, 20);
            this.tbKekKey.TabIndex = 2;
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(174, 97);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 3;
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(255, 97);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 4;
            this.btCancel.Text = "Cancel";
            // 
            // frmSetGlobalPlatformKeys
            // 
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(342, 132);
            this.Controls.Add(this.lblEncKey);
            this.Controls.Add(this.tbEncKey);
            this.Controls.Add(this.lblMacKey);
            this.Controls.Add(this.tbMacKey);
            this.Controls.Add(this.lblKekKey);
            this.Controls.Add(this.tbKekKey);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSetGlobalPlatformKeys";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Global Platform Keys";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label lblEncKey;
        private TextBox tbEncKey;
        private Label lblMacKey;
        private TextBox tbMacKey;
        private Label lblKekKey;
        private TextBox tbKekKey;
        private Button btOK;
        private Button btCancel;
    }
}
