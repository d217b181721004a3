/*
 * Connects the configuration form to a host's registry, reads the product's configuration subtree
 * and ties the form's controls to its values through one shared CDataBinding. _connect first
 * clears everything with connected false, then loads and checks the subtree, merges defaults,
 * picks the child nodes, sets connected and refreshes service status, lists, general bindings,
 * file versions and licence info in that order. The connected flag gates nearly every update
 * method, so nothing is bound before the tree is loaded. Selecting a proxy, site or login variable
 * unbinds the previous controls and binds the chosen node's entries. The binding's events then
 * keep the Apply button, the status label, the enabled states and the list views in step with
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Web.Administration;
using System.Reflection;
using System.IO;
using System.ServiceProcess;
using System.Drawing;
using Solbetec.Data;
using Solbetec.ValbeFen;
using Solbetec.Crypto;
using Solbetec.Win32API;

namespace Solbetec.LDRConfigurator
{
    public partial class WGConfigurator : ConnectableForm
    {

        #region WGConfigurator

        /// <summary>
        /// Because connected is reset first, the four update calls below only clear their views and
        /// return early, so they never touch cdb or node fields left over from a previous host.
        /// </summary>
        private void _connect(string host)
        {
            connected = false;
            updateFileVersionsList();
            updateLicenceInfo();
            updateProxiesListView();
            updateServiceStatus();

            string friendlyHostName = host;
            if (host == ".")
                friendlyHostName = "localhost";

            // Kept for later calls such as updateServiceStatus and updateEventList, which address
            // the same host after connecting.
            this.host = host;

            this.gbStatus.Text = "Internet Information Server on " + friendlyHostName;
            // A new registry provider is created on every call, so a reconnect always reads from
            // the newly named host.
            this.dpr = new DataProviderRegistry(host); // connect registry

            // The binding object is created once and only reset on later connects, so its four
            // event handlers are subscribed exactly once and are not added again for each host.
            if (cdb != null)
            {
                // reconnect
                cdb.reset();
            }
            else
            {
                // new connect
                cdb = new CDataBinding();
                cdb.ValidateDataEvent += new ValidateDataDelegate(cdb_ValidateDataEvent);
                cdb.ValidationFailedEvent += new ValidationFailedDelegate(cdb_ValidationFailedEvent);
                cdb.DataSubmittedEvent += new DataSubmittedDelegate(cdb_DataSubmittedEvent);
                cdb.ControlDataChangedEvent += new CBoundObjectDelegate(cdb_ControlDataChangedEvent);
            }

            try
            {
                // Reads the whole product key with all sub-keys into one DataNode tree, which
                // every later lookup in this file walks.
                dnSOS = dpr.search(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012", DataProvider.SearchScope.SubTree, null);
            }
            catch (NullReferenceException)
            {
                // Each failure sets a red status and leaves connected false, so all views stay
                // empty.
                this.setStatusError("Error reading the configuration from the Registry.");
                return;
            }
            catch (UnauthorizedAccessException)
            {
                this.setStatusError("Unauthorized Access.");
                return;
            }
            catch
            {
                this.setStatusError("Unknown Access Error");
                return;
            }

            // Only the Web Gateway child is checked here; the child lookups further down index the
            // tree directly.
            if (!dnSOS.childs.ContainsKey("Web Gateway"))
            {
                this.setStatusError(@"Key ""HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012\Web Gateway"" not found. Product seems to be improperly installed.");
                return;
            }

            // provide default values
            DataNode defDN = ConfigGetDefaultValues();
            // Defaults are merged into the tree before any entry is read, so entries missing in
            // the registry can still be bound.
            CDataHelpers.ConfigAssignDefaultValues(dnSOS, defDN);

            dnWebGateway = dnSOS.childs["Web Gateway"];

            DataAttribute imagePath = dnWebGateway.getEntryByName("imagePath"); // includes Dll name, IIS 6+
            DataAttribute path = dnWebGateway.getEntryByName("path"); // excludes Dll name, IIS 5

            // Either entry is enough to go on; only when both are missing is the install reported
            // as broken.
            if ((imagePath == null) && (path == null))
            {
                this.setStatusError(@"Neither ""path"" nor ""imagePath"" found in """ + dnWebGateway.getRdn() + @""". Product seems to be improperly installed.");
                return;
            }

            dnLicenceKeys = dnWebGateway.childs["LicenceKeys"];
            dnProxies = dnWebGateway.childs["Proxies"];
            dnSites = dnWebGateway.childs["Sites"];

            // Set before the refresh calls because each of them returns early while connected is
            // false.
            connected = true;

            try
            {
                // A failing service query undoes the connect: connected goes back to false and no
                // list, binding or licence refresh follows.
                updateServiceStatus();
            }
            catch (System.Exception ex)
            {
                this.setStatusError(ex.Message);
                connected = false;
                return;
            }

            updateProxiesListView();
            updateSitesListView();
            updateGeneralBindings();
            // updateFileVersionsList must run before updateLicenceInfo, because it sets
            // buildVersion and buildDate, which the licence key parser receives.
            updateFileVersionsList();
            updateLicenceInfo();

            this.setStatusOK("connected");

            IISLoadConfiguration();
        }

        /// <summary>
        /// configReallyChanged records that at least one submission changed data, so Apply stays
        /// enabled afterwards.
        /// </summary>
        private void ConfiguratorSetConfigChanged()
        {
            btApply.Enabled = true;
            this.configReallyChanged = true;
        }


        /// <summary>
        /// Runs after the binding writes a control's value back to its node; dataChanged tells
        /// whether the value differed.
        /// </summary>
        private void cdb_DataSubmittedEvent(CBoundObject boundObject, bool dataChanged)
        {
            
            if (dataChanged)
            {
                ConfiguratorSetConfigChanged();
                this.setStatusOK("OK");
            }
            else
            {
                // Apply is disabled only if no earlier submission changed anything, so a later
                // unchanged submission cannot hide pending edits.
                if (!this.configReallyChanged)
                    btApply.Enabled = false;

                this.setStatusOK(""); // no change

            }

            // This control is matched by its Name while the others below are matched by reference;
            // the effect is the same, a rename refresh.
            if (boundObject.boundControl.Name == "tbProxyName") 
            {
                // update proxy list and keep selection when proxy name changed
                string selSave = tbProxyName.Text;
                updateProxiesListView();
                if (lbProxies.Items.Contains(selSave))
                    lbProxies.SelectedItem = selSave;
            }

            if (boundObject.boundControl == tbSiteName)
            {
                // update site list and keep selection when site name changed
                string selSave = tbSiteName.Text;
                updateSitesListView();
                if (lbSites.Items.Contains(selSave))
                    lbSites.SelectedItem = selSave;

            }

            if (boundObject.boundControl == tbLoginVariableName)
            {
                // update login variable list and keep selection when variable name changed
                string selSave = tbLoginVariableName.Text;
                updateLoginVariablesListView();
                if (lbLoginVariables.Items.Contains(selSave))
                    lbLoginVariables.SelectedItem = selSave;

            }


            // A different module name needs a different set of module controls, so the module
            // configuration is bound again, but only when the value really changed.
            if (dataChanged && (boundObject.boundControl == cobSiteModuleName))
            {
                bindSiteModuleConfiguration();

            }

            
        }

        private void cdb_ValidationFailedEvent(CBoundObject boundObject, string ErrorText)
        {
            this.setStatusError(ErrorText);
        }

        /// <summary>
        /// Returning false makes the binding reject the value; errorText is then passed on to
        /// cdb_ValidationFailedEvent.
        /// </summary>
        private bool cdb_ValidateDataEvent(CBoundObject boundObject, out string errorText)
        {
            bool validData = true;
            errorText = "";

            if (boundObject.boundControl == tbSiteProxies)
            {
                // An empty text box splits into one empty string, which the next check treats as
                // valid; "a, b" splits into "a" and " b", and each part is trimmed before lookup.
                string[] proxyArray = tbSiteProxies.Text.Split(new char[] {','});
                if ((proxyArray.Length != 1) || (proxyArray[0] != ""))
                {
                    foreach (string proxyName in proxyArray)
                    {
                        // Names are checked against lbSiteProxies, which holds the proxies not
                        // marked for deletion; if several names are unknown, the message names the
                        // last one.
                        if (!lbSiteProxies.Items.Contains(proxyName.Trim()))
                        {
                            validData = false;
                            errorText = "Proxy " + proxyName + " not found";
                        }
                    }
                }
            }

            return validData;
        }

        /// <summary>
        /// Fires on any edit, before submission, so Apply becomes enabled as soon as a bound
        /// control changes.
        /// </summary>
        private void cdb_ControlDataChangedEvent(CBoundObject boundObject)
        {
            this.btApply.Enabled = true;

            if (boundObject.boundControl == cbLogProcessInformation || boundObject.boundControl == cbLogLevel)
            {
                // This reference comparison works because the same ckvpLogLevelDebug instance is
                // added to the log level list in updateLogBindings.
                this.gbLogDetailFlags.Enabled = (this.cbLogLevel.SelectedItem == ckvpLogLevelDebug);
                this.tbLogProcessInformationIntervall.Enabled = this.cbLogProcessInformation.Checked;
            }
            else
                if (boundObject.boundControl == cbGeneralEnableCompression)
                {
                    this.cobGeneralCompressionLevel.Enabled = this.cbGeneralEnableCompression.Checked;
                }

            // for site data modifier control
            if (
                (boundObject.boundControl == cbSiteDisabled) || 
                (boundObject.boundControl == cobSiteLoginDetectTextURLEnabled) ||
                (boundObject.boundControl == cobSiteLoginDetectTextHeaderEnabled) ||
                (boundObject.boundControl == cobSiteLoginDetectTextContentEnabled) ||
                (boundObject.boundControl == cobSiteLogoutDetectTextURLEnabled) ||
                (boundObject.boundControl == cobSiteLogoutDetectTextHeaderEnabled) ||
                (boundObject.boundControl == cobSiteLogoutDetectTextContentEnabled) ||
                (boundObject.boundControl == cobLoginDataModifierURLEnabled) ||
                (boundObject.boundControl == cobLoginDataModifierHeaderEnabled) ||
                (boundObject.boundControl == cobLoginDataModifierContentEnabled))
            {
                // The early returns end the method once the matching control group is handled;
                // each control appears in only one group, so no other handler is skipped.
                this.UpdateSiteModuleControls();
                return;
            } 
            
            // for content type filter
            if (boundObject.boundControl == cobSiteContentTypesFilterType)
            {
                // The filter text is editable for every filter type except the one compared here
                // by instance.
                this.tbSiteContentTypesFilter.Enabled = (this.cobSiteContentTypesFilterType.SelectedItem != cobSiteContentTypesFilterTypeItemProcessAll);
                return;
            }

            if (boundObject.boundControl == this.cbSiteConfigdstFlags0x800000_EnableSSL)
            {
                this.gbSiteConfigdstFlagsSSLOptions.Enabled = cbSiteConfigdstFlags0x800000_EnableSSL.Checked;
                return;
            }

            // for site data modifier
            if (
                (boundObject.boundControl == this.cbDataModifierHold) ||
                (boundObject.boundControl == cobSiteConfigDataModifiersTriggerURLEnabled) ||
                (boundObject.boundControl == cobSiteConfigDataModifiersTriggerHeaderEnabled) ||
                (boundObject.boundControl == cobSiteConfigDataModifiersTriggerContentEnabled)) { UpdateSiteModuleDataModifiersControls(); return; }
                
            // for login variable caption
            if ((boundObject.boundControl == cbLoginRequestMethod))
            {
                // Post data can only be edited while the first request method in the list is
                // selected.
                this.tbSiteConfigPostData.Enabled = (this.cbLoginRequestMethod.SelectedIndex == 0);
                return;
            }
        }


        #endregion

        private void UpdateSiteModuleDataModifiersControls()
        {
            // When the hold box is checked, the trigger and expression groups and the source
            // selector are disabled together.
            this.gbSiteConfigDataModifierTrigger.Enabled = !this.cbDataModifierHold.Checked;
            this.gbSiteConfigDataModifierExpression.Enabled = !this.cbDataModifierHold.Checked;
            this.cobSiteConfigDataModifiersSource.Enabled = !this.cbDataModifierHold.Checked;
            // Each trigger text box is enabled for any selector entry except the first.
            this.tbSiteConfigDataModifiersTriggerURL.Enabled = this.cobSiteConfigDataModifiersTriggerURLEnabled.SelectedIndex != 0;
            this.tbSiteConfigDataModifiersTriggerHeader.Enabled = this.cobSiteConfigDataModifiersTriggerHeaderEnabled.SelectedIndex != 0;
            this.tbSiteConfigDataModifiersTriggerContent.Enabled = this.cobSiteConfigDataModifiersTriggerContentEnabled.SelectedIndex != 0;
        }

        #region WGConfigurator
        private void updateProxiesListView()
        {
            this.lbProxies.Items.Clear();
            this.lbSiteProxies.Items.Clear();
            // The lists are cleared even when not connected; the early return keeps _deselectProxy
            // from using cdb and dnProxies before a connect.
            if (!this.connected) return;
            _deselectProxy();

            foreach (DataNode dn in this.dnProxies.childs.Values)
            {
                // Nodes marked for deletion stay in the tree until applied but are hidden from
                // both proxy lists.
                if (dn.state != DataNode.State._DELETE)
                {
                    this.lbProxies.Items.Add(dn.getRdn());
                    this.lbSiteProxies.Items.Add(dn.getRdn());
                }
            }

            // Selecting index 0 changes the selection from none to the first proxy, which is what
            // lbProxies_SelectedIndexChanged reacts to by binding that proxy.
            if (lbProxies.Items.Count > 0)
            {
                this.lbProxies.SelectedIndex = 0;
                this.lbSiteProxies.SelectedIndex = 0;
            }
        }

        private void updateLoginVariablesListView()
        {
            this.lbLoginVariables.Items.Clear();
            if (!this.connected) return;
            _deselectLoginVariable();

            // Needs a selected site whose tree contains Configuration and Variables; the indexers
            // fail if either is absent.
            DataNode variablesDN = this.dnSelectedSite.childs["Configuration"].childs["Variables"];
            foreach (DataNode dn in variablesDN.childs.Values)
            {
                // Unlike proxies and sites, temporary variable nodes are hidden too.
                if (dn.state != DataNode.State._DELETE && dn.state != DataNode.State._TEMP)
                    this.lbLoginVariables.Items.Add(dn.getRdn());
            }

            if (lbLoginVariables.Items.Count > 0)
            {
                this.lbLoginVariables.SelectedIndex = 0;
            }
        }

        private void updateSitesListView()
        {
            this.lbSites.Items.Clear();
            if (!this.connected) return;
            _deselectSite();

            foreach (DataNode dn in this.dnSites.childs.Values)
            {
                if (dn.state != DataNode.State._DELETE)
                    this.lbSites.Items.Add(dn.getRdn());
            }
            if (lbSites.Items.Count > 0)
            {
                this.lbSites.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Unbinds every proxy detail control, so editing them no longer writes into the previously
        /// selected proxy node.
        /// </summary>
        private void _deselectProxy()
        {
            cdb.unbind(this.tbProxyHost                     );
            cdb.unbind(this.tbProxyPort                     );
            cdb.unbind(this.tbProxyName                     );
            cdb.unbind(this.tbProxySyncPacketTTL            );
            
            cdb.unbind(this.tbProxyTSLKeyFile               );
            cdb.unbind(this.tbProxyTSLCertFile              );
            cdb.unbind(this.tbProxyTSLCaFile                );
            cdb.unbind(this.tbProxyTSLCaDir                 );
            cdb.unbind(this.tbProxyFilterUsername           );

            cdb.unbind(this.cbProxyTrustOptions0x2          );
            cdb.unbind(this.cbProxyTrustoptions0x100        );

            cdb.unbind(this.cbTrustOptions                  );
            // The trust option entries are cleared because lbProxies_SelectedIndexChanged adds all
            // three again on every selection; without this they would repeat.
            this.cbTrustOptions.Items.Clear();
            this.cbTrustOptions.Text = "";
        }

        private void _deselectSite()
        {
            cdb.unbind(this.tbSiteName);
            cdb.unbind(this.tbSiteHost);
            cdb.unbind(this.tbSiteUrl);
            cdb.unbind(this.cbSiteEnsureTopFrame);
            cdb.unbind(this.tbSiteModuleAlias);
            cdb.unbind(this.cobSiteModuleName);

            // The module entries are cleared for the same reason, since
            // lbSites_SelectedIndexChanged adds them again for each site.
            cobSiteModuleName.Items.Clear();
            cobSiteModuleName.Text = "";

            unbindSiteModuleConfiguration();
            // With no selected site, lbLoginVariables_SelectedIndexChanged returns right after
            // unbinding.
            dnSelectedSite = null;
        }

        private void _deselectLoginVariable()
        {
            cdb.unbind(this.tbLoginVariableName);
            cdb.unbind(this.tbLoginVariableIndex);
            cdb.unbind(this.tbLoginVariableFlags);
            cdb.unbind(this.cobLoginVariableSource);
            cdb.unbind(this.tbLoginVariableExpression);
            cdb.unbind(this.tbLoginVariableFormatter);
        }


        /// <summary>
        /// Red text marks errors and dark green marks success; both write to the same status label.
        /// </summary>
        private void setStatusError(string errorText)
        {
            this.lblStatus.Text = errorText;
            this.lblStatus.ForeColor = System.Drawing.Color.Red;
        }
        private void setStatusOK(string okText)
        {
            this.lblStatus.Text = okText;
            this.lblStatus.ForeColor = System.Drawing.Color.DarkGreen;
        }


        private void updateGeneralBindings()
        {
            // Bindings for Uri Handling
            this.cobGeneralCompressionLevel.Items.Clear();
            // Each entry pairs a label with the value stored in the registry, levels 1 to 9.
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("1 Fastest / Lowest", 1));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("2 Fast++", 2));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("3 Fast+", 3));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("4 Fast", 4));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("5 Medium / Medium", 5));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("6 Good (default)", 6));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("7 Good+", 7));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("8 Good++", 8));
            this.cobGeneralCompressionLevel.Items.Add(new CKeyValuePair("9 Slowest / Best", 9));

            // Bound after the entries are added, as the later comment at the module names also
            // notes.
            this.cdb.bind(this.cobGeneralCompressionLevel,              this.dnWebGateway.getEntryByName("CompressionLevel" ));
            // The trailing argument is the bit in the registry value that the check box reflects.
            // Here it is 1; updateLogBindings uses 0x00004000 of logMask.
            this.cdb.bind(this.cbGeneralEnableCompression,              this.dnWebGateway.getEntryByName("EnableCompression")       ,1 );
            this.cobGeneralCompressionLevel.Enabled = this.cbGeneralEnableCompression.Checked;

            this.cdb.bind(this.cbGeneralDisableHTTPKeepAlive,           this.dnWebGateway.getEntryByName("DisableHTTPKeepAlive")    ,1 );
            this.cdb.bind(this.cbGeneralUseSessionCookie,               this.dnWebGateway.getEntryByName("useSessionCookie")        ,1 );
            this.cdb.bind(this.tbGeneralCookieExpire,                   this.dnWebGateway.getEntryByName("cookieExpire"             ) );
            this.cdb.bind(this.tbGeneralCookiePath,                     this.dnWebGateway.getEntryByName("cookiePath"               ) );
            this.cdb.bind(this.tbGeneralCookieDomain,                   this.dnWebGateway.getEntryByName("cookieDomain"             ) );

            // Networking
            this.cdb.bind(this.tbinetMaxConnectionsPerServer,           this.dnWebGateway.getEntryByName("inetMaxConnectionsPerServer"  ) );
            this.cdb.bind(this.tbinetMaxConnectionsPer_1_0_Server,      this.dnWebGateway.getEntryByName("inetMaxConnectionsPer_1_0_Server" ) );
            this.cdb.bind(this.tbinetConnectTimeout,                    this.dnWebGateway.getEntryByName("inetConnectTimeout"));
            this.cdb.bind(this.tbinetSendTimeout,                       this.dnWebGateway.getEntryByName("inetSendTimeout"));
            this.cdb.bind(this.tbinetReceiveTimeout,                    this.dnWebGateway.getEntryByName("inetRecvTimeout") );

            // Global Session Application Hooks
            this.cdb.bind(this.tbSmartcardUserAttribute,                this.dnWebGateway.getEntryByName("smartCardUserAttribute") );
            this.cdb.bind(this.tbLogoutURL,                             this.dnWebGateway.getEntryByName("logoutURL"));

            updateLogBindings();
        }

        /// <summary>
        /// Called only from updateGeneralBindings, so it is rebound on every connect.
        /// </summary>
        private void updateLogBindings()
        {
            

            // Log Tab bindings
            this.cbLogLevel.Items.Clear();
            this.cbLogLevel.Items.Add(new CKeyValuePair("Disabled", 0));
            this.cbLogLevel.Items.Add(new CKeyValuePair("Errors and Exceptions", 2));
            this.cbLogLevel.Items.Add(new CKeyValuePair("+ Warnings", 3));
            this.cbLogLevel.Items.Add(new CKeyValuePair("+ Informations", 4));
            // The debug entry is a shared instance, so the identity checks in
            // cdb_ControlDataChangedEvent and below can find it.
            this.cbLogLevel.Items.Add(ckvpLogLevelDebug);


            // logLevel, logMask and the file settings live under the Log child, while the process
            // information values sit on the Web Gateway node itself.
            cdb.bind(cbLogLevel, dnWebGateway.childs["Log"].getEntryByName("logLevel"));
            cdb.bind(cbLogProcessInformation, dnWebGateway.getEntryByName("logProcessInformation"), 1);
            cdb.bind(tbLogProcessInformationIntervall, dnWebGateway.getEntryByName("logProcessInformationInterval"));
            // The check box reflects only bit 0x00004000 of logMask.
            cdb.bind(this.cbLogUrgencyConfigDump, dnWebGateway.childs["Log"].getEntryByName("logMask"), 0x00004000);
            // As in updateGeneralBindings, the initial enabled states are set after binding.
            this.gbLogDetailFlags.Enabled = (this.cbLogLevel.SelectedItem == ckvpLogLevelDebug);
            this.tbLogProcessInformationIntervall.Enabled = this.cbLogProcessInformation.Checked;

            cdb.bind(tbLogFilename, dnWebGateway.childs["Log"].getEntryByName("logFileName"));
            cdb.bind(tbLogMaxLogfileSize, dnWebGateway.childs["Log"].getEntryByName("maxLogFileSize"));
            cdb.bind(tbLogMaxLogfileHistory, dnWebGateway.childs["Log"].getEntryByName("maxLogFileHistory"));
            cdb.bind(cbLogEnableLogTransactions, dnWebGateway.childs["Log"].getEntryByName("enableLogTransactions"), 1);
        }

        private void updateEventList()
        {
            // Uses the host stored by _connect.
            this.updateEventList(host);
        }

        private void updateFileVersionsList()
        {
            this.dgvFiles.Rows.Clear();
            if (!this.connected) return;

            // gather information about locally available files
            Assembly cwgAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            string binDir = getConnectedDirectory();
            string filename = Path.GetFileName(cwgAssembly.Location);
            DirectoryInfo di = new DirectoryInfo(binDir);

            // the installed product version as registered in the components list
            string installedVersion = "-.-.-.-";
            try
            {
                DataAttribute componentVersion = dnSOS.childs["Components"].getEntryByName("Solbetec Web Gateway 2012");
                installedVersion = componentVersion.value.ToString();
            }
            catch
            {
            }

            List<FileInfo> fileInfos = new List<FileInfo>();
            // The three-argument FileInfo type with Refresh, version and status is the program's
            // own type, not the System.IO class.
            FileInfo isapiFile = new FileInfo(binDir + @"\isapi\bin\DranolinWebGateway.dll", "DranolinWebGateway.dll", true);
            fileInfos.Add(isapiFile);
            isapiFile.Refresh(installedVersion);

            // gather information about accessible, real files
            FileInfo realCwgAssembly = new FileInfo(cwgAssembly.Location, filename + @" <this>", true); // this CWGConfigurator.exe
            realCwgAssembly.Refresh(installedVersion);
            FileInfo realCwgConfigurator = new FileInfo(binDir + @"\bin\" + @"CWGConfigurator.exe", "CWGConfigurator.exe", true);
            realCwgConfigurator.Refresh(installedVersion);
            fileInfos.Add(realCwgConfigurator);
            // The running executable gets its own row only if its version differs from the
            // installed one, after a warning, or if the installed configurator file is missing.
            if (!realCwgAssembly.version.Equals(installedVersion))
            {
                this.warn("The Versions of this configuration utility and the installed product mismatches!" + Environment.NewLine + "It is strongly recommended to use matching versions, lest an incompatible configuration is written to the Windows Registry.");
                fileInfos.Add(realCwgAssembly);
            }
            else
            {
                if (realCwgConfigurator.status == FileInfo.FileStatus.Missing)
                {
                    fileInfos.Add(realCwgAssembly);
                }
            }

            foreach (FileInfo fileInfo in fileInfos)
            {
                // The row's values follow the grid's column order: name, size, version,
                // description, date, status.
                object[] newRow = new object[] { fileInfo.displayName, fileInfo.size, fileInfo.version, fileInfo.description, fileInfo.date, fileInfo.status };
                this.dgvFiles.Rows.Add(newRow);
            }

            // Stored for updateLicenceInfo, which hands both values to the licence key parser.
            buildVersion = isapiFile.version;
            buildDate = isapiFile.buildDate;
        }

        internal void warn(string message)
        {
            // Invoke runs the message box on the form's UI thread, so warn can be called from
            // other threads.
            this.Invoke((MethodInvoker)delegate
            {
                MessageBox.Show(this, message, "Solbetec WebGateway 2012 : Warning!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            });
        }

        private void updateLicenceInfo()
        {
            // gather information
            if (!this.connected)
            {
                // With no connection all three licence boxes are emptied in one chained
                // assignment.
                this.tbLicInfo.Text = tbLicInfo2.Text = tbLicInfo3.Text = "";
                return;
            }

            
            string binDir;
            DataAttribute rootKey;
            string licKeyFilename;
            string licKeyFileFullname;
            LicKey2012 licKey;
            bool bInvalid;
            bool bInvalidReason;
            bool bInvalidScope;

            try
            {
                // parse licence key and analyse data
                binDir = getConnectedDirectory();
                // The entry named "803" holds the key file name, which is resolved below the
                // connected directory in a key subfolder.
                rootKey = dnLicenceKeys.getEntryByName(@"803");
                licKeyFilename = rootKey.value.ToString();
                licKeyFileFullname = binDir + @"\key\" + licKeyFilename;
                if (File.Exists(licKeyFileFullname))
                {
                    licKey = new LicKey2012(licKeyFileFullname, @"803", buildDate, buildVersion);
                    if (licKey.keyParseSuccess)
                    {
                        this.tbLicInfo.Text = licKey.getLicKeyInfoText1();
                        this.tbLicInfo2.Text = licKey.getLicKeyInfoText2();
                        this.tbLicInfo3.Text = licKey.getLicKeyInfoText3(out bInvalid, out bInvalidReason, out bInvalidScope);
                        // A key that is invalid for any of the three reasons shows its third text
                        // in red; otherwise it is black, and both cases use bold.
                        if (bInvalid || bInvalidReason || bInvalidScope)
                        {
                            tbLicInfo3.ForeColor = System.Drawing.Color.Red;
                            tbLicInfo3.Font = new Font(this.tbLicInfo.Font, FontStyle.Bold);
                        }
                        else
                        {
                            tbLicInfo3.ForeColor = System.Drawing.Color.Black;
                            tbLicInfo3.Font = new Font(this.tbLicInfo.Font, FontStyle.Bold);
                        }
                        // The flag makes this branch run at most once per form instance.
                        if (licKey.isDemoKey() && !demoKeyDialogShown)
                        {
                            demoKeyDialogShown = true;
                        }
                    }
                    else
                    {
                        this.setError(licKey.keyParseFailReason);
                    }
                }
                else
                {
                    this.setError("Licence key: \"" + licKeyFilename + "\" not found.");
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing LicenceKeys entry, ends in the licence boxes
                // rather than in the status label.
                this.setError(ex.Message);
            }
        }

        /// <summary>
        /// Unlike setStatusError, this writes into the licence text boxes and clears the other two.
        /// </summary>
        private void setError(string error)
        {
            this.tbLicInfo.Text = error;
            this.tbLicInfo2.Text = "";
            this.tbLicInfo3.Text = "";
            return;
        }
        #endregion

        /// <summary>
        /// The periodic timer refreshes only the service state and only while connected.
        /// </summary>
        private void tStatusUpdate_Tick(object sender, EventArgs e)
        {
            if (this.connected)
                updateServiceStatus();
            
        }


        private void updateServiceStatus()
        {
            if (!this.connected) {
                lbServiceStatus.Text = "Not connected.";
                btStartService.Enabled = false;
                btStopService.Enabled = false;
                return;
            }
            ServiceControllerStatus status = Services.getServiceStatus(this.host, this.ServiceName);
            lbServiceStatus.Text = status.ToString().ToUpper();
            ServiceStartMode startMode = Services.getServiceStartMode(this.host, this.ServiceName);
            cbServiceStartMode.SelectedItem = startMode;
            // Start is offered only for a stopped service whose start mode is not Disabled; Stop
            // only for a running one.
            btStartService.Enabled = ((status == ServiceControllerStatus.Stopped) && startMode != ServiceStartMode.Disabled);
            btStopService.Enabled = (status == ServiceControllerStatus.Running);
        }

        private void lbProxies_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            if (!this.connected)
                return;

            // With no selection the empty name is looked up, finds no proxy, and the controls stay
            // unbound.
            string selected = (string)lbProxies.SelectedItem;
            if (selected == null)
                selected = "";

            _deselectProxy();

            if (this.dnProxies.childs.ContainsKey(selected))
            {
                cdb.bind(this.tbProxyHost,          this.dnProxies.childs[selected].getEntryByName("syncProxy")       );
                cdb.bind(this.tbProxyPort,          this.dnProxies.childs[selected].getEntryByName("proxyPort")       );
                // The name box is bound to the node itself rather than an entry, so renaming it
                // renames the proxy and triggers the list refresh in cdb_DataSubmittedEvent.
                cdb.bind(this.tbProxyName,          this.dnProxies.childs[selected]);
                cdb.bind(this.tbProxySyncPacketTTL, this.dnProxies.childs[selected].getEntryByName("syncPacketTTL"));

                cdb.bind(this.tbProxyTSLKeyFile,    this.dnProxies.childs[selected].getEntryByName("tlsKeyFile"));
                cdb.bind(this.tbProxyTSLCertFile,   this.dnProxies.childs[selected].getEntryByName("tlsCertFile"));
                cdb.bind(this.tbProxyTSLCaFile,     this.dnProxies.childs[selected].getEntryByName("tlsCaFile"));
                cdb.bind(this.tbProxyTSLCaDir,      this.dnProxies.childs[selected].getEntryByName("tlsCaDir"));
                cdb.bind(this.tbProxyFilterUsername, this.dnProxies.childs[selected].getEntryByName("filterUsername"));

                // 0x0001 << 1 is 2 and 0x0001 << 8 is 256 (0x100); both boxes and the combo below
                // share trustOptionsClient.
                cdb.bind(this.cbProxyTrustOptions0x2,   this.dnProxies.childs[selected].getEntryByName("trustOptionsClient"), 0x0001 << 1); // 0x2        not trust anonymous
                cdb.bind(this.cbProxyTrustoptions0x100, this.dnProxies.childs[selected].getEntryByName("trustOptionsClient"), 0x0001 << 8); // 0x100      Protocol consistency

                this.cbTrustOptions.Items.Add(new CKeyValuePair("simple", 0));
                this.cbTrustOptions.Items.Add(new CKeyValuePair("OID", (1<<1)));
                // The combo values combine those bits: simple is 0, OID is 2 and OID+FQDN is 2 +
                // 256 = 258.
                this.cbTrustOptions.Items.Add(new CKeyValuePair("OID+FQDN", (1 << 1) + (1 << 8)));
                cdb.bind(this.cbTrustOptions,           this.dnProxies.childs[selected].getEntryByName("trustOptionsClient")    );
            }
        }

        private void lbLoginVariables_SelectedIndexChanged(object sender, EventArgs e)
        {
 
            if (!this.connected)
                return;

            string selected = (string)lbLoginVariables.SelectedItem;
            if (selected == null)
                selected = "";

            _deselectLoginVariable();

            // Unbinding happens first, so switching to no site still detaches the variable
            // controls.
            if (this.dnSelectedSite == null)
                return;

            DataNode variablesDN = this.dnSelectedSite.childs["Configuration"].childs["Variables"];
            DataNode variableDN;
            if (variablesDN.childs.TryGetValue(selected, out variableDN))
            {
                // Supply default value
                DataNode defDN = ConfigGetDefaultVariable();
                // Defaults are merged into the variable node first, so its entries exist before
                // binding.
                CDataHelpers.ConfigAssignDefaultValues(variableDN, defDN);


                cdb.bind(tbLoginVariableName, variableDN);
                cdb.bind(tbLoginVariableIndex, variableDN.getEntryByName("index"), true);
                cdb.bind(tbLoginVariableFlags, variableDN.getEntryByName("flags"), true);
                // The source entries are rebuilt on each selection and map URL, Header and Content
                // to 0, 1 and 2.
                cobLoginVariableSource.Items.Clear();
                cobLoginVariableSource.Items.Add(new CKeyValuePair("URL", 0));
                cobLoginVariableSource.Items.Add(new CKeyValuePair("Header", 1));
                cobLoginVariableSource.Items.Add(new CKeyValuePair("Content", 2));

                this.cdb.bind(this.cobLoginVariableSource, variableDN.getEntryByName("source"));
                this.cdb.bind(this.tbLoginVariableExpression, variableDN.getEntryByName("expression"));
                this.cdb.bind(this.tbLoginVariableFormatter, variableDN.getEntryByName("formatter"));
            }
        }

        private void lbSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.connected)
                return;

            string selected = (string)lbSites.SelectedItem;
            if (selected == null)
                selected = "";

            // Unbinding also clears dnSelectedSite, so a site missing from the dictionary leaves
            // none selected.
            _deselectSite();

            if (this.dnSites.childs.ContainsKey(selected))
            {
                // Supply default values
                DataNode defDN = ConfigGetDefaultSite();
                // Defaults are merged into the chosen site before binding, as for variables.
                CDataHelpers.ConfigAssignDefaultValues(dnSites.childs[selected], defDN);

                this.cdb.bind(this.tbSiteName, this.dnSites.childs[selected]);
                // Set before bindSiteModuleConfiguration below, and read later by the login
                // variable list and its selection handler.
                dnSelectedSite = this.dnSites.childs[selected];
                this.cdb.bind(this.tbSiteHost, this.dnSites.childs[selected].getEntryByName("host"));
                this.cdb.bind(this.tbSiteUrl, this.dnSites.childs[selected].getEntryByName("url"));
                this.cdb.bind(this.tbSiteModuleAlias, this.dnSites.childs[selected].getEntryByName("moduleAlias"));
                // The module items are added before the module name is bound, as in updateGeneralBindings.
                cobSiteModuleName.Items.Add(new CKeyValuePair("Sync Client", "SyncClient"));
                cobSiteModuleName.Items.Add(new CKeyValuePair("CookieSession", "CookieSession"));
                cobSiteModuleName.Items.Add(new CKeyValuePair("HTTPAuth", "HTTPAuth"));
                cobSiteModuleName.Items.Add(new CKeyValuePair("CitrixPNAgent", "CitrixPNAgent"));
                this.cdb.bind(this.cobSiteModuleName, this.dnSites.childs[selected].getEntryByName("moduleName"));
                // Both check boxes reflect bit 1 of their registry values.
                this.cdb.bind(this.cbSiteDisabled, this.dnSites.childs[selected].getEntryByName("disabled"), 1);
                this.cdb.bind(this.cbSiteUseAccessControl, this.dnSites.childs[selected].getEntryByName("useAccessControl"), 1);
                bindSiteModuleConfiguration();
            }
        }
    }
}
