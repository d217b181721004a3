/*
 * Event handlers and refresh helpers for the configurator form. They bind form controls to entries
 * of the configuration tree rooted at dnLDR through cdb, and fill combo boxes with label/value
 * pairs whose numbers are what gets stored. The add and delete buttons attach default nodes or
 * call delete() on selected ones, then enable btApply to mark pending changes. Apply writes dnLDR
 * through dpr.update and offers to start, stop or restart the Windows service on the connected
 * host. updateFileVersionsList sets buildVersion and buildDate, and updateLicenceInfo passes them
 * to the licence key, so the version list must be refreshed first. Most handlers return at once
 * unless connected is true.
 */
using System;
using System.IO;
using Solbetec.Win32API;
using Solbetec.Info;
using Solbetec.Logging;
using Solbetec.LDR2012;
using Solbetec.Data;
using System.Drawing;
using Solbetec;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.IO.Compression;
using System.Reflection;
using System.ServiceProcess;
using System.Net.NetworkInformation;

namespace Solbetec.LDRConfigurator
{
    public partial class LDRConfigurator : System.Windows.Forms.Form
    {

        /// <summary>
        /// Rebuilds the log-level choices and binds the Log section's entries to their controls.
        /// The stored levels are 0, 2, 3, 4, 5 and 7, so a stored 1 or 6 has no matching item. The
        /// checkbox bindings pass 1 as an extra argument, the same form used below where one
        /// attribute is bound to two checkboxes with 2 and 256.
        /// </summary>
        private void updateLogBindings()
        {
            // The list is cleared first, so calling this again does not duplicate the six items.
            cbLogLevel.Items.Clear();
            cbLogLevel.Items.Add(new Solbetec.Data.CKeyValuePair("Disabled", 0));
            cbLogLevel.Items.Add(new Solbetec.Data.CKeyValuePair("Errors and Exceptions", 2));
            cbLogLevel.Items.Add(new Solbetec.Data.CKeyValuePair("+ Warnings", 3));
            cbLogLevel.Items.Add(new Solbetec.Data.CKeyValuePair("+ Informations", 4));
            cbLogLevel.Items.Add(new Solbetec.Data.CKeyValuePair("+ Debug", 5));
            cbLogLevel.Items.Add(new Solbetec.Data.CKeyValuePair("+ Debug inclusive LDAP", 7));

            cdb.bind(cbLogLevel, dnLDR.childs["Log"].getEntryByName("logLevel"));
            cdb.bind(tbLogFilename, dnLDR.childs["Log"].getEntryByName("logFileName"));
            cdb.bind(tbLogMaxLogfileSize, dnLDR.childs["Log"].getEntryByName("maxLogFileSize"));
            cdb.bind(tbLogMaxLogfileHistory, dnLDR.childs["Log"].getEntryByName("maxLogFileHistory"));
            cdb.bind(cbLogEnableLogTransactions, dnLDR.childs["Log"].getEntryByName("enableLogTransactions"), 1);
            cdb.bind(cbLogDumpConfigScheduler, dnLDR.childs["Log"].getEntryByName("dumpConfigScheduler"), 1);
            cdb.bind(cbLogDumpConfigReplicator, dnLDR.childs["Log"].getEntryByName("dumpConfigReplicator"), 1);
        }

        /// <summary>
        /// Same pattern as updateLogBindings for the WebService section, with levels 0 to 5 but no
        /// 7.
        /// </summary>
        private void updateWebServiceBindings()
        {
            DataNode dn = dnLDR.childs["WebService"];

            cbWebserviceLoglevel.Items.Clear();
            cbWebserviceLoglevel.Items.Add(new Solbetec.Data.CKeyValuePair("Disabled", 0));
            cbWebserviceLoglevel.Items.Add(new Solbetec.Data.CKeyValuePair("Errors and Exceptions", 2));
            cbWebserviceLoglevel.Items.Add(new Solbetec.Data.CKeyValuePair("+ Warnings", 3));
            cbWebserviceLoglevel.Items.Add(new Solbetec.Data.CKeyValuePair("+ Informations", 4));
            cbWebserviceLoglevel.Items.Add(new Solbetec.Data.CKeyValuePair("+ Debug", 5));

            DataAttribute logFileNameAttr = dn.childs["Log"].getEntryByName("logFileName");
            // An entry still in the _NEW state gets a default path: the folder of the SOS "path"
            // entry plus WebService.log. For example "C:\App\bin\svc.exe" gives
            // "C:\App\bin\WebService.log". Both value and oldValue receive it, so the two agree.
            if (logFileNameAttr.state == DataAttribute.State._NEW)
            {
                logFileNameAttr.oldValue = logFileNameAttr.value = Path.GetDirectoryName((string)dnSOS.getEntryByName("path").value) + @"\WebService.log";
            }

            cdb.bind(cbWebserviceLoglevel, dn.childs["Log"].getEntryByName("logLevel"));
            cdb.bind(tbWebserviceLogFilename, dn.childs["Log"].getEntryByName("logFileName"));
            cdb.bind(cbWebserviceAutomaticallyDeleteStatus, dn.getEntryByName("automaticallyDeleteStatus"), 1);
        }


        /// <summary>
        /// Delegates to the overload that takes the connected host.
        /// </summary>
        private void updateEventList()
        {
            updateEventList(this.host);
        }


        /// <summary>
        /// Fills the file grid with the two service executables, the configurator in bin and, in
        /// some cases, the running assembly, each checked against a reference product version. It
        /// finally copies the first entry's version and build date into buildVersion and buildDate,
        /// which updateLicenceInfo uses.
        /// </summary>
        private void updateFileVersionsList()
        {
            // The grid is emptied even when not connected, so a disconnected form shows no stale
            // rows.
            dgvFiles.Rows.Clear();
            if (!this.connected)
                return;

            Assembly asm = Assembly.GetExecutingAssembly();
            string directory = getConnectedDirectory();
            string thisFileName = Path.GetFileName(asm.Location);
            DirectoryInfo dirInfo = new DirectoryInfo(directory);

            // Any failure while reading the Components entry is swallowed, and refVer keeps this
            // placeholder text.
            string refVer = "-.-.-.-";
            try
            {
                DataAttribute refVerAttr = dnSOS.childs["Components"].getEntryByName("Solbetec LDAP Directory Replicator 2012");
                refVer = refVerAttr.value.ToString();
            }
            catch
            {
            }

            List<FileInfo> lst = new List<FileInfo>();

            // lst[0] and lst[1] are addressed by position, and lst[0] later supplies buildVersion,
            // so this entry must stay first.
            lst.Add(new FileInfo(directory + @"\bin\comtldr.exe", "DranolinLDR.exe", true));
            lst[0].Refresh(refVer);

			lst.Add(new FileInfo(directory + @"\bin\comtldrs.exe", "DranolinLDRS.exe", true));
            lst[1].Refresh(refVer);
            
			// Describes the running assembly itself. It is only added to the list under the
			// conditions below.
			FileInfo selfInfo = new FileInfo(asm.Location, thisFileName + " <this>", true);
            selfInfo.Refresh(refVer);

            FileInfo configInfo = new FileInfo(directory + @"\bin\LDRConfigurator.exe", "LDRConfigurator.exe", true);
            configInfo.Refresh(refVer);
            lst.Add(configInfo);

            // When the reference lookup failed, refVer is "-.-.-.-", so unless selfInfo.version
            // has that exact text the warning branch runs.
            if (selfInfo.version.Equals(refVer))
            {
                //Mainfile and product are in sync!		
                if (configInfo.status == FileInfo.FileStatus.Missing)
                    lst.Add(selfInfo);
            }
            else
            {
                //Mainfile and product are out of sync!
                warn("The Versions of this configuration utility and the installed product mismatches!" + System.Environment.NewLine + "It is strongly recommended to use matching versions, lest an incompatible configuration is written to the Windows Registry.");
                // On a mismatch the running copy is always listed next to the installed one, so
                // both versions can be compared in the grid.
                lst.Add(selfInfo);
            }

            foreach (FileInfo fileInfo in lst)
            {
                this.dgvFiles.Rows.Add(fileInfo.displayName,
                    fileInfo.size,
                    fileInfo.version,
                    fileInfo.description,
                    fileInfo.date,
                    fileInfo.status
                    );
            }

            buildVersion = lst[0].version;
            buildDate = lst[0].buildDate;
        }


        /// <summary>
        /// Shows a modal warning on the form's UI thread through Invoke. Invoke is synchronous, so
        /// the caller waits until the dialog is closed.
        /// </summary>
        internal void warn(string message)
        {
            this.Invoke((MethodInvoker)delegate 
            {
                MessageBox.Show(this, message, this.ProductName + " : Warning!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            });
        }
        
        
        /// <summary>
        /// updates and loads licence key information of connected software
        /// </summary>		
        private void updateLicenceInfo()
        {

            // With no connection, all three licence boxes are emptied and nothing is read.
            if (!this.connected)
            {
                this.tbLicInfo.Text = this.tbLicInfo2.Text = this.tbLicInfo3.Text = "";
                return;
            }

            try
            {
                // The key file name comes from the licence entry "603" and is looked up in the key
                // folder under the connected directory, for example "<dir>\key\<name>". A missing
                // entry or null value throws here and ends up in setError.
                string directory = getConnectedDirectory();
                DataAttribute licKeyAttr = dnLicenceKeys.getEntryByName("603");
                string licKey = licKeyAttr.value.ToString();

                string licKeyPath = directory + @"\key\" + licKey;
                if (System.IO.File.Exists(licKeyPath))
                {
                    // The key is checked against buildDate and buildVersion, so these must already
                    // have been set by updateFileVersionsList.
                    LicKey2012 licensekey = new LicKey2012(licKeyPath, "603", buildDate, buildVersion);
                    if (!licensekey.keyParseSuccess)
                    {
                        setError(licensekey.keyParseFailReason);
                    }
                    else
                    {
                        this.tbLicInfo.Text = licensekey.getLicKeyInfoText1();
                        this.tbLicInfo2.Text = licensekey.getLicKeyInfoText2();
                        bool blink1,blink2,blink3;
                        this.tbLicInfo3.Text = licensekey.getLicKeyInfoText3(out blink1, out blink2, out blink3);

                        // Any of the three flags turns the third line red. Both branches make the
                        // text bold, so only the colour differs.
                        if (blink1 || blink2 || blink3)
                        {
                            this.tbLicInfo3.ForeColor = System.Drawing.Color.Red;
                            this.tbLicInfo3.Font = new Font(tbLicInfo.Font, FontStyle.Bold);
                        }
                        else
                        {
                            this.tbLicInfo3.ForeColor = System.Drawing.Color.Black;
                            this.tbLicInfo3.Font = new Font(tbLicInfo.Font, FontStyle.Bold);
                        }

                        // Only sets the flag here. It stays true, so this branch runs at most once
                        // per form instance.
                        if (licensekey.isDemoKey() && !demoKeyDialogShown)
                        {
                            demoKeyDialogShown = true;
                        }
                    }
                }
                else
                {
                    setError("Licence key: \"" + licKey + "\" not found.");
                }

            }
            catch (Exception e)
            {
                setError(e.Message);
            }

        }
        /// <summary>
        /// Puts the message in the first licence box and empties the other two, so old key details
        /// are not left on screen next to an error.
        /// </summary>
        private void setError(string error)
        {
            this.tbLicInfo.Text = error;
            this.tbLicInfo2.Text = "";
            this.tbLicInfo3.Text = "";
        }

        

        /// <summary>
        /// Periodic refresh. The connected check avoids querying the service on a host that is not
        /// connected.
        /// </summary>
        private void tStatusUpdate_Tick(object sender, System.EventArgs e)
        {
            if (connected)
                updateServiceStatus();
        }
        /// <summary>
        /// Reads the service state and start mode from the host and sets the status label, the
        /// start-mode combo and the two buttons to match.
        /// </summary>
        private void updateServiceStatus()
        {
            if (!connected)
            {
                lbServiceStatus.Text = "Not connected.";
                btnStartService.Enabled = false;
                btnStopService.Enabled = false;
                return;
            }

            ServiceControllerStatus status = Services.getServiceStatus(host, ServiceName);
            // The enum name in upper case, for example Running shows as "RUNNING".
            lbServiceStatus.Text = status.ToString().ToUpper();

            ServiceStartMode startMode = Services.getServiceStartMode(host, ServiceName);
            // Assigning SelectedItem can raise cbServiceStartMode_SelectedIndexChanged, which
            // writes the same mode back to the service.
            cbServiceStartMode.SelectedItem = startMode;


            // Start needs a stopped service that is not disabled. Stop needs a running one.
            // Pending states such as StartPending disable both buttons.
            btnStartService.Enabled = ((status == ServiceControllerStatus.Stopped) && (startMode != ServiceStartMode.Disabled));
            btnStopService.Enabled = (status == ServiceControllerStatus.Running);
        }

        /// <summary>
        /// Rebinds the proxy detail controls to the selected proxy node. A null selection becomes
        /// "", which matches no key unless a child has an empty name, so only the deselect step
        /// runs.
        /// </summary>
        private void lbProxies_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            string slctItem = (string)lbProxies.SelectedItem;
            if (slctItem == null)
                slctItem = "";


            // Runs before rebinding, so the detail controls are reset even when the new selection
            // has no node.
            this._deselectProxy();

            if (dnProxies.childs.ContainsKey(slctItem))
            {
                cdb.bind(tbProxyHost, dnProxies.childs[slctItem].getEntryByName("syncProxy"));
                cdb.bind(tbProxyPort, dnProxies.childs[slctItem].getEntryByName("proxyPort"));
                cdb.bind(tbProxyName, dnProxies.childs[slctItem]);
                cdb.bind(tbProxySyncPacketTTL, dnProxies.childs[slctItem].getEntryByName("syncPacketTTL"));
                cdb.bind(tbProxyMinTimeBetweenSync, dnProxies.childs[slctItem].getEntryByName("minTimeBetweenSync"));

                cdb.bind(tbProxyTSLOptions, dnProxies.childs[slctItem].getEntryByName("tlsOptions"));
                cdb.bind(tbProxyTSLKeyFile, dnProxies.childs[slctItem].getEntryByName("tlsKeyFile"));
                cdb.bind(tbProxyTSLCertFile, dnProxies.childs[slctItem].getEntryByName("tlsCertFile"));
                cdb.bind(tbProxyTSLCaFile, dnProxies.childs[slctItem].getEntryByName("tlsCaFile"));
                cdb.bind(tbProxyTSLCaDir, dnProxies.childs[slctItem].getEntryByName("tlsCaDir"));
                // The same trustOptionsClient attribute is bound to two checkboxes with 2 and 256
                // and to cbTrustOptions below. For example, a stored 258 is 2 plus 256, which is
                // the "OID+FQDN" item.
                cdb.bind(cbProxyTrustOptions0x2, dnProxies.childs[slctItem].getEntryByName("trustOptionsClient"), 2);
                cdb.bind(cbProxyTrustoptions0x100, dnProxies.childs[slctItem].getEntryByName("trustOptionsClient"), 256);

                cbTrustOptions.Items.Add(new Solbetec.Data.CKeyValuePair("simple", 0));
                cbTrustOptions.Items.Add(new Solbetec.Data.CKeyValuePair("OID", 2));
                cbTrustOptions.Items.Add(new Solbetec.Data.CKeyValuePair("OID+FQDN", 2 | 256));
                cdb.bind(cbTrustOptions, dnProxies.childs[slctItem].getEntryByName("trustOptionsClient"));
            }
        }

        /// <summary>
        /// Same flow as the proxy handler, for the selected LDAP server node.
        /// </summary>
        private void lbLDAPServers_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            string slctItem = (string)lbLDAPServers.SelectedItem;
            if (slctItem == null)
                slctItem = "";

            this._deselectLDAPServer();



            if (dnServers.childs.ContainsKey(slctItem))
            {
                DataNode dn = dnServers.childs[slctItem];

                // Binds the name box to the node itself rather than to one of its entries.
                cdb.bind(tbLDAPServerName, dn);
                cdb.bind(tbLDAPServerHost, dn.getEntryByName("hostname"));
                cdb.bind(tbLDAPServerPortLDAP, dn.getEntryByName("portLDAP"));
                cdb.bind(tbLDAPServerPortLDAPS, dn.getEntryByName("portLDAPS"));

                cdb.bind(tbLDAPServerAdminDN, dn.getEntryByName("LDAPAdminDN"));
                cdb.bind(tbLDAPServerAdminPassword, dn.getEntryByName("LDAPAdminPassword"));

                cdb.bind(tbLDAPServerTimeout, dn.getEntryByName("LDAPTimeout"));


                // Stored values: 0 no SSL, 1 SSL without a trusted server certificate, 2 SSL with
                // one.
                cbLDAPServerEnableSSL.Items.Add(new Solbetec.Data.CKeyValuePair("No SSL", 0));
                cbLDAPServerEnableSSL.Items.Add(new Solbetec.Data.CKeyValuePair("SSL without trusted server certificate", 1));
                cbLDAPServerEnableSSL.Items.Add(new Solbetec.Data.CKeyValuePair("SSL with trusted server certificate", 2));
                cdb.bind(cbLDAPServerEnableSSL, dn.getEntryByName("LDAPEnableSSL"));

                // Server types are stored as 1 to 8. A stored 0 or any value above 8 has no item.
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("iPlanet", 1));
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("Netscape", 2));
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("OpenLDAP", 3));
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("IBM RACF Directory Server", 4));
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("Domino", 5));
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("Novell eDirectory", 6));
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("IBM Directory Server", 7));
                cbLDAPServerTyp.Items.Add(new Solbetec.Data.CKeyValuePair("IBM Directory Server 5.x", 8));
                cdb.bind(cbLDAPServerTyp, dn.getEntryByName("LDAPServerType"));






                // The protocol version is stored as the integer 2 or 3.
                cbLDAPServerVersion.Items.Add(new Solbetec.Data.CKeyValuePair("2", 2));
                cbLDAPServerVersion.Items.Add(new Solbetec.Data.CKeyValuePair("3", 3));

                cdb.bind(cbLDAPServerVersion, dn.getEntryByName("LDAPVersion"));

                cdb.bind(tbLDAPServerBaseDN, dn.getEntryByName("LDAPBaseDN"));
                cdb.bind(tbLDAPServerWebserviceAuthGroups, dn.getEntryByName("webserviceAuthGroups"));
            }
        }

        /// <summary>
        /// Binds the schedule fields and the LDAP query that shares the selected entry's name. The
        /// query is read from dnQueries without a ContainsKey check, so every scheduler entry needs
        /// a query of the same name; tbSchedulerAdd_Click keeps that pairing.
        /// </summary>
        private void lbSchedulerEntries_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            string slctItem = (string)lbSchedulerEntries.SelectedItem;
            if (slctItem == null)
                slctItem = "";

            this._deselectSchedulerEntries();

            if (dnScheduler.childs.ContainsKey(slctItem))
            {
                DataNode dn = dnScheduler.childs[slctItem];
                DataNode dnQuery = dnQueries.childs[slctItem];

                cdb.bind(tbSchedulerEntryName, dn);
                cdb.bind(tbSchedulerMinute, dn.getEntryByName("minute"));
                cdb.bind(tbSchedulerHour, dn.getEntryByName("hour"));
                cdb.bind(tbSchedulerDayOfMonth, dn.getEntryByName("dayOfMonth"));
                cdb.bind(tbSchedulerMonth, dn.getEntryByName("month"));
                cdb.bind(tbSchedulerDayOfWeek, dn.getEntryByName("dayOfWeek"));

                cdb.bind(tbSchedulerMaximumRuntime, dn.getEntryByName("maximumRunTime"));

                cdb.bind(tbSchedulerQueryEntryName, dnQuery);
                cdb.bind(tbSchedulerQueryQueryFilter, dnQuery.getEntryByName("queryFilter"));
                cdb.bind(tbSchedulerQueryQueryBase, dnQuery.getEntryByName("queryBase"));

                // The server choices are rebuilt on every selection from the current dnServers
                // nodes, skipping those in the _DELETE state. Each item's key and value are both
                // the node's rdn, so the stored server is referred to by name.
                cbSchedulerQueryLDAPServerEntryName.Items.Clear();
                foreach (DataNode item in dnServers.childs.Values)
                {
                    if (item.state != DataNode.State._DELETE)
                        cbSchedulerQueryLDAPServerEntryName.Items.Add(new Solbetec.Data.CKeyValuePair(item.getRdn(), item.getRdn()));
                }
                cdb.bind(cbSchedulerQueryLDAPServerEntryName, dnQuery.getEntryByName("server"));


                // Same rebuild for proxies, so deleted but not yet applied proxies are not
                // offered.
                cbSchedulerQueryProxyEntryName.Items.Clear();
                foreach (KeyValuePair<string, DataNode> item in dnProxies.childs)
                {
                    if (item.Value.state != DataNode.State._DELETE)
                        cbSchedulerQueryProxyEntryName.Items.Add(new Solbetec.Data.CKeyValuePair(item.Value.getRdn(), item.Value.getRdn()));
                }
                cdb.bind(cbSchedulerQueryProxyEntryName, dnQuery.getEntryByName("proxy"));


                cbSchedulerQueryScope.Items.Clear();
                // The stored scope numbers 0, 1 and 2 match the LDAP search scopes base, one level
                // and subtree.
                cbSchedulerQueryScope.Items.Add(new Solbetec.Data.CKeyValuePair("Base", 0));
                cbSchedulerQueryScope.Items.Add(new Solbetec.Data.CKeyValuePair("One Level", 1));
                cbSchedulerQueryScope.Items.Add(new Solbetec.Data.CKeyValuePair("Sub Tree", 2));
                cdb.bind(cbSchedulerQueryScope, dnQuery.getEntryByName("queryScope"));

            }
        }

        /// <summary>
        /// Creates a default proxy node in the _NEW state, attaches it under dnProxies and
        /// refreshes the list. If the new name is listed, selecting it runs
        /// lbProxies_SelectedIndexChanged, which binds its fields, and btApply is enabled.
        /// </summary>
        private void btProxyAdd_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            DataNode dn = this.getDefaultProxy();
            dn.state = DataNode.State._NEW;
            dn.setParent(dnProxies);
            string name = dn.getRdn();

            updateProxiesListView();
            if (lbProxies.Items.Contains(name))
            {
                lbProxies.SelectedItem = name;
                btApply.Enabled = true;
            }

        }
        private void btProxyDelete_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;



            // The check uses the number of listed items, so a single remaining proxy can never be
            // deleted from here.
            if (lbProxies.Items.Count == 1)
            {
                MessageBox.Show("You can not delete the last Proxy Server.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // With nothing selected, neither the list nor btApply changes.
            if (lbProxies.SelectedItem != null)
            {
                string selectedName = (string)lbProxies.SelectedItem;
                if (dnProxies.childs.ContainsKey(selectedName))
                {
                    dnProxies.childs[selectedName].delete();
                }

                updateProxiesListView();
                btApply.Enabled = true;
            }
        }


        /// <summary>
        /// Same flow as btProxyAdd_Click, for LDAP servers under dnServers.
        /// </summary>
        private void btLDAPServerAdd_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;


            DataNode dn = this.getDefaultLDAPServer();
            dn.state = DataNode.State._NEW;
            dn.setParent(dnServers);
            string name = dn.getRdn();

            updateLDAPServersListView();
            if (lbLDAPServers.Items.Contains(name))
            {
                lbLDAPServers.SelectedItem = name;
                btApply.Enabled = true;
            }
        }
        /// <summary>
        /// Same rules as btProxyDelete_Click, for LDAP servers.
        /// </summary>
        private void btLDAPServerDelete_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;


            if (lbLDAPServers.Items.Count == 1)
            {
                MessageBox.Show("You can not delete the last LDAP Server.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (lbLDAPServers.SelectedItem != null)
            {
                string selectedName = (string)lbLDAPServers.SelectedItem;
                if (dnServers.childs.ContainsKey(selectedName))
                {
                    dnServers.childs[selectedName].delete();
                }

                updateLDAPServersListView();
                btApply.Enabled = true;
            }
        }

        /// <summary>
        /// Adds a scheduler entry and its query as a pair. The local dnScheduler hides the field of
        /// the same name, so the parent is reached through this.dnScheduler.
        /// </summary>
        private void tbSchedulerAdd_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;


            DataNode dnScheduler = this.getDefaultScheduler();
            DataNode dnQuery = this.getDefaultLDAPQuery();
            // The query takes the scheduler node's current and old rDN, so both share one name,
            // which the selection and delete handlers look up in both trees.
            dnQuery._rDN = dnScheduler._rDN;
            dnQuery._old_rDN = dnScheduler._old_rDN;

            dnScheduler.state = DataNode.State._NEW;
            dnQuery.state = DataNode.State._NEW;

            dnScheduler.setParent(this.dnScheduler);
            dnQuery.setParent(this.dnQueries);

            string name = dnScheduler.getRdn();
            updateSchedulerListView();
            if (lbSchedulerEntries.Items.Contains(name))
            {
                lbSchedulerEntries.SelectedItem = name;
                btApply.Enabled = true;
            }

        }
        /// <summary>
        /// Deletes the selected scheduler entry together with its same-named query.
        /// </summary>
        private void tbSchedulerDelete_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;



            if (lbSchedulerEntries.Items.Count == 1)
            {
                MessageBox.Show("You can not delete the last Scheduler entry.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (lbSchedulerEntries.SelectedItem != null)
            {
                string selectedName = (string)lbSchedulerEntries.SelectedItem;
                // When only one of the two trees has the name, an exception is thrown. When
                // neither has it, nothing is deleted, but the list is still refreshed and btApply
                // is enabled.
                if (dnScheduler.childs.ContainsKey(selectedName) && dnQueries.childs.ContainsKey(selectedName))
                {
                    dnScheduler.childs[selectedName].delete();
                    dnQueries.childs[selectedName].delete();
                }
                else if (dnScheduler.childs.ContainsKey(selectedName) != dnQueries.childs.ContainsKey(selectedName))
                {
                    throw new Exception(selectedName + " doesn't exist in both dnScheduler and dnQueries");
                }

                updateSchedulerListView();
                btApply.Enabled = true;
            }
        }

        /// <summary>
        /// Connects to the local machine using ".". With pending changes (btApply enabled) the user
        /// is asked first, and answering No leaves everything as it is. Without pending changes it
        /// connects at once.
        /// </summary>
        private void localhostToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (btApply.Enabled && (System.Windows.Forms.DialogResult.No == MessageBox.Show("Do you really want to discard the chances?", this.Text, MessageBoxButtons.YesNo)))
            {
            }
            else
            {
                this.connect(".");
            }
        }

        /// <summary>
        /// Same prompt as localhostToolStripMenuItem_Click, but connects to the host typed in
        /// tbConnectHost.
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (btApply.Enabled && (System.Windows.Forms.DialogResult.No == MessageBox.Show("Do you really want to discard the chances?", this.Text, MessageBoxButtons.YesNo)))
            {
            }
            else
            {
                this.connect(tbConnectHost.Text);
            }
        }




        /// <summary>
        /// Selects the whole password on focus, so typing replaces it instead of adding to it.
        /// </summary>
        private void tbLDAPServerAdminPassword_Enter(object sender, System.EventArgs e)
        {
            this.tbLDAPServerAdminPassword.SelectAll();
        }

        /// <summary>
        /// Multiplies the value by 1024, so "5" becomes "5120". Text that Convert.ToInt32 rejects,
        /// a result beyond Int32, or a result of "0", restores the previous text.
        /// </summary>
        private void btLogMaxLogfileSizeToKB_Click(object sender, System.EventArgs e)
        {
            // Saved before the conversion, so every failure path can put the old text back.
            // checked makes overflow throw. For example, 2097152 * 1024 = 2147483648 is above
            // Int32.MaxValue (2147483647), so it throws and the text is restored by the catch.
            string previousText = tbLogMaxLogfileSize.Text;
            try
            {
                tbLogMaxLogfileSize.Text = checked(Convert.ToInt32(tbLogMaxLogfileSize.Text) * 1024).ToString();
                tbLogMaxLogfileSize.Focus(); //change, trigger events
                if (tbLogMaxLogfileSize.Text == "0")
                {
                    this.setStatusError("Number too high.");
                    tbLogMaxLogfileSize.Text = previousText;
                }
            }
            catch
            {
                tbLogMaxLogfileSize.Text = previousText;
            }

        }

        /// <summary>
        /// Multiplies the value by 1024 twice, so "2" becomes "2097152". Text that Convert.ToInt32
        /// rejects, a result beyond Int32, or a result of "0", restores the previous text.
        /// </summary>
        private void btLogMaxLogfileSizeToMB_Click(object sender, System.EventArgs e)
        {
            // Same flow as the KB button. 2047 gives 2146435072, which fits, while 2048 gives
            // 2147483648, which overflows and is restored.
            string previousText = tbLogMaxLogfileSize.Text;

            try
            {
                tbLogMaxLogfileSize.Text = checked(Convert.ToInt32(tbLogMaxLogfileSize.Text) * 1024 * 1024).ToString(); //change, trigger events
                tbLogMaxLogfileSize.Focus();

                if (tbLogMaxLogfileSize.Text == "0")
                {
                    this.setStatusError("Number too high.");
                    tbLogMaxLogfileSize.Text = previousText;
                }
            }
            catch
            {
                tbLogMaxLogfileSize.Text = previousText;
            }


        }

        /// <summary>
        /// Delegates to startService when connected.
        /// </summary>
        private void btnStartService_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            startService();
        }
        /// <summary>
        /// Delegates to stopService when connected.
        /// </summary>
        private void btnStopService_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            stopService();
        }
        /// <summary>
        /// A start-mode choice is applied to the service on the host straight away, not through
        /// Apply. Only items that are ServiceStartMode values are passed on.
        /// </summary>
        private void cbServiceStartMode_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            if (cbServiceStartMode.SelectedItem.GetType() == typeof(ServiceStartMode))
            {
                Services.setServiceStartMode(host, ServiceName, (ServiceStartMode)cbServiceStartMode.SelectedItem);
            }
        }

        /// <summary>
        /// With pending changes, buttonApply_Click runs, and it calls
        /// handleServiceModeStartStopRestart itself. Otherwise only the service prompt runs. Either
        /// way the prompt runs once before the host is saved and the application exits.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (btApply.Enabled)
            {
                buttonApply_Click(sender, e);
            }
            else
            {
                handleServiceModeStartStopRestart();
            }

            saveRemoteHost();
            Application.Exit();
        }

        /// <summary>
        /// Compares the service's start mode with its state and offers a single action: stop a
        /// disabled service that is still running, start a stopped one, or restart a running one
        /// after Apply. Each action waits on the target state with 30 passed to
        /// WaitForServiceStatus. Any exception is shown in a message box and not rethrown.
        /// </summary>
        private void handleServiceModeStartStopRestart()
        {
            if (!connected)
                return;

            try
            {
                ServiceStartMode startMode = Services.getServiceStartMode(host, ServiceName);
                ServiceControllerStatus status = Services.getServiceStatus(host, ServiceName);



                if (startMode == ServiceStartMode.Disabled)
                {
                    // A disabled service that is stopped or stopping needs no action.
                    if ((status == ServiceControllerStatus.Stopped) || (status == ServiceControllerStatus.StopPending))
                    {
                        //service is skipped
                    }
                    else
                    {
                        DialogResult dr = MessageBox.Show("The service start-mode is set to disabled but the service is running.\nShould the service be stopped?", this.Text, MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes)
                        {
                            Services.StopService(host, ServiceName);
                            Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Stopped, 30);
                        }
                    }
                }
                else
                {
                    if ((status == ServiceControllerStatus.Stopped) || (status == ServiceControllerStatus.StopPending))
                    {
                        DialogResult dr = MessageBox.Show("Should the service be started?", this.Text, MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes)
                        {
                            Services.StartService(host, ServiceName);
                            Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Running, 30);

                            // A fresh start already loads the applied settings, so no restart will
                            // be suggested later.
                            this.suggestServiceRestart = false;
                        }
                    }
                    else
                    {
                        // suggestServiceRestart is set by buttonApply_Click. This branch also
                        // covers non-running states such as StartPending.
                        if (this.suggestServiceRestart)
                        {
                            DialogResult dr = MessageBox.Show("Should the service be restarted?", this.Text, MessageBoxButtons.YesNo);
                            if (dr == DialogResult.Yes)
                            {
                                // The stop has to complete before the start, so the wait comes
                                // between the two calls.
                                Services.StopService(host, ServiceName);
                                Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Stopped, 30);

                                Services.StartService(host, ServiceName);
                                Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Running, 30);

                                this.suggestServiceRestart = false;

                            }
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Exits without applying. With pending changes the user is asked first, and No keeps the
        /// form open. The remote host is still saved before exit.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            if (btApply.Enabled && (System.Windows.Forms.DialogResult.No == MessageBox.Show("Do you really want to discard the chances?", this.Text, MessageBoxButtons.YesNo)))
            {
            }
            else
            {
                saveRemoteHost();
                Application.Exit();
            }
        }


        /// <summary>
        /// Writes the whole dnLDR tree through dpr.update and then offers the service action.
        /// </summary>
        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            if (!connected)
                return;

            dpr.update(dnLDR, true);

            // Set before the call below so a running service is offered a restart with the new
            // settings.
            this.suggestServiceRestart = true;
            // Disabled before the service prompt, so pending changes are no longer flagged once
            // the data has been written.
            this.btApply.Enabled = false;
            this.handleServiceModeStartStopRestart();
            reallyChanged = false;
        }




        private void tbHelp_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Character 1 is what Ctrl+A produces in a key press, so Ctrl+A selects the whole help
        /// text. Handled stops the default processing of that key.
        /// </summary>
        private void tbHelp_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 1)
            {
                tbHelp.SelectAll();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens the ordering information dialog as a modal window owned by this form.
        /// </summary>
        private void btnOrderLicence_Click(object sender, System.EventArgs e)
        {

            frmOrderingInformation of = new frmOrderingInformation();
            of.ShowDialog(this);
        }

    }

    
}
