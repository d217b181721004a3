namespace Solbetec.ValbeFen
{
    partial class ctlDNEntriesList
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlDNEntriesList));
            this.btDelete = new System.Windows.Forms.Button();
            this.btAdd = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btMoveDown = new System.Windows.Forms.Button();
            this.btMoveUp = new System.Windows.Forms.Button();
            this.lbEntries = new System.Windows.Forms.ListBox();
            this.btDump = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btDelete
            // 
            this.btDelete.Location = new System.Drawing.Point(69, 18);
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new System.Drawing.Size(57, 23);
            this.btDelete.TabIndex = 1;
            this.btDelete.Text = "Delete";
            this.btDelete.UseVisualStyleBackColor = true;
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // btAdd
            // 
            this.btAdd.Location = new System.Drawing.Point(6, 18);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(57, 23);
            this.btAdd.TabIndex = 0;
            this.btAdd.Text = "Add new";
            this.btAdd.UseVisualStyleBackColor = true;
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "<title>";
            // 
            // btMoveDown
            // 
            this.btMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btMoveDown.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btMoveDown.BackgroundImage")));
            this.btMoveDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btMoveDown.Location = new System.Drawing.Point(106, 60);
            this.btMoveDown.Name = "btMoveDown";
            this.btMoveDown.Size = new System.Drawing.Size(16, 15);
            this.btMoveDown.TabIndex = 4;
            this.btMoveDown.UseVisualStyleBackColor = true;
            this.btMoveDown.Click += new System.EventHandler(this.btMoveDown_Click);
            // 
            // btMoveUp
            // 
            this.btMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btMoveUp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btMoveUp.BackgroundImage")));
            this.btMoveUp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btMoveUp.Location = new System.Drawing.Point(106, 46);
            this.btMoveUp.Name = "btMoveUp";
            this.btMoveUp.Size = new System.Drawing.Size(16, 15);
            this.btMoveUp.TabIndex = 3;
            this.btMoveUp.UseVisualStyleBackColor = true;
            this.btMoveUp.Click += new System.EventHandler(this.btMoveUp_Click);
            // 
            // lbEntries
            // 
            this.lbEntries.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.lbEntries.Location = new System.Drawing.Point(6, 44);
            this.lbEntries.Name = "lbEntries";
            this.lbEntries.Size = new System.Drawing.Size(118, 225);
            this.lbEntries.TabIndex = 13;
            this.lbEntries.SelectedIndexChanged += new System.EventHandler(this.lbEntries_SelectedIndexChanged);
            this.lbEntries.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lbEntries_MouseMove);
            // 
            // btDump
            // 
            this.btDump.Location = new System.Drawing.Point(95, -1);
            this.btDump.Name = "btDump";
            this.btDump.Size = new System.Drawing.Size(35, 21);
            this.btDump.TabIndex = 14;
            this.btDump.Text = "dmp";
            this.btDump.UseVisualStyleBackColor = true;
            this.btDump.Visible = false;
            this.btDump.Click += new System.EventHandler(this.btDump_Click);
            // 
            // ctlDNEntriesList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btDump);
            this.Controls.Add(this.btMoveDown);
            this.Controls.Add(this.btMoveUp);
            this.Controls.Add(this.btDelete);
            this.Controls.Add(this.btAdd);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbEntries);
            this.Name = "ctlDNEntriesList";
            this.Size = new System.Drawing.Size(129, 271);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btDelete;
        private System.Windows.Forms.Button btAdd;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btMoveUp;
        private System.Windows.Forms.Button btMoveDown;
        private System.Windows.Forms.ListBox lbEntries;
        private System.Windows.Forms.Button btDump;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
