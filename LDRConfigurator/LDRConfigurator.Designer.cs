using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solbetec.LDRConfigurator
{
    partial class LDRConfigurator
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
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new ToolStrip();
            this.connectDropDownButton = new ToolStripDropDownButton();
            this.localhostToolStripMenuItem = new ToolStripMenuItem();
            this.connectToolStripMenuItem = new ToolStripMenuItem();
            this.tbConnectHost = new ToolStripTextBox();
            this.tabControl1 = new TabControl();
            this.tabPageOverview = new TabPage();
            this.tabPageLog = new TabPage();
            this.tabPageWebService = new TabPage();
            this.tabPageProxies = new TabPage();
            this.tabPageLDAPServers = new TabPage();
            this.tabPageScheduler = new TabPage();
            this.tabPageLicence = new TabPage();
            this.tabPageFiles = new TabPage();
            this.tabPageEventLog = new TabPage();
            this.tabPageServiceControl = new TabPage();
            this.panelBottom = new Panel();
            this.tbHelp = new TextBox();
            this.lblStatus = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.btApply = new Button();
            this.tStatusUpdate = new Timer(this.components);
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.localhostToolStripMenuItem.Text = "localhost";
            this.localhostToolStripMenuItem.Click += new EventHandler(this.localhostToolStripMenuItem_Click);
            this.connectToolStripMenuItem.Text = "Connect to host";
            this.connectToolStripMenuItem.Click += new EventHandler(this.connectToolStripMenuItem_Click);
            this.connectDropDownButton.Text = "Connect";
            this.connectDropDownButton.DropDownItems.AddRange(new ToolStripItem[] { this.localhostToolStripMenuItem, this.connectToolStripMenuItem });
            this.tbConnectHost.Name = "tbConnectHost";
            this.tbConnectHost.AutoSize = false;
            this.tbConnectHost.Size = new Size(160, 25);
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.connectDropDownButton, this.tbConnectHost });
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tabPageOverview
            // 
            this.tabPageOverview.Name = "tabPageOverview";
            this.tabPageOverview.Text = "Overview";
            // 
            // tabPageLog
            // 
            this.cbLogLevel = comboBox(this.tabPageLog, "cbLogLevel", "Log level:", 0);
            this.tbLogFilename = textBox(this.tabPageLog, "tbLogFilename", "Log file:", 1);
            this.tbLogMaxLogfileSize = textBox(this.tabPageLog, "tbLogMaxLogfileSize", "Max. log file size:", 2);
            this.tbLogMaxLogfileSize.Width = 160;
            this.btLogMaxLogfileSizeToKB = button(this.tabPageLog, "btLogMaxLogfileSizeToKB", "x KB", new Point(326, rowY(2) - 1), new EventHandler(this.btLogMaxLogfileSizeToKB_Click));
            this.btLogMaxLogfileSizeToKB.Width = 50;
            this.btLogMaxLogfileSizeToMB = button(this.tabPageLog, "btLogMaxLogfileSizeToMB", "x MB", new Point(380, rowY(2) - 1), new EventHandler(this.btLogMaxLogfileSizeToMB_Click));
            this.btLogMaxLogfileSizeToMB.Width = 50;
            this.tbLogMaxLogfileHistory = textBox(this.tabPageLog, "tbLogMaxLogfileHistory", "Log files kept:", 3);
            this.cbLogEnableLogTransactions = checkBox(this.tabPageLog, "cbLogEnableLogTransactions", "Log transactions", 4);
            this.cbLogDumpConfigScheduler = checkBox(this.tabPageLog, "cbLogDumpConfigScheduler", "Dump the scheduler configuration on start", 5);
            this.cbLogDumpConfigReplicator = checkBox(this.tabPageLog, "cbLogDumpConfigReplicator", "Dump the replicator configuration on start", 6);
            this.tabPageLog.Name = "tabPageLog";
            this.tabPageLog.Text = "Log";
            // 
            // tabPageWebService
            // 
            this.cbWebserviceLoglevel = comboBox(this.tabPageWebService, "cbWebserviceLoglevel", "Log level:", 0);
            this.tbWebserviceLogFilename = textBox(this.tabPageWebService, "tbWebserviceLogFilename", "Log file:", 1);
            this.cbWebserviceAutomaticallyDeleteStatus = checkBox(this.tabPageWebService, "cbWebserviceAutomaticallyDeleteStatus", "Delete the status automatically", 2);
            this.tabPageWebService.Name = "tabPageWebService";
            this.tabPageWebService.Text = "Web Service";
            // 
            // tabPageProxies
            // 
            this.lbProxies = listBox(this.tabPageProxies, "lbProxies", new EventHandler(this.lbProxies_SelectedIndexChanged));
            this.btProxyAdd = button(this.tabPageProxies, "btProxyAdd", "Add", new Point(8, 316), new EventHandler(this.btProxyAdd_Click));
            this.btProxyDelete = button(this.tabPageProxies, "btProxyDelete", "Delete", new Point(88, 316), new EventHandler(this.btProxyDelete_Click));
            this.tbProxyName = textBox(this.tabPageProxies, "tbProxyName", "Name:", 0, 180);
            this.tbProxyHost = textBox(this.tabPageProxies, "tbProxyHost", "Host:", 1, 180);
            this.tbProxyPort = textBox(this.tabPageProxies, "tbProxyPort", "Port:", 2, 180);
            this.tbProxySyncPacketTTL = textBox(this.tabPageProxies, "tbProxySyncPacketTTL", "Sync packet TTL:", 3, 180);
            this.tbProxyMinTimeBetweenSync = textBox(this.tabPageProxies, "tbProxyMinTimeBetweenSync", "Min. time between syncs:", 4, 180);
            this.tbProxyTSLOptions = textBox(this.tabPageProxies, "tbProxyTSLOptions", "TLS options:", 5, 180);
            this.tbProxyTSLKeyFile = textBox(this.tabPageProxies, "tbProxyTSLKeyFile", "TLS key file:", 6, 180);
            this.tbProxyTSLCertFile = textBox(this.tabPageProxies, "tbProxyTSLCertFile", "TLS certificate file:", 7, 180);
            this.tbProxyTSLCaFile = textBox(this.tabPageProxies, "tbProxyTSLCaFile", "TLS CA file:", 8, 180);
            this.tbProxyTSLCaDir = textBox(this.tabPageProxies, "tbProxyTSLCaDir", "TLS CA folder:", 9, 180);
            this.cbTrustOptions = comboBox(this.tabPageProxies, "cbTrustOptions", "Trust options:", 10, 180);
            this.cbProxyTrustOptions0x2 = checkBox(this.tabPageProxies, "cbProxyTrustOptions0x2", "Check the OID", 11, 180);
            this.cbProxyTrustoptions0x100 = checkBox(this.tabPageProxies, "cbProxyTrustoptions0x100", "Check the FQDN", 12, 180);
            this.tabPageProxies.Name = "tabPageProxies";
            this.tabPageProxies.Text = "Proxies";
            // 
            // tabPageLDAPServers
            // 
            this.lbLDAPServers = listBox(this.tabPageLDAPServers, "lbLDAPServers", new EventHandler(this.lbLDAPServers_SelectedIndexChanged));
            this.btLDAPServerAdd = button(this.tabPageLDAPServers, "btLDAPServerAdd", "Add", new Point(8, 316), new EventHandler(this.btLDAPServerAdd_Click));
            this.btLDAPServerDelete = button(this.tabPageLDAPServers, "btLDAPServerDelete", "Delete", new Point(88, 316), new EventHandler(this.btLDAPServerDelete_Click));
            this.tbLDAPServerName = textBox(this.tabPageLDAPServers, "tbLDAPServerName", "Name:", 0, 180);
            this.tbLDAPServerHost = textBox(this.tabPageLDAPServers, "tbLDAPServerHost", "Host:", 1, 180);
            this.tbLDAPServerPortLDAP = textBox(this.tabPageLDAPServers, "tbLDAPServerPortLDAP", "LDAP port:", 2, 180);
            this.tbLDAPServerPortLDAPS = textBox(this.tabPageLDAPServers, "tbLDAPServerPortLDAPS", "LDAPS port:", 3, 180);
            this.tbLDAPServerAdminDN = textBox(this.tabPageLDAPServers, "tbLDAPServerAdminDN", "Admin DN:", 4, 180);
            this.tbLDAPServerAdminPassword = textBox(this.tabPageLDAPServers, "tbLDAPServerAdminPassword", "Admin password:", 5, 180);
            this.tbLDAPServerAdminPassword.Enter += new EventHandler(this.tbLDAPServerAdminPassword_Enter);
            this.tbLDAPServerTimeout = textBox(this.tabPageLDAPServers, "tbLDAPServerTimeout", "Timeout:", 6, 180);
            this.cbLDAPServerEnableSSL = comboBox(this.tabPageLDAPServers, "cbLDAPServerEnableSSL", "SSL:", 7, 180);
            this.cbLDAPServerTyp = comboBox(this.tabPageLDAPServers, "cbLDAPServerTyp", "Server type:", 8, 180);
            this.cbLDAPServerVersion = comboBox(this.tabPageLDAPServers, "cbLDAPServerVersion", "LDAP version:", 9, 180);
            this.tbLDAPServerBaseDN = textBox(this.tabPageLDAPServers, "tbLDAPServerBaseDN", "Base DN:", 10, 180);
            this.cbLDAPServerGroupTypes0x01 = checkBox(this.tabPageLDAPServers, "cbLDAPServerGroupTypes0x01", "Group type 1", 11, 180);
            this.cbLDAPServerGroupTypes0x01.Width = 100;
            this.cbLDAPServerGroupTypes0x02 = checkBox(this.tabPageLDAPServers, "cbLDAPServerGroupTypes0x02", "Group type 2", 11, 290);
            this.cbLDAPServerGroupTypes0x02.Width = 100;
            this.cbLDAPServerGroupTypes0x04 = checkBox(this.tabPageLDAPServers, "cbLDAPServerGroupTypes0x04", "Group type 4", 11, 400);
            this.cbLDAPServerGroupTypes0x04.Width = 100;
            this.cbLDAPServerGroupTypes0x08 = checkBox(this.tabPageLDAPServers, "cbLDAPServerGroupTypes0x08", "Group type 8", 11, 510);
            this.cbLDAPServerGroupTypes0x08.Width = 100;
            this.tbLDAPServerWebserviceAuthGroups = textBox(this.tabPageLDAPServers, "tbLDAPServerWebserviceAuthGroups", "Web service groups:", 12, 180);
            this.tbLDAPServerWebserviceAuthGroups.Multiline = true;
            this.tbLDAPServerWebserviceAuthGroups.ScrollBars = ScrollBars.Vertical;
            this.tbLDAPServerWebserviceAuthGroups.Height = 44;
            this.tabPageLDAPServers.Name = "tabPageLDAPServers";
            this.tabPageLDAPServers.Text = "LDAP Servers";
            // 
            // tabPageScheduler
            // 
            this.lbSchedulerEntries = listBox(this.tabPageScheduler, "lbSchedulerEntries", new EventHandler(this.lbSchedulerEntries_SelectedIndexChanged));
            this.tbSchedulerAdd = button(this.tabPageScheduler, "tbSchedulerAdd", "Add", new Point(8, 316), new EventHandler(this.tbSchedulerAdd_Click));
            this.tbSchedulerDelete = button(this.tabPageScheduler, "tbSchedulerDelete", "Delete", new Point(88, 316), new EventHandler(this.tbSchedulerDelete_Click));
            this.tbSchedulerEntryName = textBox(this.tabPageScheduler, "tbSchedulerEntryName", "Name:", 0, 180);
            this.tbSchedulerMinute = textBox(this.tabPageScheduler, "tbSchedulerMinute", "Minute:", 1, 180);
            this.tbSchedulerHour = textBox(this.tabPageScheduler, "tbSchedulerHour", "Hour:", 2, 180);
            this.tbSchedulerDayOfMonth = textBox(this.tabPageScheduler, "tbSchedulerDayOfMonth", "Day of month:", 3, 180);
            this.tbSchedulerMonth = textBox(this.tabPageScheduler, "tbSchedulerMonth", "Month:", 4, 180);
            this.tbSchedulerDayOfWeek = textBox(this.tabPageScheduler, "tbSchedulerDayOfWeek", "Day of week:", 5, 180);
            this.tbSchedulerMaximumRuntime = textBox(this.tabPageScheduler, "tbSchedulerMaximumRuntime", "Maximum runtime:", 6, 180);
            this.tbSchedulerQueryEntryName = textBox(this.tabPageScheduler, "tbSchedulerQueryEntryName", "Query:", 7, 180);
            this.tbSchedulerQueryEntryName.ReadOnly = true;
            this.tbSchedulerQueryQueryFilter = textBox(this.tabPageScheduler, "tbSchedulerQueryQueryFilter", "Query filter:", 8, 180);
            this.tbSchedulerQueryQueryBase = textBox(this.tabPageScheduler, "tbSchedulerQueryQueryBase", "Query base:", 9, 180);
            this.cbSchedulerQueryLDAPServerEntryName = comboBox(this.tabPageScheduler, "cbSchedulerQueryLDAPServerEntryName", "LDAP server:", 10, 180);
            this.cbSchedulerQueryProxyEntryName = comboBox(this.tabPageScheduler, "cbSchedulerQueryProxyEntryName", "Proxy:", 11, 180);
            this.cbSchedulerQueryScope = comboBox(this.tabPageScheduler, "cbSchedulerQueryScope", "Query scope:", 12, 180);
            this.tabPageScheduler.Name = "tabPageScheduler";
            this.tabPageScheduler.Text = "Scheduler";
            // 
            // tabPageLicence
            // 
            this.tbLicInfo = textBox(this.tabPageLicence, "tbLicInfo", "Licence:", 0);
            this.tbLicInfo2 = textBox(this.tabPageLicence, "tbLicInfo2", "Details:", 1);
            this.tbLicInfo3 = textBox(this.tabPageLicence, "tbLicInfo3", "Validity:", 2);
            this.tbLicInfo.ReadOnly = this.tbLicInfo2.ReadOnly = this.tbLicInfo3.ReadOnly = true;
            this.btnOrderLicence = button(this.tabPageLicence, "btnOrderLicence", "Order...", new Point(8, rowY(3)), new EventHandler(this.btnOrderLicence_Click));
            this.rtbLicenceAgreement = new RichTextBox();
            this.rtbLicenceAgreement.Name = "rtbLicenceAgreement";
            this.rtbLicenceAgreement.ReadOnly = true;
            this.rtbLicenceAgreement.Location = new Point(8, rowY(4) + 4);
            this.rtbLicenceAgreement.Size = new Size(600, 230);
            this.tabPageLicence.Controls.Add(this.rtbLicenceAgreement);
            this.tabPageLicence.Name = "tabPageLicence";
            this.tabPageLicence.Text = "Licence";
            // 
            // tabPageFiles
            // 
            this.dgvFiles = dataGridView(this.tabPageFiles, "dgvFiles", new string[] { "File", "Size", "Version", "Description", "Date", "Status" });
            this.tabPageFiles.Name = "tabPageFiles";
            this.tabPageFiles.Text = "Files";
            // 
            // tabPageEventLog
            // 
            this.dgvEventLog = dataGridView(this.tabPageEventLog, "dgvEventLog", new string[] { "Type", "Date", "Time", "Source", "Event", "Message" });
            this.tabPageEventLog.Name = "tabPageEventLog";
            this.tabPageEventLog.Text = "Event Log";
            // 
            // tabPageServiceControl
            // 
            this.gbStatus = new GroupBox();
            this.gbStatus.Name = "gbStatus";
            this.gbStatus.Location = new Point(8, 8);
            this.gbStatus.Size = new Size(600, 120);
            this.lbServiceStatus = new Label();
            this.lbServiceStatus.Name = "lbServiceStatus";
            this.lbServiceStatus.Location = new Point(12, 24);
            this.lbServiceStatus.Size = new Size(300, 20);
            this.btnStartService = button(this.gbStatus, "btnStartService", "Start", new Point(12, 52), new EventHandler(this.btnStartService_Click));
            this.btnStopService = button(this.gbStatus, "btnStopService", "Stop", new Point(92, 52), new EventHandler(this.btnStopService_Click));
            this.cbServiceStartMode = new ComboBox();
            this.cbServiceStartMode.Name = "cbServiceStartMode";
            this.cbServiceStartMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbServiceStartMode.Location = new Point(12, 86);
            this.cbServiceStartMode.Size = new Size(160, 21);
            this.cbServiceStartMode.SelectedIndexChanged += new EventHandler(this.cbServiceStartMode_SelectedIndexChanged);
            this.gbStatus.Controls.Add(this.lbServiceStatus);
            this.gbStatus.Controls.Add(this.cbServiceStartMode);
            this.tabPageServiceControl.Controls.Add(this.gbStatus);
            this.tabPageServiceControl.Name = "tabPageServiceControl";
            this.tabPageServiceControl.Text = "Service Control";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.AddRange(new Control[] { this.tabPageOverview, this.tabPageLog, this.tabPageWebService,
                this.tabPageProxies, this.tabPageLDAPServers, this.tabPageScheduler, this.tabPageLicence,
                this.tabPageFiles, this.tabPageEventLog, this.tabPageServiceControl });
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            // 
            // panelBottom: help text, status line, OK, Cancel, Apply
            // 
            this.tbHelp.Name = "tbHelp";
            this.tbHelp.Multiline = true;
            this.tbHelp.ReadOnly = true;
            this.tbHelp.ScrollBars = ScrollBars.Vertical;
            this.tbHelp.Location = new Point(8, 4);
            this.tbHelp.Size = new Size(624, 56);
            this.tbHelp.KeyDown += new KeyEventHandler(this.tbHelp_KeyDown);
            this.tbHelp.KeyPress += new KeyPressEventHandler(this.tbHelp_KeyPress);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Location = new Point(8, 70);
            this.lblStatus.Size = new Size(380, 20);
            this.buttonOK = button(this.panelBottom, "buttonOK", "OK", new Point(396, 66), new EventHandler(this.buttonOK_Click));
            this.buttonCancel = button(this.panelBottom, "buttonCancel", "Cancel", new Point(476, 66), new EventHandler(this.buttonCancel_Click));
            this.btApply = button(this.panelBottom, "btApply", "Apply", new Point(556, 66), new EventHandler(this.buttonApply_Click));
            this.btApply.Enabled = false;
            this.panelBottom.Controls.Add(this.tbHelp);
            this.panelBottom.Controls.Add(this.lblStatus);
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Height = 96;
            // 
            // tStatusUpdate
            // 
            this.tStatusUpdate.Enabled = true;
            this.tStatusUpdate.Interval = 2000;
            this.tStatusUpdate.Tick += new EventHandler(this.tStatusUpdate_Tick);
            // 
            // LDRConfigurator
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(640, 500);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.toolStrip1);
            this.Name = "LDRConfigurator";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "LDAP Directory Replicator 2012 Configuration";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // Plain layout: one labelled control a row, left of it a list where the page has one.
        private static int rowY(int row)
        {
            return 10 + row * 24;
        }

        private static T place<T>(T control, Control page, string name, string label, int row, int x) where T : Control
        {
            if (label.Length > 0)
            {
                Label l = new Label();
                l.Text = label;
                l.Location = new Point(x, rowY(row) + 3);
                l.Size = new Size(150, 20);
                page.Controls.Add(l);
            }
            control.Name = name;
            control.Location = new Point(x + (label.Length > 0 ? 155 : 0), rowY(row));
            control.Size = new Size(x > 8 ? 270 : 420, 21);
            page.Controls.Add(control);
            return control;
        }

        private static TextBox textBox(Control page, string name, string label, int row, int x = 8)
        {
            TextBox tb = place(new TextBox(), page, name, label, row, x);
            tb.Enabled = false;
            return tb;
        }

        private static ComboBox comboBox(Control page, string name, string label, int row, int x = 8)
        {
            ComboBox cb = place(new ComboBox(), page, name, label, row, x);
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            cb.Enabled = false;
            return cb;
        }

        private static CheckBox checkBox(Control page, string name, string text, int row, int x = 8)
        {
            CheckBox cb = place(new CheckBox(), page, name, "", row, x);
            cb.Text = text;
            cb.Width = 400;
            cb.Enabled = false;
            return cb;
        }

        private static ListBox listBox(Control page, string name, EventHandler selectedIndexChanged)
        {
            ListBox lb = new ListBox();
            lb.Name = name;
            lb.Location = new Point(8, 10);
            lb.Size = new Size(160, 300);
            lb.SelectedIndexChanged += selectedIndexChanged;
            page.Controls.Add(lb);
            return lb;
        }

        private static Button button(Control page, string name, string text, Point location, EventHandler click)
        {
            Button b = new Button();
            b.Name = name;
            b.Text = text;
            b.Location = location;
            b.Size = new Size(75, 23);
            b.Click += click;
            page.Controls.Add(b);
            return b;
        }

        private static DataGridView dataGridView(Control page, string name, string[] columns)
        {
            DataGridView dgv = new DataGridView();
            dgv.Name = name;
            dgv.Dock = DockStyle.Fill;
            dgv.ReadOnly = true;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.RowHeadersVisible = false;
            foreach (string column in columns)
                dgv.Columns.Add(column, column);
            page.Controls.Add(dgv);
            return dgv;
        }

        #endregion

        private ToolStrip toolStrip1;
        private ToolStripDropDownButton connectDropDownButton;
        private ToolStripMenuItem localhostToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripTextBox tbConnectHost;
        private TabControl tabControl1;
        private TabPage tabPageOverview;
        private TabPage tabPageLog;
        private TabPage tabPageWebService;
        private TabPage tabPageProxies;
        private TabPage tabPageLDAPServers;
        private TabPage tabPageScheduler;
        private TabPage tabPageLicence;
        private TabPage tabPageFiles;
        private TabPage tabPageEventLog;
        private TabPage tabPageServiceControl;
        private Panel panelBottom;
        private TextBox tbHelp;
        private Label lblStatus;
        private Button buttonOK;
        private Button buttonCancel;
        private Button btApply;
        private Timer tStatusUpdate;

        private ComboBox cbLogLevel;
        private TextBox tbLogFilename;
        private TextBox tbLogMaxLogfileSize;
        private Button btLogMaxLogfileSizeToKB;
        private Button btLogMaxLogfileSizeToMB;
        private TextBox tbLogMaxLogfileHistory;
        private CheckBox cbLogEnableLogTransactions;
        private CheckBox cbLogDumpConfigScheduler;
        private CheckBox cbLogDumpConfigReplicator;

        private ComboBox cbWebserviceLoglevel;
        private TextBox tbWebserviceLogFilename;
        private CheckBox cbWebserviceAutomaticallyDeleteStatus;

        private ListBox lbProxies;
        private Button btProxyAdd;
        private Button btProxyDelete;
        private TextBox tbProxyName;
        private TextBox tbProxyHost;
        private TextBox tbProxyPort;
        private TextBox tbProxySyncPacketTTL;
        private TextBox tbProxyMinTimeBetweenSync;
        private TextBox tbProxyTSLOptions;
        private TextBox tbProxyTSLKeyFile;
        private TextBox tbProxyTSLCertFile;
        private TextBox tbProxyTSLCaFile;
        private TextBox tbProxyTSLCaDir;
        private ComboBox cbTrustOptions;
        private CheckBox cbProxyTrustOptions0x2;
        private CheckBox cbProxyTrustoptions0x100;

        private ListBox lbLDAPServers;
        private Button btLDAPServerAdd;
        private Button btLDAPServerDelete;
        private TextBox tbLDAPServerName;
        private TextBox tbLDAPServerHost;
        private TextBox tbLDAPServerPortLDAP;
        private TextBox tbLDAPServerPortLDAPS;
        private TextBox tbLDAPServerAdminDN;
        private TextBox tbLDAPServerAdminPassword;
        private TextBox tbLDAPServerTimeout;
        private ComboBox cbLDAPServerEnableSSL;
        private ComboBox cbLDAPServerTyp;
        private ComboBox cbLDAPServerVersion;
        private TextBox tbLDAPServerBaseDN;
        private CheckBox cbLDAPServerGroupTypes0x01;
        private CheckBox cbLDAPServerGroupTypes0x02;
        private CheckBox cbLDAPServerGroupTypes0x04;
        private CheckBox cbLDAPServerGroupTypes0x08;
        private TextBox tbLDAPServerWebserviceAuthGroups;

        private ListBox lbSchedulerEntries;
        private Button tbSchedulerAdd;
        private Button tbSchedulerDelete;
        private TextBox tbSchedulerEntryName;
        private TextBox tbSchedulerMinute;
        private TextBox tbSchedulerHour;
        private TextBox tbSchedulerDayOfMonth;
        private TextBox tbSchedulerMonth;
        private TextBox tbSchedulerDayOfWeek;
        private TextBox tbSchedulerMaximumRuntime;
        private TextBox tbSchedulerQueryEntryName;
        private TextBox tbSchedulerQueryQueryFilter;
        private TextBox tbSchedulerQueryQueryBase;
        private ComboBox cbSchedulerQueryLDAPServerEntryName;
        private ComboBox cbSchedulerQueryProxyEntryName;
        private ComboBox cbSchedulerQueryScope;

        private TextBox tbLicInfo;
        private TextBox tbLicInfo2;
        private TextBox tbLicInfo3;
        private Button btnOrderLicence;
        private RichTextBox rtbLicenceAgreement;

        private DataGridView dgvFiles;
        private DataGridView dgvEventLog;

        private GroupBox gbStatus;
        private Label lbServiceStatus;
        private Button btnStartService;
        private Button btnStopService;
        private ComboBox cbServiceStartMode;
    }
}
