/*
 * Builds and wires up the configuration form for the Web Gateway and holds the helpers it shares
 * with the form's other partial files. The constructor takes one of two routes. The interactive
 * route builds the controls, attaches the hover and focus help texts, restores the last remote
 * host name and connects to the local machine. The uninstall route reads the registry
 * configuration, fills in defaults, removes the IIS setup and closes the form. The `host` field
 * drives the path helpers, which turn paths between local drive form and the UNC admin-share form
 * used on a remote machine. The IIS virtual directory, event log and service helpers all act on
 * that same connected host.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using Solbetec.Data;
using Solbetec.ValbeFen;
using Solbetec.Win32API;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.XPath;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.DirectoryServices;
using System.ServiceProcess;
using System.Diagnostics.Eventing.Reader;

using Microsoft.Web.Administration;
using Solbetec.Configurator.IIS6;
using Solbetec.LDRConfigurator.Properties;


namespace Solbetec.LDRConfigurator
{
    public partial class WGConfigurator : ConnectableForm
    {
        private bool useAppHost = true;

        private Dictionary<string, string> helpTexts = new Dictionary<string, string>();


        /// <summary>
        /// A value of "." means the local machine. Every path helper here compares against "." to
        /// decide whether to rewrite paths into the `\\host\C$\...` share form, so any other value
        /// is treated as a remote machine name.
        /// </summary>
        private string host = ".";

        /// <summary>
        /// Log level choice with display text "+ Debug" and stored value 5, kept as a ready-made
        /// item for the log level combo box.
        /// </summary>
        CKeyValuePair ckvpLogLevelDebug = new CKeyValuePair("+ Debug", 5);

        /// <summary>
        /// Default filter choice for site content types, with stored value 0.
        /// </summary>
        CKeyValuePair cobSiteContentTypesFilterTypeItemProcessAll = new CKeyValuePair("Process all content types", 0);

        /// <summary>
        /// The parameterless constructor opens the normal interactive configurator with the
        /// remote-host UI hidden, the same as passing uninstall = false and allownet = false.
        /// </summary>
        public WGConfigurator()
            : this(false, false)
        {
        }

        //** Constructor **//
        public WGConfigurator(bool uninstall, bool allownet)
        {
            // The two branches are exclusive. The interactive branch must never run during
            // uninstall, because it builds controls and shows windows, while the uninstall branch
            // works only on data and then closes the form.
            if (!uninstall)
            {
                // Setup Module.
                InitializeComponent();

                // The licence tab is filled from an embedded RTF resource, so it needs no file on
                // disk.
                this.rtbLicenceAgreement.Rtf = Solbetec.LDRConfigurator.Properties.Resources.SOS_Licence;

                // Passes the status label to LabelHelper so that helper can take over its display.
                // The setStatusOK and setStatusError calls used throughout this file write to the
                // status area.
                LabelHelper.MonitorLabel(lblStatus);

                // Binds the data-modifier list control to the "DataModifiers" configuration
                // entries and to the name text box that edits the selected entry. This must happen
                // before the selection handlers below can fire usefully.
                dnelDataModifiers.init("Data Modifiers", "DataModifiers", tbSiteConfigDataModifiersName, true);
                dnelDataModifiers.EntrySelected += new EventHandler<ctlDNEntriesList.SelectedDataNodeEventArgs>(dnelDataModifiers_EntrySelected);
                dnelDataModifiers.EntryDeselected += new EventHandler(dnelDataModifiers_EntryDeselected);

                // Must run after InitializeComponent, because it walks the finished control tree
                // recursively. It also loads the help text dictionary on first use.
                InitializeEnterFocusEvents(this);

                InitializeCbServiceStartMode();

                // The service control tab is removed from the tab control rather than hidden, so
                // it does not appear in this build of the form.
                tabControl1.TabPages.Remove(tabPageServiceControl);


                // Restores the last remote host name into the connect box. This only fills the
                // text field; the connection below still always goes to the local machine.
                loadRemoteHost();

                // Pumps pending window messages so the main form can paint before the splash
                // screen is shown on top of it.
                Application.DoEvents();
                ShowSplashScreen();

                // The initial connection always targets the local machine, whatever host name was
                // loaded into the connect box.
                connect(".");

                // allownet decides whether remote administration is offered. When it is true, only
                // the remote-host menu item is revealed.
                if (allownet)
                {
                    remoteHostToolStripMenuItem.Visible = true;
                }
                else
                {
                    // Without network access the whole tool strip is hidden, and the window is
                    // shrunk by its height. Minimum and maximum size are set to the same value, so
                    // the user cannot resize the window. For example, a 600 px tall form with a 25
                    // px tool strip becomes fixed at 575 px.
                    toolStrip1.Visible = false;
                    Size minimumSize = this.Size;
                    minimumSize.Height -= toolStrip1.Height;

                    this.MinimumSize = minimumSize;
                    this.MaximumSize = minimumSize;
                    this.Height -= toolStrip1.Height;
                }
            }
            else
            {
                // This is executed if the package is uninstalled:

                host = ".";
                // The registry is read on the local machine only, because host was reset to "."
                // just above.
                dpr = new DataProviderRegistry(host);
                try
                {
                    // Loads the whole product key and all its subkeys in one subtree search, so
                    // the child lookups below work on data already in memory.
                    dnSOS = dpr.search(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012", DataProvider.SearchScope.SubTree, null);
                }
                catch (Exception e)
                {
                    // Registry failures are rethrown with a short explanation in front, keeping
                    // only the inner message. Uninstall then stops before any IIS change is made.
                    throw new Exception("Error Accessing the Registry!" + Environment.NewLine + e.Message);
                }
                // Default values are merged into the loaded tree before anything is read from it,
                // so missing optional entries still have values during uninstall.
                DataNode dnDefaults = ConfigGetDefaultValues();
                CDataHelpers.ConfigAssignDefaultValues(dnSOS, dnDefaults);

                // Fails when the "Web Gateway" subkey is missing. Its "path" entry is required
                // here because getConnectedLocalDirectory, used by the path helpers, depends on it
                // or on "imagePath".
                dnWebGateway = dnSOS.childs["Web Gateway"];
                if (dnWebGateway.getEntryByName("path") == null)
                    throw new Exception("Error \"Path\" not found in \"" + dnWebGateway.getRdn() + "\". Product seems to be improperly installed.");

                // The flag is set by hand because no connect call happens on this route. Methods
                // in this class return early while connected is false, as startService and the IIS
                // add handler show.
                connected = true;
                IISUninstall();

                // Closing straight from the constructor means the uninstall run never shows a
                // usable form.
                Close();
            }
        }

        // Override for all these EnableApply calls inside, not pretty but.. hey.. it works.
        public override void EnableApply()
        {
            // Any edit anywhere on the form ends up here. Only the Apply button is enabled;
            // nothing is saved at this point.
            btApply.Enabled = true;
        }

        /// <summary>
        /// Offers exactly three start modes. Clearing the list first means a second call does not
        /// add duplicates.
        /// </summary>
        private void InitializeCbServiceStartMode()
        {
            // Clearing first keeps the list at exactly these three entries even if the designer
            // put items in the combo box.
            cbServiceStartMode.Items.Clear();
            cbServiceStartMode.Items.Add(ServiceStartMode.Automatic);
            cbServiceStartMode.Items.Add(ServiceStartMode.Manual);
            cbServiceStartMode.Items.Add(ServiceStartMode.Disabled);
        }


        //--------------------------------------------------------------------
        private void connect(string host)
        {
            // The status text and the message pump make "connecting..." visible before the window
            // is frozen.
            setStatusOK("connecting...");
            Application.DoEvents();
            this.Cursor = Cursors.WaitCursor;
            // LockWindowUpdate stops the form from repainting while _connect fills many controls.
            // Passing IntPtr.Zero afterwards releases the lock, so the two calls must stay paired
            // around _connect.
            User32.LockWindowUpdate(this.Handle);
            _connect(host);
            User32.LockWindowUpdate(IntPtr.Zero);
            this.Cursor = Cursors.Default;
        }

        #region IIS6
        /// <summary>
        /// Handles the Add click for IIS 6. It checks the new name against both the virtual
        /// directories and the physical folders of the selected site. It then creates the virtual
        /// directory pointing at the Web Gateway folder, registers the script map, reloads the IIS
        /// tree and selects the new node.
        /// </summary>
        private void btnIISVirtualDirAdd_Click_IIS6(object sender, EventArgs e)
        {
            string newEntryname = this.tbIISWebGatewayVirtualDir.Text.Trim();

            // A slash or backslash would make the name a nested path in the metabase or on disk,
            // so such names are rejected before any IIS access.
            if (newEntryname.Contains("\\") || newEntryname.Contains("/"))
            {
                setStatusError("The virtual directory name contains invalid letters.");
                return;
            }

            bool nameCollision = false;
            // In the IIS 6 tree the node Name holds the metabase path of the site. It is kept now
            // because the tree is rebuilt later and the old node can no longer be used.
            string selectedName = this.tvIISDirectories.SelectedNode.Name;

            DirectoryEntry deSelected = new DirectoryEntry(tvIISDirectories.SelectedNode.Name);

            // The name must be unique within its parent - no matter wether its a directory or plain virtual directory
            DirectoryEntry site = deSelected.Children.Find("ROOT", "");

            // Collects every existing name, so the help box can list them when the new name
            // collides.
            List<string> foundEntryNames = new List<string>();

            // Existing virtual directory?
            MetaBase.IISDirectory deIISSite = new MetaBase.IISDirectory(site);
            // Comparison ignores case, so "WebGateway" collides with an existing "webgateway".
            foreach (MetaBase.IISDirectory de in deIISSite)
            {
                if (string.Compare(de.directoryEntry.Name, newEntryname, true) == 0)
                    nameCollision = true;

                foundEntryNames.Add(de.directoryEntry.Name);
            }

            // ... or physical folder?
            string siteHomeDirectory = (string)deIISSite.directoryEntry.Properties["Path"].Value;
            // On a remote host the site's home directory is turned into a UNC admin-share path so
            // it can be listed from this machine. For example, "C:\inetpub\wwwroot" on host "srv"
            // becomes "\\srv\C$\inetpub\wwwroot".
            string siteHomeDirectoryRemote = transformToRemote(siteHomeDirectory);
            DirectoryInfo di = new DirectoryInfo(siteHomeDirectoryRemote);
            // A physical subfolder with the same name would clash with the URL of the new virtual
            // directory, so folders count as collisions too.
            foreach (DirectoryInfo subDirectory in di.GetDirectories())
            {
                if (string.Compare(subDirectory.Name, newEntryname, true) == 0)
                    nameCollision = true;

                foundEntryNames.Add(subDirectory.Name);
            }

            // On a collision nothing is created. The status shows the short error, and the help
            // box lists every name already in use, one per line with a " - " prefix.
            if (nameCollision)
            {
                setStatusError("A sub entry with the name \"" + newEntryname + "\"  already exists.");
                tbHelp.Text = "A sub entry with the name \"" + newEntryname + "\"  already exists in the IIS configuration of the site \"" + tvIISDirectories.SelectedNode.Text + "\"." + Environment.NewLine + "Existing entries:" + Environment.NewLine + " - " + string.Join(Environment.NewLine + " - ", foundEntryNames.ToArray());
                return;
            }
            // The user must confirm. Cancel leaves IIS unchanged.
            if (MessageBox.Show("The entry \"" + newEntryname + "\" will now be added to \"" + tvIISDirectories.SelectedNode.Text + "\"", "Adding IIS Virtual Directory", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // Create new Virtual Dir
                DirectoryEntry de = null;

                // A failed creation is reported together with the exception text and stack trace,
                // and the method returns before any script map is touched.
                try
                {
                    // The new virtual directory points at the physical Web Gateway folder and gets
                    // read, execute and script access, which the gateway module needs in order to
                    // run.
                    de = MetaBase.CreateVirtualDirectory(site, newEntryname, IISGetPhysicalWebgatewayDirectoryPath(), MetaBase.AccessFlags.MD_ACCESS_READ | MetaBase.AccessFlags.MD_ACCESS_EXECUTE | MetaBase.AccessFlags.MD_ACCESS_SCRIPT);
                }
                catch (Exception ex)
                {
                    setStatusError("The entry could not be added. It apparently already exists in the IIS MetaBase." + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
                    return;
                }

                //// Create and fill in Script Maps ...
                MetaBase.ScriptMapsEntries sme = new MetaBase.ScriptMapsEntries(de);
                // Registers the gateway module as a script map on the new directory, so requests
                // under it are handed to the gateway.
                sme.AddEntry(IISGetSolbetecWebGateway2012ScriptMapsEntry());

                // The path is read before Close, because the DirectoryEntry is released after that
                // call. The path is later used as the tree node key.
                string pathToNewDir = de.Path;
                de.Close();

                setStatusOK("\"" + newEntryname + "\" has been added to \"" + tvIISDirectories.SelectedNode.Text + "\"");

                // Rebuilding the tree replaces all nodes. The new directory is then found again by
                // key, under the site node stored in selectedName.
                IISReadIISSites();

                // Find with searchAllChildren = false looks only at the site's direct children.
                // The node is selected only when exactly one match exists.
                TreeNode[] tn = tvIISDirectories.Nodes[selectedName].Nodes.Find(pathToNewDir, false);
                if (tn.Length == 1)
                    tvIISDirectories.SelectedNode = tn[0];
            }
        }
        #endregion

        /// <summary>
        /// Entry point for the Add button. It checks the connection and the selection, then hands
        /// off to the handler for the detected IIS version.
        /// </summary>
        private void btnIISVirtualDirAdd_Click(object sender, EventArgs e)
        {
            if (connected == false)
            {
                return;
            }

            // Virtual directories are added only to a site, which is a top-level node (Level 0),
            // and only when a name has been typed. Otherwise the click does nothing.
            if (tvIISDirectories.SelectedNode.Level == 0 && tbIISWebGatewayVirtualDir.Text.Length != 0)
            {
                // With WESNone, or any other value, nothing happens, so the Add button is silent
                // when no supported IIS was detected.
                switch (iisVersion)
                {
                    case IISVersion.WESNone:
                        break;
                    case IISVersion.IIS6:
                        btnIISVirtualDirAdd_Click_IIS6(sender, e);
                        break;
                    case IISVersion.IIS75:
                        btnIISVirtualDirAdd_Click_IIS75(sender, e);
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the lookup from control Name to help text. Dictionary.Add throws on a duplicate
        /// key, so this must run only once per form; the helpTextsLoaded flag set at the end
        /// ensures that.
        /// </summary>
        private void LoadHelpTexts()
        {
            // The three timeout fields share one text, so each key needs its own copy of the text.
            helpTexts.Add("tbinetReceiveTimeout", "Defines the timeout in ms for outgoing (forwarded) requests.\r\nA value of 0 uses System default which cen be pretty height.\r\nValues of about 30000 (30 seconds) are recommended.");
            helpTexts.Add("tbinetSendTimeout", "Defines the timeout in ms for outgoing (forwarded) requests.\r\nA value of 0 uses System default which cen be pretty height.\r\nValues of about 30000 (30 seconds) are recommended.");
            helpTexts.Add("tbinetConnectTimeout", "Defines the timeout in ms for outgoing (forwarded) requests.\r\nA value of 0 uses System default which cen be pretty height.\r\nValues of about 30000 (30 seconds) are recommended.");

            // Values of 0 in these connection limits fall back to the operating system default, as
            // the text tells the user.
            helpTexts.Add("tbinetMaxConnectionsPer_1_0_Server", "Defines how many outgoing connections are allowed at once per HTTP 1.1 or HTTP 1.0 server.\r\nThis doesn't influence any incoming requests but only forwarding requests.\r\nA value of 0 ignores this setting, meaning that the Operating System Default is used.");
            helpTexts.Add("tbinetMaxConnectionsPerServer", "Defines how many outgoing connections are allowed at once per HTTP 1.1 or HTTP 1.0 server.\r\nThis doesn't influence any incoming requests but only forwarding requests.\r\nA value of 0 ignores this setting, meaning that the Operating System Default is used.");
            helpTexts.Add("cbGeneralDisableHTTPKeepAlive", "This parameter forces HTTP-KeepAlive to be disabled for the areas of IIS for which 'Solbetec Web Gateway 2012' is active.");
            helpTexts.Add("cbGeneralEnableCompression", "Enables gzip HTTP compression for all content sent by 'Solbetec Web Gateway 2012'.\r\nThis also affects forwarded content.");
            helpTexts.Add("cobGeneralCompressionLevel", "The compression level to be used.\r\nTests have shown that 6 offers the best \"compression/computing time\"-ratio, thus is recommended.");

            helpTexts.Add("tbProxyFilterUsername", "This Parameter defines filter criteria which specify the initial of the usernames which has to be synchronised over this proxy server.\r\nTo define multible entries they have to be separated by a comma \",\".\r\n\r\nIf you leave this field empty, all user names match for this proxy.\r\nDefault Value: <empty>");
            helpTexts.Add("tbProxyName", "Name of the Proxy Server Entry.");
            helpTexts.Add("tbProxyPort", "Port of the Proxy Server. Default is 2003.");
            helpTexts.Add("tbProxyHost", "The host name or IP-address of the Proxy Server.");
            helpTexts.Add("tbProxySyncPacketTTL", "TTL of the Sync Packet in seconds.");

            // The checkbox and both flag checkboxes show the same trust-option text. The control
            // names carry the flag values they set.
            helpTexts.Add("cbTrustOptions", "Trust Options according to the WebGateway-Proxy communication\r\n" + " Definition of requirements for a position of trust between the LDAP Directory Replicator and the SignOn Proxy\r\n\r\n" +
                                            "Always: The Proxy Certificate has to be trusted by the RootCA.\r\n" +
                                            "Certificate OIDs: The OIDs of the Proxy has to fit the Proxy-OIDs\r\n" +
                                            "Certificate FQDN: The FQDN of the Proxy has to match with the FQDN of the Certificate.\r\n");
            helpTexts.Add("cbProxyTrustoptions0x100", "Trust Options according to the WebGateway-Proxy communication\r\n" + " Definition of requirements for a position of trust between the LDAP Directory Replicator and the SignOn Proxy\r\n\r\n" +
                                            "Always: The Proxy Certificate has to be trusted by the RootCA.\r\n" +
                                            "Certificate OIDs: The OIDs of the Proxy has to fit the Proxy-OIDs\r\n" +
                                            "Certificate FQDN: The FQDN of the Proxy has to match with the FQDN of the Certificate.\r\n");
            helpTexts.Add("cbProxyTrustOptions0x2", "Trust Options according to the WebGateway-Proxy communication\r\n" + " Definition of requirements for a position of trust between the LDAP Directory Replicator and the SignOn Proxy\r\n\r\n" +
                                            "Always: The Proxy Certificate has to be trusted by the RootCA.\r\n" +
                                            "Certificate OIDs: The OIDs of the Proxy has to fit the Proxy-OIDs\r\n" +
                                            "Certificate FQDN: The FQDN of the Proxy has to match with the FQDN of the Certificate.\r\n");
            helpTexts.Add("lbProxies", "List of configured SignOn Proxy servers.");
            helpTexts.Add("tabPageProxies", "Configuration of the Proxy servers.\r\nMultiple Proxy Servers can be defined. A site can have multiple Proxy servers assigned.\r\nIf a site has more than one Proxy Server assigned, \"Filter Username\" has to be used for Proxy-selection.");

            // Long help texts are joined with + so the whole text stays one dictionary value.
            helpTexts.Add("tbSiteModuleAlias", "The \"Module Alias\" defines a virtual alias for the ISAPI-DLL functionality. (For example 'WebSyncClient')\r\nIf this value is empty, no alias will be available.\r\n\r\nTo access the DLL, you can either navigate " +
                                                                              "to a defined Virtual Directory including the name of the DLL, for example: http://webserver.example/WebGateway/DranolinWebGateway.dll " +
                                                                              "or by using the defined alias instead of the name of the DLL.");
            helpTexts.Add("tbSiteUrl", "Defines the part of the URL after the hostname, which usually begins with a '/', for this site to match.\r\nThe match is evaluated with a 'BeginsWith'-expression.\r\nIf this field is empty, all sub-parts will match for this site. If the \"matching host\" is left empty, this value must be set. (can be \"/\" for \"all\")\r\n" +
                                       "For a site to be active, it also has to be enabled in the IIS Configuration.");
            helpTexts.Add("tbSiteHost", "Defines the host-part (of the HTTP-request) for this site to match.\r\nIf this field is empty, all hostnames will match for this site.\r\n" +
                                        "For a site to be active, it also has to be enabled in the IIS Configuration.");
            helpTexts.Add("cobSiteModuleName", "The 'ModuleName' indicates which module should be used for a configured site.");
            helpTexts.Add("tbSiteName", "Defines the name of the site.");
            helpTexts.Add("lbSiteProxies", "Defines one or more Proxy servers which will be used for this site.\r\nIf more than one Proxy server is defined, the first Proxy with a matching 'FilterUsername' will be used.");
            helpTexts.Add("tbSiteProxies", "Defines one or more Proxy servers which will be used for this site.\r\nIf more than one Proxy server is defined, the first Proxy with a matching 'FilterUsername' will be used.");
            helpTexts.Add("cbSiteEnsureTopFrame", "Ensures that the WebGateway Logon Screen doesn't get loaded into a frameset.");
            helpTexts.Add("tbSiteDstHost", "The host name of the HTTP-server to which all requests will be forwarded.");
            helpTexts.Add("tbSiteDstPort", "The port of the HTTP-server to which all requests will be forwarded.");
            helpTexts.Add("lbSites", "List of configured sites.");
            helpTexts.Add("tabPageSites", "Configuration of the sites.\r\nA site defines the configuration for a specific matching host/URL part.");

            helpTexts.Add("btIISVirtualDirDelete", "Deletes the selected Solbetec Web Gateway 2012-Virtual Directory.");
            helpTexts.Add("tbIISWebGatewayVirtualDir", "Defines the name of the Virtual Directory to add.");
            helpTexts.Add("btIISVirtualDirAdd", "Adds a new Virtual Directory, with the Solbetec Web Gateway 2012-module enabled, to the selected site.");
            helpTexts.Add("cbIISEnableForRoot", "Enables the Solbetec Web Gateway 2012-module for the whole site. All requests will be handled by the Web Gateway.\r\nIf this option is set, all requests will be forwarded. This option only makes sense in combination with a \"Forward\" or \"CAisd\" configuration.");
            helpTexts.Add("cbIISEnableModule", "Adds or removes the Solbetec WebGateway 2012 Module Extension from the IIS Web Services Extension list.\r\nIt must be enabled for any functionality.");

            helpTexts.Add("tbLogProcessInformationIntervall", "Enables logging of additional Process Informations after each X request.\r\nThe Intervall defines after how many Requests the Process Information should be logged. An Intervall of 0 will never be triggered.");
            helpTexts.Add("cbLogProcessInformation", "Enables logging of additional Process Informations after each X request.\r\nThe Intervall defines after how many Requests the Process Information should be logged. An Intervall of 0 will never be triggered.");
            helpTexts.Add("cbLogEnableLogTransactions", "If the 'log transactions' functionality is enabled, the configured log level will be used in general, but if an error occurs, the current action will be logged with 'debug' level.\r\n" +
                                                        "This helps keeping the log level compact, yet gives full information if errors occur.");
            helpTexts.Add("tbLogMaxLogfileHistory", "Defines the amount of logfiles to be rotated.");
            helpTexts.Add("cbLogLevel", "The verbosity level for logging.");
            helpTexts.Add("tbLogFilename", "The filename for the logfile.");
            helpTexts.Add("tbLogMaxLogfileSize", "Defines the size at which the logfile should be rotated.\r\nDefault: 26214400 (25 MB)");
            helpTexts.Add("tabPageLogging", "Logging related configuration.");

            helpTexts.Add("cbServiceStartMode", "Used to change the start mode of the service.");

            helpTexts.Add("btSiteAdd", "Add a new site.");
            helpTexts.Add("btSiteDelete", "Delete the selected site.");
            helpTexts.Add("cbSiteDisabled", "Disable the side temporarly.\r\n\r\nThe site will be inactive but the configuration is kept.");
            helpTexts.Add("tbSiteConfigLoginHeader", "Header displayed on the Solbetec login form.\r\n\r\n%SITENAME% will be replaced by the name of the current site.");
            helpTexts.Add("cbSiteConfigHideDomainInput", "Hide the domain input field of the Solbetec login form.");
            helpTexts.Add("cbSiteConfigSupportDecompression", "Wheter compressed content from the target host should be decompressed.\r\n\r\nIf the content is compressed and decompression is disabled, login and logout detect content won't work.");

            helpTexts.Add("tbSiteLogoutRedirectURL", "URL to redirect to when a logout is detected.");
            helpTexts.Add("tbSiteLogoutCookies", "Cookies to set/unset when a logout is detected.");
            helpTexts.Add("gbSiteLogoutDetect", "Logout Detection\r\nAll enabled parts have to contain the respective string in order to trigger a 'Logout'.\r\ne.g.:\r\nURL: logout.php\r\nHeader: SetCookie: session=\"invalid\"\r\nContent: You have been logged out.");
            helpTexts.Add("gbSiteLoginDetect", "Login Detection (When to login)\r\nAll enabled parts have to contain the respective string in order to trigger a 'Login'.\r\ne.g.:\r\nURL: login.php\r\nHeader: SetCookie: session\r\nContent: <form name=\"login\"");

            helpTexts.Add("tbSiteConfigLoginURL", "The target login URL.\r\n" +
                    "This is the target location which performs the login. \r\n" +
                    "Variables will be replaced by the following values:\r\n"+
                    "%USERNAME% to the username, %USERNAME_LC% by the username in lower case, %USERNAME_UC% by the username in upper case.\r\n"+
                    "%PASSWORD% by the user password. And all other defined \"Login Variables\"\r\n"+
                    "e.g.: login.php?user=%USERNAME_UC%&pass=%PASSWORD%");

            helpTexts.Add("tbSiteConfigPostData", "The post data submited to the \"Login URL\":\r\n" +
                    "Variables will be replaced by the following values:\r\n"+
                    "%USERNAME% to the username, %USERNAME_LC% by the username in lower case, %USERNAME_UC% by the username in upper case.\r\n"+
                    "%PASSWORD% by the user password (%PASSWORDHASH%  for the typo3 module). And all other defined \"Login Variables\"\r\n" +
                    "Additional values can also be submitted.\r\n"+
                    "e.g.: username=%USERNAME%,password=%PASSWORD%,language=EN,theme=classic");

            helpTexts.Add("tbSmartcardUserAttribute", "Defines which part of the certificate subject-DN maps to the LDAP username.\r\nUse \"UPN\" to use the username part of the UPN as username.");

            helpTexts.Add("tbLogoutURL", "Defines the global logout redirection URL.\r\n\r\nThe user will be redirected to this URL after invoking the WebGateway ?LOGOUT function.");

            helpTexts.Add("tbGeneralCookieExpire", "Defines for how long the Solbetec WebGateway cookie should be kept.");
            helpTexts.Add("cbGeneralUseSessionCookie", "Use session-bound rather than time-bound cookies.\r\nThis is strongly recommended.\r\n\r\nFor SmartCard logon, this has to be enabled.");
            helpTexts.Add("tbGeneralCookiePath", "The path part of the cookie.");
            helpTexts.Add("tbGeneralCookieDomain", "The domain part of the cookie.\r\nIf empty the hostname is used, %DOMAIN% can be used for the actual domain.");

            helpTexts.Add("tbProxyTSLCaFile", "Absolute path to the CA certificate to use.");
            helpTexts.Add("tbProxyTSLCaDir", "Absolute path to a directory with multiple CA certificates to use.");
            helpTexts.Add("tbProxyTSLCertFile", "Absolute path to the certificate to use.");
            helpTexts.Add("tbProxyTSLKeyFile", "Absolute path to the private key to use.");

            helpTexts.Add("cbLogUrgencyConfigDump", "Dump all config values on startup to the logfile.");

            // The empty entries are deliberate. Hovering these controls clears the help box
            // instead of leaving the previous text shown.
            helpTexts.Add("tabPageAbout", "");
            helpTexts.Add("tabPageLicencing", "");

            helpTexts.Add("gbStatus", "");

            helpTexts.Add("btStopService", "Stop the IIS.");
            helpTexts.Add("btStartService", "Start the IIS.");

            // The key names carry the flag bit each checkbox controls, so the help entries line up
            // with the flag handling on the site configuration page.
            helpTexts.Add("cbSiteConfigdstFlags0x800000_EnableSSL", "Enables SSL communication with the server.\r\nThis is equivalent to using \"HTTPS://\".\r\nThis must be set if the server expects https connections on the specified port and must not be set if the server expects http connections.");
            helpTexts.Add("cbSiteConfigdstFlags0x02000_IgnoreCertDate", "Ignores the validity period of the server certificate.");
            helpTexts.Add("cbSiteConfigdstFlags0x01000_IgnoreCertDN", "Ignores the DN of the server certificate.\r\nOtherwise the DN of the certificate must match the specified \"destination host\".");
            helpTexts.Add("cbSiteConfigdstSecurityFlags0x00080_IgnoreRevocation", "Ignores revocation problems of the destination server certificate.");
            helpTexts.Add("cbSiteConfigdstSecurityFlags0x00100_IgnoreUnknownCA", "Ignores unknown certificate authority problems of the destination server certificate.");
            helpTexts.Add("cbSiteConfigdstSecurityFlags0x00200_IgnoreWrongUsage", "Ignores incorrect usage problems of the destination server certificate.");

            helpTexts.Add("cbSiteUseAccessControl", "If this option is enabled, only users who have this Site (site entry name) in the list of their allowed applications, are allowed to access this site.\r\n\r\nThe list is built by the SignOn Proxy by fetching the multivalue LDAP-Attribute DranolinWGApplicationName of the LDAP-userobject and its groups.");

            // The index value 0xFFFFFFFF is shown to the user as the "export all matches" choice
            // for login variables.
            helpTexts.Add("tbLoginVariableIndex", "If the regular expression returns more than one match, this index defines which match to use. \r\nUse 0xFFFFFFFF to export all matches as variables. The results have to be in the form \"varname=varvalue\" for this.");
            helpTexts.Add("tpSiteTargetLoginVariables", "Login Variables are used to extract parts of the login page and saves it in variables which can be used for the login request.");
            helpTexts.Add("tbLoginVariableName", "This parameter specifies the resulting name of the variable.\r\nTo use the variable in the login request use \"%variablename%\" (without quotes) and replace 'variablename' by the name of the variable.");
            helpTexts.Add("cobLoginVariableSource", "Specifies which part of the login page contains the information to be extracted.\r\nIt can be the URL, the HTTP header, or the webpage content.");
            helpTexts.Add("tbLoginVariableExpression", "Specifies a regular expression search to find the value.");
            helpTexts.Add("tbLoginVariableFormatter", "Specifies a regular expression replace string which leads to the resulting value of the variable.");


            helpTexts.Add("tpSiteDataModifiers", "Data Modifies offer the possibility to modify HTTP headers or web page contents.");
            helpTexts.Add("dnelDataModifiers", "Data Modifies offer the possibility to modify HTTP headers or web page contents.");
            helpTexts.Add("tbSiteConfigDataModifiersName", "Specifies a name for this entry in the list.");
            helpTexts.Add("cbDataModifierHold", "This option disables the Data Modifier temporarly.");
            helpTexts.Add("gbSiteConfigDataModifierTrigger", "Trigger (When to modify the data)\r\nAll enabled parts have to match the respective string in order to trigger this Data Modifier'.\r\ne.g.:\r\nURL: login.php\r\nHeader: SetCookie: session\r\nContent: <form name=\"login\"");
            helpTexts.Add("cobSiteConfigDataModifiersSource", "Specifies whether the HTTP header or the page content has to be affected.");
            helpTexts.Add("groupBox2", "");
            helpTexts.Add("gbSiteConfigDataModifierExpression", "Specifies a search and replace regular expression which has to be applied on the selected data source.");

            // This text lists the placeholder tokens for the login data modifier. These tokens
            // have no percent signs, unlike the %USERNAME% style variables of the login URL and
            // post data.
            helpTexts.Add("groupBox3", "Login Data Modifier trigger. All enabled parts have to contain the respective string in order to trigger a 'Login'.\r\n"+
                                        "If the trigger matches, the following strings will be replaced in the request data from the client (these variables don't use '%'):\r\n"+
                                        "\"COMTUSERNAME\" followed by \"OC\" for original case OR \"LC\" for lower case OR \"UC\" for upper case\" AND \"NE\" for no encoding (ascii) OR \"UE\" for URLencoding OR \"HE\" for HTML encoding. In Example: \"COMTUSERNAMEOCHE\" for the user name in original case in HTML encoding.\r\n"+
                                        "\"COMTPASSWORD\" followed by \"NE\" for no encoding (ascii) OR \"UE\" for URL encoding, or \"HE\" for HTML encoding.");


            // Marks the dictionary as filled, so later calls to InitializeEnterFocusEvents do not
            // call Add again and throw.
            helpTextsLoaded = true;
        }

        /// <summary>
        /// Walks the control tree depth first from c. It attaches the same help handler to Enter
        /// (keyboard focus) and MouseHover on every control, including c itself. Calling it twice
        /// on the same tree would attach each handler twice.
        /// </summary>
        private void InitializeEnterFocusEvents(Control c)
        {
            // Loading lazily here guarantees the dictionary is full before any handler can fire.
            if (helpTextsLoaded == false)
            {
                LoadHelpTexts();
            }

            c.Enter += new EventHandler(control_EnterFocus);
            c.MouseHover += new EventHandler(control_EnterFocus);
            foreach(Control ctrl in c.Controls)
            {
                InitializeEnterFocusEvents(ctrl);
            }
        }

        /// <summary>
        /// Shows the help text for the control that got focus or was hovered, looked up by its
        /// Name. Controls with no entry leave the current text in place. Entries holding "" clear
        /// the box.
        /// </summary>
        void control_EnterFocus(object sender, EventArgs e)
        {
            Control c = (Control)sender;
            string helpText;
            if (helpTexts.TryGetValue(c.Name, out helpText))
            {
                tbHelp.Text = helpText;
            }
        }

        /// <summary>
        /// Reverses transformToRemote. It removes the "\\host\" prefix and turns "$" back into ":".
        /// It can also make the path relative to the Web Gateway folder. For example,
        /// "\\srv\C$\WG\bin\a.dll" with local folder "C:\WG" becomes "C:\WG\bin\a.dll", and with
        /// allowRelativePath it becomes "bin\a.dll".
        /// </summary>
        private string transformToLocal(string path, bool allowRelativePath)
        {
            string result = path;
            
            // The "$" to ":" replacement applies to the whole string, not just the drive letter.
            // It only runs for a remote host, so local paths pass through unchanged.
            if (host != ".")
                result = result.Replace("\\\\" + host + "\\", "").Replace('$', ':');

            if (allowRelativePath)
            {
                string relativePath = getConnectedLocalDirectory();
                // The prefix test ignores case, matching how Windows compares paths. Paths outside
                // the Web Gateway folder are returned absolute.
                if (result.ToLower().StartsWith(relativePath.ToLower()))
                {
                    result = result.Substring(relativePath.Length, result.Length - relativePath.Length);
                    // Removes the separator left after the stripped prefix, so the result does not
                    // look rooted.
                    if (result.StartsWith("\\"))
                        result = result.Substring(1);
                }
            }

            return result;
        }

        /// <summary>
        /// Turns a stored path into one that can be opened from this machine. A path without ":"
        /// counts as relative and is anchored at the Web Gateway folder. On a remote host the
        /// result is then rewritten to the admin share. For example, "bin" becomes "C:\WG\bin", and
        /// with host "srv" it becomes "\\srv\C$\WG\bin".
        /// </summary>
        private string transformToRemote(string path)
        {
            string result = path;
            if (!result.Contains(":"))
            {
                result = getConnectedLocalDirectory() + "\\" + result;
                // An empty relative path gives "C:\WG\", and the trailing separator is dropped so
                // the result equals the folder itself.
                if (result.EndsWith("\\"))
                    result = result.Substring(0, result.Length - 1);
            }
                
            if (host != ".")
                result = @"\\" + host + @"\" + result.Replace(':', '$');

            return result;
        }

        /// <summary>
        /// Show SplashScreen as it is used in DranolinILCConfigurator
        /// </summary>
        private void ShowSplashScreen()
        {
            // Show with an owner is not modal, so the constructor goes on to connect while the
            // splash is visible. The splash's own timer is started to handle its closing.
            SplashScreenForm splash = new SplashScreenForm();
            splash.Show(this);
            splash.tmrClose.Start();
        }

        /// <summary>
        /// Remembers the typed host in lastRemoteHost.conf next to the executable, unless the text
        /// equals one fixed literal, which is never saved. Any I/O failure, such as a read-only
        /// program folder, is silently ignored.
        /// </summary>
        private void saveRemoteHost()
        {
            try
            {
                if (tbConnectHost.Text != "192.168.2.232")
                {
                    StreamWriter outfile = new StreamWriter(getConfiguratorDirectory() + "\\lastRemoteHost.conf");
                    outfile.WriteLine(tbConnectHost.Text);
                    outfile.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads only the first line of lastRemoteHost.conf. A missing or unreadable file is
        /// ignored, and the connect box keeps its designer value.
        /// </summary>
        private void loadRemoteHost()
        {
            try
            {
                StreamReader infile = new StreamReader(getConfiguratorDirectory() + "\\lastRemoteHost.conf");
                tbConnectHost.Text = infile.ReadLine();
                infile.Close();
            }
            catch { }
        }

        /// <summary>
        /// Folder of the running assembly, where the remote-host file is kept.
        /// </summary>
        private string getConfiguratorDirectory()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            return System.IO.Path.GetDirectoryName(asm.Location);
        }

        /// <summary>
        /// Same as getConnectedLocalDirectory, but on a remote host it is turned into the
        /// admin-share path, for example "C:\WG" becomes "\\srv\C$\WG".
        /// </summary>
        private string getConnectedDirectory()
        {
            string connectedLocalDirectory = getConnectedLocalDirectory();
            if (host != ".")
                connectedLocalDirectory = @"\\" + host + @"\" + connectedLocalDirectory.Replace(':', '$');

            return connectedLocalDirectory;
        }

        /// <summary>
        /// Works out the Web Gateway install folder as seen on the connected machine. The "path"
        /// entry is preferred and normalised with GetFullPath. If it is missing, the folder of
        /// "imagePath" is used. Either way dnWebGateway must already be loaded.
        /// </summary>
        private string getConnectedLocalDirectory()
        {
            DataAttribute daImagePath = dnWebGateway.getEntryByName("imagePath");
            DataAttribute daPath = dnWebGateway.getEntryByName("path");
            // Both entries missing means no folder can be worked out. The path helpers and the IIS
            // handlers that depend on it then fail with this message.
            if (daImagePath == null && daPath == null)
                throw new Exception("Neither \"Path\" nor \"imagePath\" found in \"" + dnWebGateway.getFdn() + "\". Product seems to be improperly installed.");
            
            string path = "";
            if (daPath != null)
                path = System.IO.Path.GetFullPath((string)daPath.value);
            else
                path = System.IO.Path.GetDirectoryName((string)daImagePath.value);

            // Trailing backslashes are stripped so callers can always append "\" plus a name
            // without doubling the separator.
            return path.TrimEnd(new char[] { '\\' });
        }

        /// <summary>
        /// Rebuilds the event grid from the Application log of tHost. It keeps only entries whose
        /// Source equals ServiceName and fills six columns: type, date, time, source, event ID and
        /// message.
        /// </summary>
        private void updateEventList(string tHost)
        {
            dgvEventLog.Rows.Clear();
            EventLog[] eventLogs = EventLog.GetEventLogs(tHost);

            foreach (EventLog eventLog in eventLogs)
            {
                // Only the Application log is searched; the service writes its entries there.
                if (eventLog.Log == "Application")
                {
                    foreach (EventLogEntry entry in eventLog.Entries)
                        if (entry.Source == this.ServiceName)
                        {
                            object[] values = new object[6];

                            values[0] = entry.EntryType.ToString();
                            values[1] = entry.TimeGenerated.ToShortDateString();
                            values[2] = entry.TimeGenerated.ToLongTimeString();
                            values[3] = entry.Source;
                            values[4] = entry.EventID.ToString();
                            values[5] = entry.Message;

                            // Each entry is inserted at the top, which reverses the read order, so
                            // entries read later appear first in the grid.
                            dgvEventLog.Rows.Insert(0, values);
                        }
                }
            }
        }

        #region ControlBinding

        /// <summary>
        /// Returns early when not connected. Otherwise it disables the Start button before the
        /// request, so a second click cannot send another start while the first is in progress.
        /// </summary>
        private void startService()
        {
            if (connected == false)
            {
                return;
            }

            this.btStartService.Enabled = false;

            Services.StartService(host, this.ServiceName);
        }

        /// <summary>
        /// Same pattern as startService: no action without a connection, and the Stop button is
        /// disabled before the stop request is sent to host.
        /// </summary>
        private void stopService()
        {
            if (connected == false)
            {
                return;
            }

            this.btStopService.Enabled = false;

            Services.StopService(host, this.ServiceName);
        }

       
		#endregion


        #region IEncryption
        // MIT System.Security.Cryptography.Rijndael:
        private static string Encrypt(string plaintext, string password)
        {
            // Get the bytes of the string
            byte[] bytesToBeEncrypted = Encoding.ASCII.GetBytes(plaintext);
            // The plaintext is copied into a fixed 32-byte buffer and the rest is left as zeros,
            // so the output always has the same length. Plaintext longer than 32 ASCII bytes makes
            // CopyTo throw.
            byte[] paddedPlaintext = new byte[32];
            bytesToBeEncrypted.CopyTo(paddedPlaintext, 0);
            byte[] passwordBytes = Encoding.ASCII.GetBytes(password);
            // The password is used directly as a 32-byte key, zero-padded in the same way. A
            // password longer than 32 bytes also makes CopyTo throw.
            byte[] keyBytes = new byte[32];
            passwordBytes.CopyTo(keyBytes, 0);

            // CBC mode with the shared SALT value as the IV. The same plaintext and password
            // always give the same output.
            Rijndael AES = Rijndael.Create();
            AES.Mode = CipherMode.CBC;

            AES.Key = keyBytes;
            AES.IV = SALT;
            AES.BlockSize = 128;
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write);
            // Closing the CryptoStream flushes the final block with padding. Only after that does
            // ms hold the whole ciphertext, which is returned as Base64.
            cs.Write(paddedPlaintext, 0, paddedPlaintext.Length);
            cs.Close();

            return Convert.ToBase64String(ms.ToArray());
        }
        #endregion

        /// <summary>
        /// Get if the configurator is properly connected
        /// </summary>
        /// <returns></returns>
        public override bool GetConnected()
        {
            // Reports the flag set by the connect logic, or set directly on the uninstall route.
            return connected;
        }
    }
}
