namespace Bootstrapper
{
    partial class ProductComponent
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

        private void InitializeComponent()
        {
            this.checkBox = new System.Windows.Forms.CheckBox();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelUpdate = new System.Windows.Forms.Label();
            this.labelState = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonInfo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            this.checkBox.Location = new System.Drawing.Point(3, 3);
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size(230, 22);
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(236, 6);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(90, 18);
            // 
            // labelUpdate
            // 
            this.labelUpdate.Location = new System.Drawing.Point(330, 6);
            this.labelUpdate.Name = "labelUpdate";
            this.labelUpdate.Size = new System.Drawing.Size(120, 18);
            // 
            // labelState
            // 
            this.labelState.Location = new System.Drawing.Point(236, 6);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(90, 18);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(454, 5);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(80, 18);
            // 
            // buttonInfo
            // 
            this.buttonInfo.Location = new System.Drawing.Point(538, 3);
            this.buttonInfo.Name = "buttonInfo";
            this.buttonInfo.Size = new System.Drawing.Size(40, 22);
            this.buttonInfo.Text = "Info";
            this.buttonInfo.Click += new System.EventHandler(this.buttonInfo_Click);
            // 
            // ProductComponent
            // 
            this.Controls.Add(this.checkBox);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelUpdate);
            this.Controls.Add(this.labelState);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonInfo);
            this.Name = "ProductComponent";
            this.Size = new System.Drawing.Size(582, 28);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox checkBox;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelUpdate;
        private System.Windows.Forms.Label labelState;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button buttonInfo;
    }
}
