/*
 * Builds default configuration trees for the Web Gateway, a new site and a new proxy under the
 * HKLM\SOFTWARE\Solbetec registry key, stores pending changes through the data provider registry,
 * and controls the IIS W3SVC service on the connected host. Apply writes the Web Gateway tree,
 * disables its button and then offers a service restart through handleServiceModeStartStopRestart;
 * OK and Cancel read the Apply button's state to decide whether anything is pending before saving
 * the remote host and leaving. Every action does nothing while connected is false.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using Solbetec.Data;
using Solbetec.ValbeFen;
using Solbetec.Win32API;

namespace Solbetec.LDRConfigurator
{
    public partial class WGConfigurator : ConnectableForm
    {
        /// <summary>
        /// Guards Apply and the service handling: without a connection neither does anything.
        /// </summary>
        private bool connected;
        private bool IISLoadingConfiguration;
        private bool IISLoadingSite;
        private bool configReallyChanged;
        private bool helpTextsLoaded;
        private bool demoKeyDialogShown;
        /// <summary>
        /// Set by Apply so that the next service check offers a restart; cleared once the service
        /// has been started or restarted.
        /// </summary>
        private bool suggestServiceRestart;

        private DataProviderRegistry dpr;
        private CDataBinding cdb;
        private DataNode dnSOS;
        private DataNode dnWebGateway;
        private DataNode dnLicenceKeys;
        private DataNode dnProxies;
        private DataNode dnSites;
        private DataNode dnSelectedSite;

        private IISVersion iisVersion;
        private string buildVersion;
        private DateTime buildDate;

        /// <summary>
        /// The Web Gateway runs inside IIS, so the service is IIS's.
        /// </summary>
        private string ServiceName = "W3SVC";

        private static byte[] SALT = new byte[16];

        private DataNode ConfigGetDefaultValues()
        {
            DataNode dnSOS = new DataNode(@"HKLM\SOFTWARE\Solbetec", "SignOn Solutions 2012");
            // Only the root gets the provider registry; the child nodes below are created from
            // their parent node.
            dnSOS.dp = dpr;

            DataNode dnComponents = new DataNode(dnSOS, "Components");
            dnComponents.addEntry(new DataAttribute("Solbetec Web Gateway 2012", "-.-.-.-"));

            DataNode dnWebGateway = new DataNode(dnSOS, "Web Gateway");
            dnWebGateway.addEntry(new DataAttribute("EnableCompression", 0));
            dnWebGateway.addEntry(new DataAttribute("CompressionLevel", 6));
            dnWebGateway.addEntry(new DataAttribute("DisableHTTPKeepAlive", 0));
            dnWebGateway.addEntry(new DataAttribute("useSessionCookie", 1));
            dnWebGateway.addEntry(new DataAttribute("cookieExpire", 0));
            dnWebGateway.addEntry(new DataAttribute("cookiePath", "/"));
            dnWebGateway.addEntry(new DataAttribute("cookieDomain", ""));
            dnWebGateway.addEntry(new DataAttribute("inetMaxConnectionsPerServer", 0));
            dnWebGateway.addEntry(new DataAttribute("inetMaxConnectionsPer_1_0_Server", 0));
            dnWebGateway.addEntry(new DataAttribute("inetConnectTimeout", 30000));
            dnWebGateway.addEntry(new DataAttribute("inetSendTimeout", 30000));
            dnWebGateway.addEntry(new DataAttribute("inetRecvTimeout", 30000));
            dnWebGateway.addEntry(new DataAttribute("smartCardUserAttribute", "UPN"));
            dnWebGateway.addEntry(new DataAttribute("logoutURL", ""));
            dnWebGateway.addEntry(new DataAttribute("logProcessInformation", 0));
            dnWebGateway.addEntry(new DataAttribute("logProcessInformationInterval", 60));

            DataNode dnLicenceKeys = new DataNode(dnWebGateway, "LicenceKeys");
            dnLicenceKeys.addEntry(new DataAttribute("803", "Evaluation.key803"));

            DataNode dnProxies = new DataNode(dnWebGateway, "Proxies");
            DataNode dnSites = new DataNode(dnWebGateway, "Sites");

            DataNode dnLog = new DataNode(dnWebGateway, "Log");
            // Only logLevel is created with state _NEW in this tree; the other values use the
            // constructor's default state.
            dnLog.addEntry(new DataAttribute("logLevel", 4, DataAttribute.State._NEW));
            dnLog.addEntry(new DataAttribute("logMask", 0));
            dnLog.addEntry(new DataAttribute("logFileName", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\log\DranolinWebGateway.log"));
            dnLog.addEntry(new DataAttribute("enableLogTransactions", 0));
            dnLog.addEntry(new DataAttribute("maxLogFileSize", 26214400));
            dnLog.addEntry(new DataAttribute("maxLogFileHistory", 3));

            return dnSOS;
        }

        private DataNode ConfigGetDefaultSite()
        {
            Random random = new Random();
            // The node name ends in a number from 0 to 99999, for example "Site_4217"; a new
            // Random is made on each call.
            DataNode dnSite = new DataNode(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012\Web Gateway\Sites", "Site_" + random.Next(100000));
            dnSite.dp = dpr;
            // The node and all its values are marked _NEW, and the Configuration child starts with
            // no values.
            dnSite.state = DataNode.State._NEW;
            dnSite.addEntry(new DataAttribute("host", "", DataAttribute.State._NEW));
            dnSite.addEntry(new DataAttribute("url", "/", DataAttribute.State._NEW));
            dnSite.addEntry(new DataAttribute("moduleAlias", "", DataAttribute.State._NEW));
            dnSite.addEntry(new DataAttribute("moduleName", "SyncClient", DataAttribute.State._NEW));
            dnSite.addEntry(new DataAttribute("disabled", 0, DataAttribute.State._NEW));
            dnSite.addEntry(new DataAttribute("useAccessControl", 0, DataAttribute.State._NEW));
            DataNode dnConfiguration = new DataNode(dnSite, "Configuration");
            dnConfiguration.state = DataNode.State._NEW;
            return dnSite;
        }

        private DataNode ConfigGetDefaultProxy()
        {
            Random random = new Random();
            // Named like a site, for example "Proxy_815", below the Proxies key, and marked _NEW
            // with all its values.
            DataNode dnProxy = new DataNode(@"HKLM\SOFTWARE\Solbetec\SignOn Solutions 2012\Web Gateway\Proxies", "Proxy_" + random.Next(100000));
            dnProxy.dp = dpr;
            dnProxy.state = DataNode.State._NEW;
            dnProxy.addEntry(new DataAttribute("trustOptionsClient", 0, DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsKeyFile", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\cert\client.key", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsCertFile", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\cert\client.pem", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsCaFile", @"%ProgramFiles%\Solbetec\SignOn Solutions 2012\cert\ca.pem", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("tlsCaDir", "", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("syncProxy", "127.0.0.1", DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("syncPacketTTL", 600, DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("proxyPort", 2003, DataAttribute.State._NEW));
            dnProxy.addEntry(new DataAttribute("filterUsername", "", DataAttribute.State._NEW));
            return dnProxy;
        }

        /// <summary>
        /// Writes the pending changes of the Web Gateway's tree, then offers starting or
        /// restarting the service.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;

            // Only the Web Gateway subtree is written; the Components node of the defaults is not
            // part of it.
            dpr.update(dnWebGateway, true);

            // The flag must be set before the service handling runs, because only then does a
            // running service get a restart offer.
            this.suggestServiceRestart = true;
            // A disabled Apply button is what OK and Cancel take as "nothing pending".
            this.btApply.Enabled = false;
            this.handleServiceModeStartStopRestart();
            configReallyChanged = false;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Pending changes are applied, which also runs the service handling; otherwise only
            // the service handling runs, so OK always checks the service before leaving.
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

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Answering No keeps the window open with the changes pending; with nothing pending,
            // or on Yes, the host is saved and the application exits.
            if (btApply.Enabled && (DialogResult.No == MessageBox.Show("Do you really want to discard the chances?", this.Text, MessageBoxButtons.YesNo)))
            {
            }
            else
            {
                saveRemoteHost();
                Application.Exit();
            }
        }

        /// <summary>
        /// Disabled and running offers a stop, stopped offers a start, running after Apply offers
        /// a restart. Errors are only shown.
        /// </summary>
        private void handleServiceModeStartStopRestart()
        {
            if (!connected)
                return;

            try
            {
                ServiceStartMode startMode = Services.getServiceStartMode(host, ServiceName);
                ServiceControllerStatus status = Services.getServiceStatus(host, ServiceName);
                // StopPending counts as stopped, so a service that is stopping is offered a start
                // rather than a restart.
                bool stopped = (status == ServiceControllerStatus.Stopped) || (status == ServiceControllerStatus.StopPending);

                // With start mode Disabled only a stop is offered, and only while the service
                // runs; no start or restart is offered.
                if (startMode == ServiceStartMode.Disabled)
                {
                    if (!stopped && DialogResult.Yes == MessageBox.Show("The service start-mode is set to disabled but the service is running.\nShould the service be stopped?", this.Text, MessageBoxButtons.YesNo))
                    {
                        Services.StopService(host, ServiceName);
                        Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Stopped, 30);
                    }
                }
                else if (stopped)
                {
                    if (DialogResult.Yes == MessageBox.Show("Should the service be started?", this.Text, MessageBoxButtons.YesNo))
                    {
                        Services.StartService(host, ServiceName);
                        Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Running, 30);
                        // A service just started needs no restart, so a later check will not offer
                        // one until Apply sets the flag again.
                        this.suggestServiceRestart = false;
                    }
                }
                else if (this.suggestServiceRestart && DialogResult.Yes == MessageBox.Show("Should the service be restarted?", this.Text, MessageBoxButtons.YesNo))
                {
                    // Each step waits for its status before the next, so the start is issued only
                    // after the service has reached Stopped.
                    Services.StopService(host, ServiceName);
                    Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Stopped, 30);
                    Services.StartService(host, ServiceName);
                    Services.WaitForServiceStatus(host, ServiceName, ServiceControllerStatus.Running, 30);
                    this.suggestServiceRestart = false;
                }
            }
            catch (Exception ex)
            {
                // Failures of the service calls are only shown; the flags stay as they were, so
                // the next check makes the same offers again.
                MessageBox.Show("Exception: " + ex.Message);
            }
        }
    }
}
