namespace ObleZo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Threading;

    using GlobalPlatformLib;
    using GlobalPlatformLib.PCSC;

    public partial class frmDranolinSCardManager : Form
    {
        #region Dispose and TerminateSCardEventHandler

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Terminating = true;
                MDIWrapper.MDITerminateSCardEventHandler();
                try
                {
                    int attempts = 5;
                    while (smartcardHandlerThread.IsAlive == true && attempts-- > 0)
                    {
                        MDIWrapper.MDITerminateSCardEventHandler();
                        Thread.Sleep(50);
                    }
                    if (smartcardHandlerThread != null && smartcardHandlerThread.IsAlive == true)
                    {
                        try
                        {
                            smartcardHandlerThread.Abort();
                        }
                        catch (ThreadAbortException)
                        {
                            Thread.Sleep(50);
                        }
                    }
                    Thread.Sleep(0);
                }
                catch { }
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            try
            {
                Application.Exit();
            }
            catch { }
        }
        
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDranolinSCardManager));
            this.tvTree = new System.Windows.Forms.TreeView();
            this.ilTreeViewIcons = new System.Windows.Forms.ImageList(this.components);
            this.lvInfo = new System.Windows.Forms.ListView();
            this.lvContainers = new System.Windows.Forms.ListView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsbSmartcard = new System.Windows.Forms.ToolStripDropDownButton();
            this.pINToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.authenticateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.changeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.initCardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.globalPlatformManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.globalPlatformKeysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbContainer = new System.Windows.Forms.ToolStripDropDownButton();
            this.zertifikatAnzeigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zertifikatPropagierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.containerLöschenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.containerAlsStandardSetzenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pKCS12DateiImportierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inAusgewähltenContainerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inNeuenContainerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbInfo = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvTree
            // 
            this.tvTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvTree.FullRowSelect = true;
            this.tvTree.HideSelection = false;
            this.tvTree.ImageIndex = 0;
            this.tvTree.ImageList = this.ilTreeViewIcons;
            this.tvTree.Location = new System.Drawing.Point(0, 0);
            this.tvTree.Name = "tvTree";
            this.tvTree.SelectedImageIndex = 0;
            this.tvTree.Size = new System.Drawing.Size(231, 390);
            this.tvTree.TabIndex = 1;
            this.tvTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTree_AfterSelect);
            this.tvTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvTree_KeyDown);
            // 
            // ilTreeViewIcons
            // 
            this.ilTreeViewIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTreeViewIcons.ImageStream")));
            this.ilTreeViewIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.ilTreeViewIcons.Images.SetKeyName(0, "solbetec.png");
            this.ilTreeViewIcons.Images.SetKeyName(1, "unknown.png");
            this.ilTreeViewIcons.Images.SetKeyName(2, "reader_empty.png");
            this.ilTreeViewIcons.Images.SetKeyName(3, "SolbetecCard");
            this.ilTreeViewIcons.Images.SetKeyName(4, "unsupportedCard");
            this.ilTreeViewIcons.Images.SetKeyName(5, "reader");
            // 
            // lvInfo
            // 
            this.lvInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvInfo.FullRowSelect = true;
            this.lvInfo.Location = new System.Drawing.Point(0, 0);
            this.lvInfo.Name = "lvInfo";
            this.lvInfo.Size = new System.Drawing.Size(653, 390);
            this.lvInfo.TabIndex = 2;
            this.lvInfo.UseCompatibleStateImageBehavior = false;
            this.lvInfo.View = System.Windows.Forms.View.Details;
            // 
            // lvContainers
            // 
            this.lvContainers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvContainers.FullRowSelect = true;
            this.lvContainers.HideSelection = false;
            this.lvContainers.Location = new System.Drawing.Point(0, 0);
            this.lvContainers.MultiSelect = false;
            this.lvContainers.Name = "lvContainers";
            this.lvContainers.Size = new System.Drawing.Size(653, 390);
            this.lvContainers.TabIndex = 3;
            this.lvContainers.UseCompatibleStateImageBehavior = false;
            this.lvContainers.View = System.Windows.Forms.View.Details;
            this.lvContainers.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lvContainers_ColumnWidthChanged);
            this.lvContainers.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvContainers_ItemSelectionChanged);
            this.lvContainers.DoubleClick += new System.EventHandler(this.lvContainers_DoubleClick);
            this.lvContainers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvContainers_MouseUp);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbRefresh,
            this.tsbSmartcard,
            this.tsbContainer,
            this.tsbInfo});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(888, 25);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbRefresh
            // 
            this.tsbRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbRefresh.Image = ((System.Drawing.Image)(resources.GetObject("tsbRefresh.Image")));
            this.tsbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRefresh.Name = "tsbRefresh";
            this.tsbRefresh.Size = new System.Drawing.Size(50, 22);
            this.tsbRefresh.Text = "&Refresh";
            this.tsbRefresh.Click += new System.EventHandler(this.tsbRefresh_Click);
            // 
            // tsbSmartcard
            // 
            this.tsbSmartcard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbSmartcard.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pINToolStripMenuItem,
            this.initCardToolStripMenuItem,
            this.globalPlatformManagerToolStripMenuItem,
            this.globalPlatformKeysToolStripMenuItem});
            this.tsbSmartcard.Image = ((System.Drawing.Image)(resources.GetObject("tsbSmartcard.Image")));
            this.tsbSmartcard.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSmartcard.Name = "tsbSmartcard";
            this.tsbSmartcard.Size = new System.Drawing.Size(74, 22);
            this.tsbSmartcard.Text = "Smartcard";
            // 
            // pINToolStripMenuItem
            // 
            this.pINToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.authenticateToolStripMenuItem,
            this.changeToolStripMenuItem,
            this.testToolStripMenuItem1});
            this.pINToolStripMenuItem.Name = "pINToolStripMenuItem";
            this.pINToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.pINToolStripMenuItem.Text = "PIN";
            // 
            // authenticateToolStripMenuItem
            // 
            this.authenticateToolStripMenuItem.Name = "authenticateToolStripMenuItem";
            this.authenticateToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.authenticateToolStripMenuItem.Text = "Authenticate";
            this.authenticateToolStripMenuItem.Click += new System.EventHandler(this.authenticateToolStripMenuItem_Click);
            // 
            // changeToolStripMenuItem
            // 
            this.changeToolStripMenuItem.Name = "changeToolStripMenuItem";
            this.changeToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.changeToolStripMenuItem.Text = "Change";
            this.changeToolStripMenuItem.Click += new System.EventHandler(this.changeToolStripMenuItem_Click);
            // 
            // testToolStripMenuItem1
            // 
            this.testToolStripMenuItem1.Name = "testToolStripMenuItem1";
            this.testToolStripMenuItem1.Size = new System.Drawing.Size(142, 22);
            this.testToolStripMenuItem1.Text = "test";
            this.testToolStripMenuItem1.Visible = false;
            this.testToolStripMenuItem1.Click += new System.EventHandler(this.testToolStripMenuItem1_Click);
            // 
            // initCardToolStripMenuItem
            // 
            this.initCardToolStripMenuItem.Name = "initCardToolStripMenuItem";
            this.initCardToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.initCardToolStripMenuItem.Text = "Initialise";
            this.initCardToolStripMenuItem.Click += new System.EventHandler(this.initCardToolStripMenuItem_Click);
            // 
            // globalPlatformManagerToolStripMenuItem
            // 
            this.globalPlatformManagerToolStripMenuItem.Name = "globalPlatformManagerToolStripMenuItem";
            this.globalPlatformManagerToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.globalPlatformManagerToolStripMenuItem.Text = "Global Platform Manager";
            this.globalPlatformManagerToolStripMenuItem.Click += new System.EventHandler(this.globalPlatformManagerToolStripMenuItem_Click);
            // 
            // globalPlatformKeysToolStripMenuItem
            // 
            this.globalPlatformKeysToolStripMenuItem.Name = "globalPlatformKeysToolStripMenuItem";
            this.globalPlatformKeysToolStripMenuItem.Size = new System.Drawing.Size(207, 22);
            this.globalPlatformKeysToolStripMenuItem.Text = "Global Platform Keys";
            this.globalPlatformKeysToolStripMenuItem.Click += new System.EventHandler(this.globalPlatformKeysToolStripMenuItem_Click);
            // 
            // tsbContainer
            // 
            this.tsbContainer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbContainer.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zertifikatAnzeigenToolStripMenuItem,
            this.zertifikatPropagierenToolStripMenuItem,
            this.containerLöschenToolStripMenuItem,
            this.containerAlsStandardSetzenToolStripMenuItem,
            this.pKCS12DateiImportierenToolStripMenuItem});
            this.tsbContainer.Image = ((System.Drawing.Image)(resources.GetObject("tsbContainer.Image")));
            this.tsbContainer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbContainer.Name = "tsbContainer";
            this.tsbContainer.Size = new System.Drawing.Size(72, 22);
            this.tsbContainer.Text = "&Container";
            // 
            // zertifikatAnzeigenToolStripMenuItem
            // 
            this.zertifikatAnzeigenToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.zertifikatAnzeigenToolStripMenuItem.Name = "zertifikatAnzeigenToolStripMenuItem";
            this.zertifikatAnzeigenToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.zertifikatAnzeigenToolStripMenuItem.Text = "Show Certificate";
            this.zertifikatAnzeigenToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.zertifikatAnzeigenToolStripMenuItem.Click += new System.EventHandler(this.zertifikatAnzeigenToolStripMenuItem_Click);
            // 
            // zertifikatPropagierenToolStripMenuItem
            // 
            this.zertifikatPropagierenToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.zertifikatPropagierenToolStripMenuItem.Name = "zertifikatPropagierenToolStripMenuItem";
            this.zertifikatPropagierenToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.zertifikatPropagierenToolStripMenuItem.Text = "Propagate Certificate";
            this.zertifikatPropagierenToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.zertifikatPropagierenToolStripMenuItem.Click += new System.EventHandler(this.zertifikatPropagierenToolStripMenuItem_Click);
            // 
            // containerLöschenToolStripMenuItem
            // 
            this.containerLöschenToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.containerLöschenToolStripMenuItem.Name = "containerLöschenToolStripMenuItem";
            this.containerLöschenToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.containerLöschenToolStripMenuItem.Text = "Delete Container";
            this.containerLöschenToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.containerLöschenToolStripMenuItem.Click += new System.EventHandler(this.containerLöschenToolStripMenuItem_Click);
            // 
            // containerAlsStandardSetzenToolStripMenuItem
            // 
            this.containerAlsStandardSetzenToolStripMenuItem.Name = "containerAlsStandardSetzenToolStripMenuItem";
            this.containerAlsStandardSetzenToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.containerAlsStandardSetzenToolStripMenuItem.Text = "Set Container as Default";
            this.containerAlsStandardSetzenToolStripMenuItem.Click += new System.EventHandler(this.containerAlsStandardSetzenToolStripMenuItem_Click);
            // 
            // pKCS12DateiImportierenToolStripMenuItem
            // 
            this.pKCS12DateiImportierenToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.pKCS12DateiImportierenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.inAusgewähltenContainerToolStripMenuItem,
            this.inNeuenContainerToolStripMenuItem});
            this.pKCS12DateiImportierenToolStripMenuItem.Name = "pKCS12DateiImportierenToolStripMenuItem";
            this.pKCS12DateiImportierenToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.pKCS12DateiImportierenToolStripMenuItem.Text = "Import PKCS #12 File";
            this.pKCS12DateiImportierenToolStripMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            // 
            // inAusgewähltenContainerToolStripMenuItem
            // 
            this.inAusgewähltenContainerToolStripMenuItem.Name = "inAusgewähltenContainerToolStripMenuItem";
            this.inAusgewähltenContainerToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.inAusgewähltenContainerToolStripMenuItem.Text = "In ausgewählten Container";
            this.inAusgewähltenContainerToolStripMenuItem.Click += new System.EventHandler(this.inAusgewähltenContainerToolStripMenuItem_Click);
            // 
            // inNeuenContainerToolStripMenuItem
            // 
            this.inNeuenContainerToolStripMenuItem.Name = "inNeuenContainerToolStripMenuItem";
            this.inNeuenContainerToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.inNeuenContainerToolStripMenuItem.Text = "In neuen Container";
            this.inNeuenContainerToolStripMenuItem.Click += new System.EventHandler(this.inNeuenContainerToolStripMenuItem_Click);
            // 
            // tsbInfo
            // 
            this.tsbInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsbInfo.Image = ((System.Drawing.Image)(resources.GetObject("tsbInfo.Image")));
            this.tsbInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbInfo.Name = "tsbInfo";
            this.tsbInfo.Size = new System.Drawing.Size(32, 22);
            this.tsbInfo.Text = "&Info";
            this.tsbInfo.Click += new System.EventHandler(this.tsbInfo_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tvTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.lvContainers);
            this.splitContainer1.Panel2.Controls.Add(this.lvInfo);
            this.splitContainer1.Size = new System.Drawing.Size(888, 390);
            this.splitContainer1.SplitterDistance = 231;
            this.splitContainer1.TabIndex = 5;
            // 
            // frmDranolinSCardManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(888, 415);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmDranolinSCardManager";
            this.Text = "Solbetec Smart Card Middleware 2012 - Management";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDranolinSCardManager_FormClosing);
            this.Shown += new System.EventHandler(this.frmDranolinSCardManager_Shown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private IContainer components;
        private TreeView tvTree;
        private ImageList ilTreeViewIcons;
        private ListView lvInfo;
        private ListView lvContainers;
        private ToolStrip toolStrip1;
        private SplitContainer splitContainer1;

        private ToolStripButton tsbRefresh;
        private Thread smartcardHandlerThread;
        private int preventRefresh = 0;
        private ToolStripDropDownButton tsbSmartcard;
        private ToolStripMenuItem pINToolStripMenuItem;
        private ToolStripMenuItem authenticateToolStripMenuItem;
        private ToolStripMenuItem changeToolStripMenuItem;
        private ToolStripDropDownButton tsbContainer;
        private ToolStripMenuItem zertifikatAnzeigenToolStripMenuItem;
        private ToolStripMenuItem zertifikatPropagierenToolStripMenuItem;
        private ToolStripButton tsbInfo;
        private ToolStripMenuItem globalPlatformManagerToolStripMenuItem;
        private ToolStripMenuItem containerLöschenToolStripMenuItem;
        private ToolStripMenuItem pKCS12DateiImportierenToolStripMenuItem;
        private ToolStripMenuItem inAusgewähltenContainerToolStripMenuItem;
        private ToolStripMenuItem inNeuenContainerToolStripMenuItem;
        private ToolStripMenuItem containerAlsStandardSetzenToolStripMenuItem;
        private ToolStripMenuItem initCardToolStripMenuItem;
        private ToolStripMenuItem globalPlatformKeysToolStripMenuItem;
        private ToolStripMenuItem testToolStripMenuItem1;
        private bool Terminating = false;
    }
}
