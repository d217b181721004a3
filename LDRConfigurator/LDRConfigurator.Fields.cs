using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solbetec.Data;

namespace Solbetec.LDRConfigurator
{
    public partial class LDRConfigurator
    {
        /// <summary>Set by Main from the command line: offer connecting to another host.</summary>
        internal static bool networkMode;

        private string ServiceName = "DranolinLDR";

        /// <summary>The IV of the {CLDR} password encryption.</summary>
        private static byte[] SALT = new byte[16];

        private bool connected;
        private bool reallyChanged;
        private bool suggestServiceRestart;
        private bool demoKeyDialogShown;

        private DataProviderRegistry dpr;
        private CDataBinding cdb;

        private DataNode dnSOS;
        private DataNode dnLDR;
        private DataNode dnLicenceKeys;
        private DataNode dnReplicator;
        private DataNode dnScheduler;
        private DataNode dnProxies;
        private DataNode dnQueries;
        private DataNode dnServers;

        private string buildVersion;
        private DateTime buildDate;

        /// <summary>Help shown in tbHelp when a control is entered or hovered, by control name.</summary>
        private Dictionary<string, string> helpTexts = new Dictionary<string, string>()
        {
            { "tbProxyName", "Name of the Proxy Server Entry." },
            { "tbProxyPort", "Port of the Proxy Server. Default is 2003." },
            { "tbProxyHost", "The host name or IP-address of the Proxy Server." },
            { "tbProxySyncPacketTTL", "TTL of the Sync Packet in seconds." },
            { "tbProxyTSLCaFile", "Absolute path to the CA certificate to use." },
            { "tbProxyTSLCaDir", "Absolute path to a directory with multiple CA certificates to use." },
            { "tbProxyTSLCertFile", "Absolute path to the certificate to use." },
            { "tbProxyTSLKeyFile", "Absolute path to the private key to use." },
            { "tbLogMaxLogfileHistory", "Defines the amount of logfiles to be rotated." },
            { "cbLogLevel", "The verbosity level for logging." },
            { "tbLogFilename", "The filename for the logfile." },
            { "tbLogMaxLogfileSize", "Defines the size at which the logfile should be rotated.\r\nDefault: 26214400 (25 MB)" },
            { "cbServiceStartMode", "Used to change the start mode of the service." },
        };

        private void InitializeEnterFocusEvents(Control c)
        {
            c.Enter += new EventHandler(control_EnterFocus);
            c.MouseHover += new EventHandler(control_EnterFocus);
            foreach (Control ctrl in c.Controls)
            {
                InitializeEnterFocusEvents(ctrl);
            }
        }

        private void control_EnterFocus(object sender, EventArgs e)
        {
            string helpText;
            if (helpTexts.TryGetValue(((Control)sender).Name, out helpText))
            {
                tbHelp.Text = helpText;
            }
        }
    }
}

// Namespaces LDRConfigurator.EventHandlers.cs imports; nothing of theirs is used.
namespace Solbetec.Info { }
namespace Solbetec.Logging { }
namespace Solbetec.LDR2012 { }
