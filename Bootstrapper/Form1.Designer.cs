namespace Bootstrapper
{
    partial class Form1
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
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageAdd = new System.Windows.Forms.TabPage();
            this.tabPageRemove = new System.Windows.Forms.TabPage();
            this.tabPageInstall = new System.Windows.Forms.TabPage();
            this.panelAdd = new System.Windows.Forms.FlowLayoutPanel();
            this.panelRemove = new System.Windows.Forms.FlowLayoutPanel();
            this.panelInstall = new System.Windows.Forms.FlowLayoutPanel();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageAdd);
            this.tabControl.Controls.Add(this.tabPageRemove);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(604, 360);
            // 
            // tabPageAdd
            // 
            this.tabPageAdd.Controls.Add(this.panelAdd);
            this.tabPageAdd.Name = "tabPageAdd";
            this.tabPageAdd.Text = "Install or update";
            // 
            // tabPageRemove
            // 
            this.tabPageRemove.Controls.Add(this.panelRemove);
            this.tabPageRemove.Name = "tabPageRemove";
            this.tabPageRemove.Text = "Remove";
            // 
            // tabPageInstall
            // 
            this.tabPageInstall.Controls.Add(this.panelInstall);
            this.tabPageInstall.Name = "tabPageInstall";
            this.tabPageInstall.Text = "Setup";
            // 
            // panelAdd, panelRemove, panelInstall
            // 
            this.panelAdd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAdd.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panelAdd.AutoScroll = true;
            this.panelRemove.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRemove.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panelRemove.AutoScroll = true;
            this.panelInstall.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInstall.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.panelInstall.AutoScroll = true;
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(8, 380);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(420, 20);
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(436, 376);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(85, 26);
            this.buttonStart.Text = "Start";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new System.Drawing.Point(527, 376);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(85, 26);
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(620, 410);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "SOS 2012 Setup";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageAdd;
        private System.Windows.Forms.TabPage tabPageRemove;
        private System.Windows.Forms.TabPage tabPageInstall;
        private System.Windows.Forms.FlowLayoutPanel panelAdd;
        private System.Windows.Forms.FlowLayoutPanel panelRemove;
        private System.Windows.Forms.FlowLayoutPanel panelInstall;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonClose;
    }
}
