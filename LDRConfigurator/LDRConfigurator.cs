/*
 * Windows Forms tool that reads a service's settings tree from the registry of the local or a
 * remote machine, fills in missing defaults and binds the settings to editable controls. connect
 * wraps _connect, which builds a DataProviderRegistry for the host and searches the settings
 * subtree into dnSOS. It then merges the default trees built by the getDefault* methods, caches
 * the child nodes in fields and rebuilds the proxy, LDAP server and scheduler lists. Controls are
 * tied to node data through the shared cdb object, and each list rebuild first unbinds the
 * previous controls via the _deselect* methods. The cdb events drive the Apply button, the status
 * label, password encryption and list refresh after a rename, while the connected flag gates the
 * three list rebuilds and the service start and stop calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Drawing;
using System.Collections.Generic;

using Solbetec.Data;
using Solbetec.Win32API;

namespace Solbetec.LDRConfigurator
{
    public partial class LDRConfigurator:Form
    {
		/// <summary>
		/// Machine name of the current connection, set in _connect; "." means the local machine,
		/// and any other value makes getConnectedDirectory build a UNC path.
		/// </summary>
		private string host=".";
		
	    /// <summary>
	    /// Builds the form and connects to the local machine at once; the host read from file only
	    /// pre-fills the connect box and is not connected to here.
	    /// </summary>
	    public LDRConfigurator()
	    {
		    InitializeComponent();
            toolStrip1.Visible = networkMode;
            // Without network mode the toolbar is hidden, so the form loses its height and both
            // size limits are pinned to the new size, which stops resizing. Example: a 600-pixel
            // form with a 25-pixel toolbar ends fixed at 575, because the minimum and maximum are
            // both 575.
            if (networkMode == false)
            {
                Size newMaximumSize = Size;
                newMaximumSize.Height -= toolStrip1.Height;
                MinimumSize = newMaximumSize;
                MaximumSize = newMaximumSize;
                this.Height -= toolStrip1.Height;
            }
		    rtbLicenceAgreement.Rtf = Solbetec.LDRConfigurator.Properties.Resources.SOS_Licence;

		    LabelHelper.MonitorLabel(lblStatus);

		    InitializeEnterFocusEvents(this);
            InitializeCbServiceStartMode();

            // hide some tabs
            tabControl1.TabPages.Remove(tabPageOverview);
            tabControl1.TabPages.Remove(tabPageServiceControl);

            // Restores the last host typed into the connect box before the first connection; the
            // initial connect below still targets the local machine.
            loadRemoteHost();
            ShowSplashScreen();
		
		    connect(".");
	    }

        private void InitializeCbServiceStartMode()
        {
            // Clearing first keeps repeated calls from adding duplicates. The items are
            // ServiceStartMode values themselves, so the box shows the enum names and SelectedItem
            // casts straight back to the enum.
            cbServiceStartMode.Items.Clear();
            cbServiceStartMode.Items.Add(ServiceStartMode.Automatic);
            cbServiceStartMode.Items.Add(ServiceStartMode.Manual);
            cbServiceStartMode.Items.Add(ServiceStartMode.Disabled);
        }

        private void ShowSplashScreen()
        {
            // The splash is shown modeless and owned by this form, so construction goes on; its
            // own timer, started here, is what ends it.
            SplashScreenForm splash = new SplashScreenForm();
            splash.Show(this);
            splash.tmrClose.Start();
        }

        /// <summary>
        /// Writes the connect-box text as one line to lastRemoteHost.conf beside the executable.
        /// Any IO failure, such as a read-only program folder, is swallowed and the host is simply
        /// not remembered.
        /// </summary>
        private void saveRemoteHost()
        {
            try
            {
                StreamWriter sw = new StreamWriter(getConfiguratorDirectory()+"\\lastRemoteHost.conf");
                sw.WriteLine(tbConnectHost.Text);
                sw.Close();
            }
            catch 
            {
                
            }
        }
        /// <summary>
        /// Counterpart of saveRemoteHost that reads the first line back into the connect box. A
        /// missing file throws and is ignored, leaving the box unchanged; an empty file yields
        /// null, which a TextBox shows as empty text.
        /// </summary>
        private void loadRemoteHost()
        {
            try
            {
                StreamReader sr = new StreamReader(getConfiguratorDirectory() + "\\lastRemoteHost.conf");
                tbConnectHost.Text = sr.ReadLine();
                sr.Close();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Directory of the running assembly's file, which is where lastRemoteHost.conf lives.
        /// </summary>
        private string getConfiguratorDirectory()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return Path.GetDirectoryName(assembly.Location);
        }

        /// <summary>
        /// Turns the service's "path" value into the folder that holds it, reachable from this
        /// machine. For a remote host the drive letter becomes an administrative share: with host
        /// "srv1" and path "C:\App\svc.exe" the result is "\\srv1\C$\App". Throws when the path
        /// entry is missing.
        /// </summary>
        private string getConnectedDirectory()
        {
            DataAttribute da = dnSOS.getEntryByName("path");
            if (da == null) throw new Exception(dnSOS.getFdn() + "\\path not found. Service seems to be improperly installed.");
            string dir = Path.GetDirectoryName((string)da.value);
            if (host != ".") dir = @"\\" + host + @"\" + dir.Replace(':', '$');
            return dir;
        }

        /// <summary>
        /// Same lookup as getConnectedDirectory, but it keeps the folder as the target machine sees
        /// it, e.g. "C:\App", even for a remote host.
        /// </summary>
        private string getConnectedLocalDirectory()
        {
            DataAttribute da = dnSOS.getEntryByName("path");
            if (da == null) throw new Exception(dnSOS.getFdn() + "\\path not found. Service seems to be improperly installed.");
            string dir = Path.GetDirectoryName((string)da.value);
            return dir;
        }

        /// <summary>
        /// Rebuilds the event grid from tHost's Application log, keeping only entries whose source
        /// equals ServiceName. Each row is inserted at index 0, so the enumeration order is
        /// reversed and the last entry read ends up on top.
        /// </summary>
        private void updateEventList(string tHost)
        {
            dgvEventLog.Rows.Clear();
            EventLog[] logs = System.Diagnostics.EventLog.GetEventLogs(tHost);
            foreach (EventLog log in logs)
            {
                if (log.Log == @"Application")
                {
                    foreach (EventLogEntry entry in log.Entries)
                    {
                        if (entry.Source == ServiceName)
                        {
                            // Six cells in grid column order: type, date, time, source, event ID
                            // and message.
                            object[] row = new object[6];
                            row[0] = entry.EntryType.ToString();
                            row[1] = entry.TimeGenerated.ToShortDateString();
                            row[2] = entry.TimeGenerated.ToLongTimeString();
                            row[3] = entry.Source;
                            row[4] = entry.EventID.ToString();
                            row[5] = entry.Message;
                            dgvEventLog.Rows.Insert(0, row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when not connected. The button is disabled before the request and is not
        /// re-enabled here, even when the call throws; a failure only shows a message box.
        /// </summary>
        private void startService()
        {
            if (!connected) return;
            try
            {
                btnStartService.Enabled = false;
                Services.StartService(host, this.ServiceName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Mirror of startService for stopping, with the same connection check and button handling.
        /// </summary>
        private void stopService()
        {
            if (!connected) return;
            try
            {
                btnStopService.Enabled = false;
                Services.StopService(host, this.ServiceName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message);
            }
        }

	    /// <summary>
	    /// Builds an in-memory tree of default settings that fills gaps in the tree read from the
	    /// registry. Only the root gets the data provider, and the children attach through the
	    /// parent constructor. The tree holds no "path" entry, which _connect checks on its own
	    /// after merging.
	    /// </summary>
	    private DataNode getDefaultValues()
	    {
		    /* dnSOS START */
		    DataNode dnSOS = new DataNode(@"HKLM\SOFTWARE\Solbetec", "SignOn Solutions 2012");
		    dnSOS.dp = dpr;

		    DataNode dnComponents = new DataNode(dnSOS, "Components");
		    dnComponents.addEntry(new DataAttribute("Solbetec LDAP Directory Replicator 2012", "-.-.-.-"));
		
		    /* dnLDR START */
		    DataNode dnLDR = new DataNode(dnSOS, "LDAP Directory Replicator");

		    // The licence key node hangs off the root as a sibling of dnLDR, not beneath it.
		    DataNode dnLicenceKeys = new DataNode(dnSOS, "LicenceKeys");
		    dnLicenceKeys.addEntry(new DataAttribute("603", "Evaluation.key603"));
		
		    DataNode dnLog = new DataNode(dnLDR, "Log");
		    dnLog.addEntry(new DataAttribute("logLevel", 4, DataAttribute.State._NEW));
		    dnLog.addEntry(new DataAttribute("logFileName", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\log\DranolinLDR.log"));
		    dnLog.addEntry(new DataAttribute("enableLogTransactions", 0));
		    dnLog.addEntry(new DataAttribute("dumpConfigScheduler", 1));
		    dnLog.addEntry(new DataAttribute("dumpConfigReplicator", 0));
		    dnLog.addEntry(new DataAttribute("maxLogFileSize", 26214400));
		    dnLog.addEntry(new DataAttribute("maxLogFileHistory", 3));
		
		    DataNode dnParameter = new DataNode(dnLDR, "Parameter");
		    dnParameter.addEntry(new DataAttribute("Language", "english"));
		
		    DataNode dnReplicator = new DataNode(dnLDR, "Replicator");
		    DataNode dnProxies = new DataNode(dnReplicator, "Proxies");
		    DataNode dnQueries = new DataNode(dnReplicator, "Queries");
		    DataNode dnServers = new DataNode(dnReplicator, "Servers");
            DataNode dnJobs = new DataNode(dnReplicator, "Jobs");

		    // Scheduler sits under dnLDR beside Replicator, while Queries sits inside Replicator;
		    // updateSchedulerListView pairs the two by name.
		    DataNode dnScheduler = new DataNode(dnLDR, "Scheduler");

            // dnWebService START
            DataNode dnWebService = new DataNode(dnLDR, "WebService");
            dnWebService.addEntry(new DataAttribute("automaticallyDeleteStatus", 0, DataAttribute.State._NEW));

            // dnWebServiceLog START
            DataNode dnWebServiceLog = new DataNode(dnWebService, "Log");
            dnWebServiceLog.addEntry(new DataAttribute("logLevel", 4, DataAttribute.State._NEW));
            dnWebServiceLog.addEntry(new DataAttribute("logFileName", "--not--set--"));
            // dnWebServiceLog END

		    return dnSOS;
	    }

        /// <summary>
        /// Template proxy whose entries _connect merges into each existing proxy. It is marked _NEW
        /// and named "Proxy_" plus a number from 0 to 99999, e.g. "Proxy_4711". assignDefaultValues
        /// reads only entries and childs, so the name plays no part in that merge.
        /// </summary>
        private DataNode getDefaultProxy()
        {
            Random random = new Random();
            DataNode dnProxy = new DataNode(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012\LDAP Directory Replicator\Replicator\Proxies", "Proxy_" + random.Next(100000));
            dnProxy.dp = dpr;
            dnProxy.state = DataNode.State._NEW;
            dnProxy.addEntry(new DataAttribute("trustOptionsClient", 0, DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsOptions", 0, DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsKeyFile", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\cert\client.key", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsCertFile", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\cert\client.pem", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsCaFile", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\cert\ca.pem", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsCaDir", "", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("syncProxy", "127.0.0.1", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("syncPacketTTL", 600, DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("proxyPort", 2003, DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("minTimeBetweenSync", 0, DataAttribute.State._NEW));

            return dnProxy;
        }

        /// <summary>
        /// Template LDAP server built like getDefaultProxy with a random "LDAP-Server_" name;
        /// _connect uses its entries to fill gaps in every server node.
        /// </summary>
        private DataNode getDefaultLDAPServer()
        {
            Random random = new Random();
            string server_name = "LDAP-Server_" + random.Next(100000);

            DataNode dnServer = new DataNode(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012\LDAP Directory Replicator\Replicator\Servers",server_name);
            dnServer.dp = dpr;
            dnServer.state = DataNode.State._NEW;
            dnServer.addEntry(new DataAttribute("LDAPServerType", 8, DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("LDAPTimeout", 60, DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("hostname", "ldap.example", DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("portLDAP", 389, DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("portLDAPS", 636, DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("LDAPAdminDN", "cn=root", DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("LDAPAdminPassword", "----", DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("LDAPEnableSSL", 0, DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("LDAPVersion", 3, DataAttribute.State._NEW));
            dnServer.addEntry(new DataAttribute("LDAPBaseDN", "", DataAttribute.State._NEW));
            
            // An empty string array stores an empty list of groups rather than leaving the value
            // out.
            string[] auth_groups = { }; // default no groups
            dnServer.addEntry(new DataAttribute("webserviceAuthGroups", auth_groups, DataAttribute.State._NEW));

            return dnServer;
        }
        /// <summary>
        /// Template query named "QueryName_" plus a random number from 0 to 99999; _connect merges
        /// its entries into every existing query.
        /// </summary>
        private DataNode getDefaultLDAPQuery()
        {
            Random random = new Random();
            string query_name = "QueryName_" + random.Next(100000);
            DataNode dnQuery = new DataNode(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012\LDAP Directory Replicator\Replicator\Queries", query_name);
            dnQuery.dp = dpr;
            dnQuery.state = DataNode.State._NEW;
            dnQuery.addEntry(new DataAttribute("queryBase", "dc=solbetec,dc=com", DataAttribute.State._NEW));
            dnQuery.addEntry(new DataAttribute("queryScope", 2, DataAttribute.State._NEW));
            dnQuery.addEntry(new DataAttribute("server", "LDAP-ServerName", DataAttribute.State._NEW));
            dnQuery.addEntry(new DataAttribute("proxy", "ProxyName", DataAttribute.State._NEW));
            dnQuery.addEntry(new DataAttribute("queryFilter", "(objectClass=inetOrgPerson)", DataAttribute.State._NEW));
            return dnQuery;
        }
        /// <summary>
        /// Template scheduler entry. Its name uses the same "QueryName_" prefix as
        /// getDefaultLDAPQuery, and updateSchedulerListView pairs a scheduler entry with a query
        /// only when the full names, random part included, are equal. The schedule fields are
        /// strings, so "*" and numbers share one type.
        /// </summary>
        private DataNode getDefaultScheduler()
        {
            Random random = new Random();
            string scheduler_name = "QueryName_" + random.Next(100000);
            DataNode dnScheduler = new DataNode(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012\LDAP Directory Replicator\Scheduler", scheduler_name);
            dnScheduler.dp = dpr;
            dnScheduler.state = DataNode.State._NEW;
            dnScheduler.addEntry(new DataAttribute("minute", "0", DataAttribute.State._NEW));
            dnScheduler.addEntry(new DataAttribute("hour", "1", DataAttribute.State._NEW));
            dnScheduler.addEntry(new DataAttribute("dayOfMonth", "*", DataAttribute.State._NEW));
            dnScheduler.addEntry(new DataAttribute("month", "*", DataAttribute.State._NEW));
            dnScheduler.addEntry(new DataAttribute("dayOfWeek", "*",  DataAttribute.State._NEW));
            dnScheduler.addEntry(new DataAttribute("maximumRunTime", 48000, DataAttribute.State._NEW));
            return dnScheduler;
        }

        /* this function modifies dnRoot, such that all entries in dnRootDefault also exist in dnRoot. missing entries and subnodes are added. */
        public void assignDefaultValues(DataNode dnRoot, DataNode dnRootDefault)
        {
            // Attributes come first. An exact name match is left alone. A match that differs only
            // in case, e.g. stored "LogLevel" against default "logLevel", gets a new "logLevel"
            // attribute holding the stored value, and the old one is marked _DELETE. A name not
            // found at all is added with the default value and state _NEW, so a stored value
            // always wins over the default.
            foreach(DataAttribute daDefaultEntry in dnRootDefault.entries)
            {
                bool foundName = false;
                // ignoreCase starts true and turns false only when the match differed in case,
                // which triggers the replacement below.
                bool ignoreCase = true;
                DataAttribute foundEntry = null;

                foreach(DataAttribute da in dnRoot.entries)
                {
                    if (da.name == daDefaultEntry.name)
                    {
                        // found entry
                        foundName = true;
                        break;
                    }
                    if (da.name.ToLower().Equals(daDefaultEntry.name.ToLower()))
                    {
                        // found entry by ignoring case
                        foundName = true;
                        ignoreCase = false;
                        foundEntry = da;
                        break;
                    }
                }
                if (foundName == false)
                {
                    dnRoot.entries.Add(new DataAttribute(daDefaultEntry.name, daDefaultEntry.value, DataAttribute.State._NEW));
                }
                if (ignoreCase == false)
                {
                    // The old attribute stays in the list flagged _DELETE, so both spellings are
                    // present in memory afterwards.
                    dnRoot.entries.Add(new DataAttribute(daDefaultEntry.name, foundEntry.value, DataAttribute.State._NEW));
                    foundEntry.state = DataAttribute.State._DELETE; // mark for deletion
                }
            }

           
            
            // second do the child nodes
            foreach (KeyValuePair<string, DataNode> pair in dnRootDefault.childs)
            {
                bool foundName = false;
                bool ignoreCase = true;
                KeyValuePair<string, DataNode> foundChild = new KeyValuePair<string,DataNode>();

                // For child nodes, an exact key hit needs no scan. Otherwise a case-insensitive
                // scan looks for a differently cased key and renames that child to the default's
                // spelling.
                if (dnRoot.childs.ContainsKey(pair.Key))
                {
                    foundName = true;
                }
                else
                {
                    foreach (KeyValuePair<string, DataNode> pair2 in dnRoot.childs)
                    {
                        if (String.Compare(pair.Key, pair2.Key, true) == 0)
                        {
                            foundName = true;
                            ignoreCase = false;
                            foundChild = pair2;
                            break;
                        }
                    }
                    if (foundName && !ignoreCase)
                    {
                        foundChild.Value.rename(pair.Key); // rename found child to correct case
                    }
                }

                if (foundName == false)
                {
                    // The default node object itself is inserted, not a copy, and flagged _NEW.
                    // The recursion below then compares it with itself, finds every entry and
                    // child exactly and changes nothing.
                    dnRoot.childs.Add(pair.Key, pair.Value);
                    dnRoot.childs[pair.Key].state = DataNode.State._NEW; // mark for new
                }
                // The indexer needs dnRoot.childs to hold pair.Key here; after the rename branch
                // that depends on rename re-keying the parent's dictionary.
                assignDefaultValues(dnRoot.childs[pair.Key], dnRootDefault.childs[pair.Key]);
            }
        }

        /// <summary>
        /// Wraps _connect with UI feedback. DoEvents lets the "connecting..." label paint before
        /// the blocking work, LockWindowUpdate suspends redrawing while the lists are rebuilt, and
        /// the zero handle releases the lock.
        /// </summary>
        private void connect(string host)
        {
            setStatusOK("connecting...");
            Application.DoEvents();
            this.Cursor = Cursors.WaitCursor;
            User32.LockWindowUpdate(this.Handle);

            _connect(host);

            User32.LockWindowUpdate(IntPtr.Zero);
            this.Cursor = Cursors.Default;
        }

        private void _connect(string host)
        {
            // Marking disconnected first makes the three list rebuilds below clear their lists and
            // return early, so nothing from a previous host stays visible if this attempt fails.
            // The early return also keeps them away from cdb, which is still null on the first
            // call.
            connected = false;
            updateFileVersionsList();
            updateLicenceInfo();

            updateLDAPServersListView();
            updateProxiesListView();
            updateSchedulerListView();

            updateServiceStatus();

            string h = host;
            if (host == ".") h = "localhost";
            this.host = host;
            // "." appears as "localhost" only in the group caption; the field keeps ".".
            gbStatus.Text = "Solbetec LDAP Directory Replicator 2012 on " + h;

            // A new registry provider for each connection; the default templates built later pick
            // it up through dpr.
            dpr = new DataProviderRegistry(host);

            // cdb BEGIN
            if (cdb != null)
            {
                // On reconnect the existing binding object is reset and reused, so the handlers
                // below are subscribed only once; subscribing on every connect would run each
                // handler several times per event.
                cdb.reset();
            }
            else
            {
                cdb = new CDataBinding();

                cdb.ControlDataChangedEvent += new CBoundObjectDelegate(cdb_ControlDataChangedEvent);
                cdb.ValidateDataEvent += new ValidateDataDelegate(cdb_ValidateDataEvent);
                cdb.ValidationFailedEvent += new ValidationFailedDelegate(cdb_ValidationFailedEvent);
                cdb.DataSubmittedEvent += new DataSubmittedDelegate(cdb_DataSubmittedEvent);
            }
            // cdb END

            try
            {
                // Reads the whole subtree under the settings key in one search. Each failure below
                // only sets a red status and returns with connected still false.
                dnSOS = dpr.search(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012", DataProvider.SearchScope.SubTree, null);
            }
            catch (NullReferenceException)
            {
                setStatusError("Error reading the configuration from the Registry.");
                return;
            }
            catch (UnauthorizedAccessException)
            {
                setStatusError("Unauthorized Access.");
                return;
            }
            catch
            {
                setStatusError("Unknown Access Error");
                return;
            }
            DataNode dnDefault = getDefaultValues();
            
            // update dnSOS from dnDefault
            CDataHelpers.ConfigAssignDefaultValues(dnSOS, dnDefault);

            // These indexer lookups and the ones below need the child nodes to exist; each name
            // appears in the tree from getDefaultValues merged just above.
            dnLDR = dnSOS.childs["LDAP Directory Replicator"];
            DataAttribute daPath = dnSOS.getEntryByName("path");
            // path is not among the defaults, so its absence still shows after the merge and stops
            // the connection with connected false.
            if (daPath == null)
            {
                setStatusError(dnSOS.getRdn() + "\\path not found. Service seems to be improperly installed.");
                return;
            }

            dnLicenceKeys = dnSOS.childs["LicenceKeys"];
            dnReplicator = dnLDR.childs["Replicator"];
            dnScheduler = dnLDR.childs["Scheduler"];
            dnProxies = dnReplicator.childs["Proxies"];
            dnQueries = dnReplicator.childs["Queries"];
            dnServers = dnReplicator.childs["Servers"];

            // Each existing proxy, query and server node is completed from one shared template;
            // scheduler entries get no such pass here.
            DataNode dnProxyDefault = getDefaultProxy();
            foreach (DataNode dn in dnProxies.childs.Values)
            {
                assignDefaultValues(dn, dnProxyDefault);
            }

            DataNode dnQueryDefault = getDefaultLDAPQuery();
            foreach (DataNode dn in dnQueries.childs.Values)
            {
                assignDefaultValues(dn, dnQueryDefault);
            }

            DataNode dnServerDefault = getDefaultLDAPServer();
            foreach (DataNode dn in dnServers.childs.Values)
            {
                assignDefaultValues(dn, dnServerDefault);
            }

            // Set before the rebuilds because each list update returns early while disconnected.
            connected = true;
            updateProxiesListView();
            updateLDAPServersListView();
            updateSchedulerListView();
            updateLogBindings();
            updateWebServiceBindings();

            try
            {
                // If reading the service status throws, the connection is rolled back: the flag is
                // cleared, the lists are rebuilt empty and the status is read once more outside
                // any handler.
                updateServiceStatus();
            }
            catch (Exception e)
            {
                setStatusError(e.Message);
                connected = false;
                updateFileVersionsList();
                updateLicenceInfo();

                updateLDAPServersListView();
                updateProxiesListView();
                updateSchedulerListView();

                updateServiceStatus();
                return;
            }

            updateFileVersionsList();
            setStatusOK("connected");
            updateLicenceInfo();
        }

	    /// <summary>
	    /// Any edit in a bound control enables Apply.
	    /// </summary>
	    private void cdb_ControlDataChangedEvent(CBoundObject boundObject)
	    {
		    btApply.Enabled = true;
	    }

        /// <summary>
        /// reallyChanged records that an earlier submit changed data, so a later unchanged submit
        /// keeps Apply enabled while edits are pending. A rename rebuilds its list, which unbinds
        /// the controls and selects the first item, so the renamed item is selected again by its
        /// new name when present.
        /// </summary>
        private void cdb_DataSubmittedEvent(CBoundObject boundObject, bool dataChanged)
	    {
            if (dataChanged)
            {
                btApply.Enabled = true;
                reallyChanged = true;
                setStatusOK("OK");
            }
            else
            {
                btApply.Enabled = reallyChanged;
                setStatusOK("");
            }

            if (boundObject.boundControl.Name == "tbProxyName")
            {
                string newName = tbProxyName.Text;
                updateProxiesListView();
                if (lbProxies.Items.Contains(newName)) lbProxies.SelectedItem = newName;
            }
            if (boundObject.boundControl.Name == "tbLDAPServerName")
            {
                string newName = tbLDAPServerName.Text;
                updateLDAPServersListView();
                if (lbLDAPServers.Items.Contains(newName)) lbLDAPServers.SelectedItem = newName;
            }
            if (boundObject.boundControl.Name == "tbSchedulerEntryName")
            {
                // A scheduler entry pairs with the query of the same name, so the new name is
                // copied into the query name box and pushed into its data to keep both keys equal.
                tbSchedulerQueryEntryName.Text = tbSchedulerEntryName.Text;
                cdb.updateDataFromControl(tbSchedulerQueryEntryName);
                string newName = tbSchedulerEntryName.Text;
                updateSchedulerListView();
                if (lbSchedulerEntries.Items.Contains(newName)) lbSchedulerEntries.SelectedItem = newName;
            }
	    }

	    private void cdb_ValidationFailedEvent(CBoundObject boundObject, string ErrorText)
	    {
		    setStatusError(ErrorText);
	    }

	    /// <summary>
	    /// Only the LDAP admin password is checked. Text starting with {CLDR} is taken as already
	    /// encrypted and passes unchanged. Plaintext of up to 31 characters is replaced in the
	    /// control by "{CLDR}" plus its Base64 ciphertext, and 32 or more fails. The prefix keeps a
	    /// second validation from encrypting the ciphertext again.
	    /// </summary>
	    private bool cdb_ValidateDataEvent(CBoundObject boundObject, out string errorText)
	    {
		    bool retval = true;
		    errorText = "";

            if (boundObject.boundControl.Name == "tbLDAPServerAdminPassword")
            {
                if (!(boundObject.boundControl.Text.StartsWith("{CLDR}")))
                {
                    // Encrypt copies the ASCII bytes into a 32-byte buffer, so the length is
                    // capped below that; a 31-character password still leaves one zero byte at the
                    // end.
                    if (boundObject.boundControl.Text.Length >= 32)
                    {
                        errorText = "Password must not be longer than 31 characters.";
                        retval = false;
                    }
                    else
                    {
                        boundObject.boundControl.Text = "{CLDR}" + Encrypt(boundObject.boundControl.Text, "ENCRYPTION_KEY_PLACEHOLDER");
                    }
                }
            }
		    return retval;
	    }

        /// <summary>
        /// Encrypts with Rijndael in CBC mode, a 256-bit key and 128-bit blocks, using the SALT
        /// field as IV. Plaintext and password are each zero-padded to 32 bytes, so every input
        /// gives exactly 32 cipher bytes, which is a 44-character Base64 string; "secret" becomes 6
        /// data bytes plus 26 zeros. Over 32 ASCII bytes makes CopyTo throw, and non-ASCII
        /// characters become '?'.
        /// </summary>
        static string Encrypt(string plaintext, string password)
        {
            const int KEY_SIZE_BITS = 256;
            const int BLOCK_SIZE_BITS = 128;

            byte[] origData = Encoding.ASCII.GetBytes(plaintext);
            byte[] origData256 = new byte[KEY_SIZE_BITS / 8];
            origData.CopyTo(origData256, 0);

            // Key is nul-padded to 32-byte (256-bit)   
            byte[] key = Encoding.ASCII.GetBytes(password);
            byte[] key256 = new byte[KEY_SIZE_BITS / 8];
            key.CopyTo(key256, 0);

            // IV is SALT
            Rijndael r = Rijndael.Create();
            r.Mode = CipherMode.CBC;
            r.Key = key256;
            r.IV = SALT;
            // Zeros padding adds nothing here, since 32 bytes is exactly two 16-byte blocks.
            r.Padding = PaddingMode.Zeros;
            r.BlockSize = BLOCK_SIZE_BITS;
            MemoryStream encryptMem = new MemoryStream();
            CryptoStream encryptStream = new CryptoStream(encryptMem, r.CreateEncryptor(), CryptoStreamMode.Write);
            encryptStream.Write(origData256, 0, origData256.Length);
            // Closing the CryptoStream flushes the final block into encryptMem; ToArray still
            // works on the closed MemoryStream.
            encryptStream.Close();

            // Return result as Base64 String
            return Convert.ToBase64String(encryptMem.ToArray());
        }

        /// <summary>
        /// Rebuilds the proxy list from children of dnProxies not marked _DELETE. The scheduler's
        /// proxy combo is refilled only while it is bound, and updateControlFromData then reselects
        /// its stored value among the new items. Selecting index 0 picks the first proxy whenever
        /// any exist.
        /// </summary>
        private void updateProxiesListView()
        {
		    lbProxies.Items.Clear();
		
		    if (!connected) return;

	        // Unbinding first detaches the proxy controls from the node shown before, which may be
	        // gone or renamed after the rebuild.
	        _deselectProxy();        

            bool fillCbProxy = cdb.isBound(cbSchedulerQueryProxyEntryName);
            if (fillCbProxy) cbSchedulerQueryProxyEntryName.Items.Clear();

            foreach (DataNode dn in dnProxies.childs.Values)
            {
                if (dn.state != DataNode.State._DELETE)
                {
                    lbProxies.Items.Add(dn.getRdn());
                    if (fillCbProxy)
                        cbSchedulerQueryProxyEntryName.Items.Add(new CKeyValuePair(dn.getRdn(), dn.getRdn()));
                }
            }

            if (fillCbProxy)
                cdb.updateControlFromData(cbSchedulerQueryProxyEntryName);

            if (lbProxies.Items.Count > 0) lbProxies.SelectedIndex = 0;
	    }

	    /// <summary>
	    /// Same scheme as updateProxiesListView, for LDAP servers and the scheduler's server combo.
	    /// </summary>
	    private void updateLDAPServersListView()
	    {
		    lbLDAPServers.Items.Clear();
		
		    if (!connected) return;

	        _deselectLDAPServer();

            bool fillCbLdapServer = cdb.isBound(cbSchedulerQueryLDAPServerEntryName);
            if (fillCbLdapServer) cbSchedulerQueryLDAPServerEntryName.Items.Clear();

            foreach (DataNode dn in dnServers.childs.Values)
            {
                if (dn.state != DataNode.State._DELETE)
                {
                    lbLDAPServers.Items.Add(dn.getRdn());
                    if (fillCbLdapServer)
                        cbSchedulerQueryLDAPServerEntryName.Items.Add(new CKeyValuePair(dn.getRdn(), dn.getRdn()));
                }
            }

            if (fillCbLdapServer)
                cdb.updateControlFromData(cbSchedulerQueryLDAPServerEntryName);

            if (lbLDAPServers.Items.Count > 0) lbLDAPServers.SelectedIndex = 0;
	    }

        /// <summary>
        /// Scheduler entries and queries are paired by identical key, compared case-sensitively. A
        /// scheduler entry without a query gets a warning and is not listed; a query without a
        /// scheduler entry only gets a warning. Each mismatch opens its own message box on every
        /// rebuild, and a deleted scheduler entry is hidden only when its query exists. The nested
        /// loops compare every pair of keys.
        /// </summary>
        private void updateSchedulerListView()
        {
		    lbSchedulerEntries.Items.Clear();
		
		    if (!connected) return;

            _deselectSchedulerEntries();

            foreach (string s1 in dnScheduler.childs.Keys)
            {
                bool foundEntry = false;
                foreach (string s2 in dnQueries.childs.Keys)
                {
                    if (s1 == s2)
                    {
                        foundEntry = true;
                        break;
                    }
                }
                if (!foundEntry)
                    MessageBox.Show("Query entry for Scheduler: "+s1+" not found", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else if (dnScheduler.childs[s1].state != DataNode.State._DELETE)
                    lbSchedulerEntries.Items.Add(s1);
            }

            foreach (string s1 in dnQueries.childs.Keys)
            {
                bool foundEntry = false;
                foreach (string s2 in dnScheduler.childs.Keys)
                {
                    if (s2 == s1)
                    {
                        foundEntry = true;
                        break;
                    }
                }
                if (!foundEntry)
                    MessageBox.Show("Scheduler entry for Query: " + s1 + " not found", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (lbSchedulerEntries.Items.Count > 0) lbSchedulerEntries.SelectedIndex = 0;
	    }

	    /// <summary>
	    /// Detaches every proxy control from cdb. The trust-option combo is unbound before its
	    /// items and text are cleared, so the clearing happens while it is detached from its data.
	    /// </summary>
	    private void _deselectProxy()
	    {
            cdb.unbind(tbProxyHost);
            cdb.unbind(tbProxyPort);
            cdb.unbind(tbProxyName);
            cdb.unbind(tbProxySyncPacketTTL);
            cdb.unbind(tbProxyMinTimeBetweenSync);
            cdb.unbind(tbProxyTSLOptions);
            cdb.unbind(tbProxyTSLKeyFile);
            cdb.unbind(tbProxyTSLCertFile);
            cdb.unbind(tbProxyTSLCaFile);
            cdb.unbind(tbProxyTSLCaDir);
            cdb.unbind(cbProxyTrustOptions0x2);
            cdb.unbind(cbProxyTrustoptions0x100);

            cdb.unbind(cbTrustOptions);
            cbTrustOptions.Items.Clear();
            cbTrustOptions.Text = "";
	    }

	    /// <summary>
	    /// Same for the LDAP server controls; the three combo boxes are emptied only after all
	    /// unbinds.
	    /// </summary>
	    private void _deselectLDAPServer()
	    {
            cdb.unbind(tbLDAPServerHost);
            cdb.unbind(tbLDAPServerName);
            cdb.unbind(tbLDAPServerPortLDAP);
            cdb.unbind(tbLDAPServerPortLDAPS);
            cdb.unbind(tbLDAPServerAdminDN);
            cdb.unbind(tbLDAPServerAdminPassword);
            cdb.unbind(tbLDAPServerTimeout);
    		
            cdb.unbind(cbLDAPServerEnableSSL);
            cdb.unbind(cbLDAPServerTyp);
            cdb.unbind(cbLDAPServerVersion);

            cdb.unbind(tbLDAPServerBaseDN);
            cdb.unbind(cbLDAPServerGroupTypes0x01);
            cdb.unbind(cbLDAPServerGroupTypes0x02);
            cdb.unbind(cbLDAPServerGroupTypes0x04);
            cdb.unbind(cbLDAPServerGroupTypes0x08);
            cdb.unbind(tbLDAPServerWebserviceAuthGroups);

            cbLDAPServerEnableSSL.Items.Clear();
            cbLDAPServerEnableSSL.Text = "";
            cbLDAPServerTyp.Items.Clear();
            cbLDAPServerTyp.Text = "";
            cbLDAPServerVersion.Items.Clear();
            cbLDAPServerVersion.Text = "";
	    }

	    /// <summary>
	    /// Same for the scheduler controls, including the query fields and the server, proxy and
	    /// scope combos that the list rebuilds refill.
	    /// </summary>
	    private void _deselectSchedulerEntries()
        {
		    cdb.unbind(tbSchedulerEntryName);
		
            cdb.unbind(tbSchedulerMinute);
            cdb.unbind(tbSchedulerHour);
            cdb.unbind(tbSchedulerDayOfMonth);
    		
            cdb.unbind(tbSchedulerMonth);
            cdb.unbind(tbSchedulerDayOfWeek);
            cdb.unbind(tbSchedulerMaximumRuntime);
    		
            cdb.unbind(tbSchedulerQueryEntryName);
            cdb.unbind(tbSchedulerQueryQueryFilter);
            cdb.unbind(tbSchedulerQueryQueryBase);
    		
            cdb.unbind(cbSchedulerQueryLDAPServerEntryName);
            cbSchedulerQueryLDAPServerEntryName.Items.Clear();
            cbSchedulerQueryLDAPServerEntryName.Text = "";

            cdb.unbind(cbSchedulerQueryProxyEntryName);
            cbSchedulerQueryProxyEntryName.Items.Clear();
            cbSchedulerQueryProxyEntryName.Text = "";

            cdb.unbind(cbSchedulerQueryScope);
            cbSchedulerQueryScope.Items.Clear();
            cbSchedulerQueryScope.Text = "";
	    }

        /// <summary>
        /// Red marks an error and setStatusOK uses dark green; both replace the whole label text.
        /// </summary>
        private void setStatusError(string errorText)
	    {
		    lblStatus.Text = errorText;
		    lblStatus.ForeColor = Color.Red;
	    }

	    private void setStatusOK(string okText)
	    {
		    lblStatus.Text = okText;
		    lblStatus.ForeColor = Color.DarkGreen;
	    }

    }
}
