/*
 * Lets the form show and change how a web gateway extension is wired into IIS, using the metabase
 * through DirectoryServices for IIS 6 and Microsoft.Web.Administration for IIS 7.5. Most entry
 * points switch on the shared iisVersion field and hand off to a version-specific method; IIS 7
 * and unknown versions do nothing or report false. The tree view holds sites at level 0 and
 * gateway virtual directories at level 1, and selecting a node fills the side panel and builds the
 * module URL from the site's bindings. The checkbox and add/delete buttons change configuration
 * and then rebuild the tree. The IISLoadingSite flag keeps the checkbox handler from running while
 * selection code sets the checkbox.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.Web.Administration;
using Solbetec.Configurator.IIS6.MetaBase;
using System.DirectoryServices;
using System.Net;
using System.ServiceProcess;
using Solbetec.ValbeFen;

namespace Solbetec.LDRConfigurator
{
    public partial class WGConfigurator : ConnectableForm
    {
        #region Microsoft IIS6

        /// <summary>
        /// Opens the metabase root, reads its restriction list and looks for entries whose
        /// extension path equals the gateway's. The result is the allow flag of the last matching
        /// entry, or false when none matches. A matching entry whose description differs is updated
        /// through a local copy and written back through the indexer, so this read also renames
        /// stale entries.
        /// </summary>
        private bool IIS6GetIsExtensionAllowed()
        {
            DirectoryEntry root = IISGetMetabaseRootEntry();

            RestrictionListEntries restrictions = new RestrictionListEntries(root);

            // Used only as a template: its path is compared and its description copied.
            RestrictionListEntry e = IISGetSolbetecWebGateway2012RestrictionListAllowedEntry();

            bool found_entry = false;
            bool allowed = false;
            for (int i = 0; i < restrictions.Count; i++)
            {
                if (restrictions[i].ExtensionPathEquals(e))
                {
                    found_entry = true;
                    allowed = restrictions[i].AllowDenyFlag;
                    if (restrictions[i].Description != e.Description)
                    {
                        RestrictionListEntry re = restrictions[i];
                        re.Description = e.Description;
                        restrictions[i] = re;
                    }
                }
            }

            // The root entry is closed before returning, whatever was found.
            root.Close();

            if (found_entry)
                return allowed;
            return false;
        }


        /// <summary>
        /// Builds the gateway's restriction entry from the local extension path. It is the match
        /// template for IIS6GetIsExtensionAllowed.
        /// </summary>
        private RestrictionListEntry IISGetSolbetecWebGateway2012RestrictionListAllowedEntry()
        {
            return new RestrictionListEntry(true, IISGetLocalWebgatewayExtensionPath(), true, "", "Solbetec Web Gateway 2012");
        }

        /// <summary>
        /// Builds a script map that sends "*" to the gateway extension with no flags and verbs
        /// "All". The IIS 6 checkbox handler uses the same construction both to add the map and to
        /// remove it.
        /// </summary>
        private ScriptMapsEntry IISGetSolbetecWebGateway2012ScriptMapsEntry()
        {
            return new ScriptMapsEntry("*", IISGetLocalWebgatewayExtensionPath(), ScriptMapsFlag.MD_SCRIPTMAPFLAG_NONE, "All");
        }

        private DirectoryEntry IISGetMetabaseRootEntry()
        {
            string path = IISGetMetabaseRootPath();

            return new DirectoryEntry(path);
        }

        private string IISGetMetabaseRootPath()
        {
            if (host == ".")
            {
                return "IIS://localhost/W3SVC";
            }
            else
            {
                return "IIS://" + host + "/W3SVC";
            }
        }

        /// <summary>
        /// Builds a base URL ending in "/" from IIS 6 bindings written as "IP:port:hostname". It
        /// tries, in order, a default-port binding, a binding with no IP and no host name, a
        /// binding with an IP but no host name, a host-name binding that resolves to a matching
        /// address, and finally the first binding as written. It returns "" only when
        /// serverBindings is empty. DNS failures outside the guarded lookup throw to the caller.
        /// </summary>
        private string getWorkingURLForBindings(string[] serverBindings, bool isHTTPS)
        {
            bool found = false;
            string workingURL = "";

            List<string> hostnameBindings = new List<string>();
            List<string> portBindings = new List<string>();

            // ownIP is the address used to ask DNS for this server's name: loopback for the local
            // machine, otherwise the connected host.
            string protocol = isHTTPS ? "https://" : "http://";
            string ownIP = "";
            if (host == ".")
            {
                ownIP = "127.0.0.1";
            }
            else
            {
                ownIP = host;
            }

            for (int i = 0; i < serverBindings.Length; i++)
            {
                // Only an exact ":80:" or ":443:" counts here, meaning an empty IP, the default
                // port and no host name, so the URL needs no port. The loop does not stop, but any
                // later match writes the same URL.
                if ((!isHTTPS && serverBindings[i].Equals(":80:")) || (isHTTPS && serverBindings[i].Equals(":443:")))
                {
                    workingURL = protocol + System.Net.Dns.GetHostEntry(ownIP).HostName + "/";
                    found = true;
                }

                // A trailing ":" means the host-name part is empty, so these bindings can be
                // reached through an IP or this server's name.
                if (serverBindings[i].EndsWith(":"))
                    hostnameBindings.Add(serverBindings[i]);
            }

            for (int i = 0; i < hostnameBindings.Count; i++)
            {
                // Of those, a leading ":" also means an empty IP, leaving a port-only binding such
                // as ":8080:".
                if (hostnameBindings[i].StartsWith(":"))
                {
                    portBindings.Add(hostnameBindings[i]);
                }
            }

            // if no full server is found
            if (!found)
            {
                // if a binding has a port
                if (portBindings.Count > 0)
                {
                    // use only the first port
                    string port = portBindings[0].Split(':')[1];
                    // For ":8080:" this gives protocol + this server's DNS name + ":8080/".
                    workingURL = protocol + System.Net.Dns.GetHostEntry(ownIP).HostName + ":" + port + "/";
                    found = true;
                }
                else // if no binding has a port
                {
                    // if there are bindings at all
                    if (hostnameBindings.Count > 0)
                    {
                        // get the hostname or IP and use it
                        string hostname = hostnameBindings[0].Split(':')[0];
                        // This branch only sees bindings with a non-empty IP, because empty-IP
                        // ones went to portBindings. For "X:8080:" with X an address, the URL uses
                        // X's DNS name and port 8080.
                        string port = hostnameBindings[0].Split(':')[1];
                        workingURL = protocol + System.Net.Dns.GetHostEntry(hostname).HostName + ":" + port + "/";
                        found = true;
                    }
                    else  // if no bindings exist
                    {
                        // Reached only when no binding ends with ":", so every binding carries a
                        // host name. A later binding that also matches replaces the URL, except
                        // that the IP test below ends the loop.
                        for (int i = 0; i < serverBindings.Length; i++)
                        {
                            // check if the host uses the /* binding
                            string bIP = serverBindings[i].Split(':')[0];
                            string bPort = serverBindings[i].Split(':')[1];
                            string bHostname = serverBindings[i].Split(':')[2];

                            // get all IP addresses for this local server/host
                            IPHostEntry ownHostEntry = System.Net.Dns.GetHostEntry(ownIP);

                            // if a hostname is defined
                            if (bHostname != "")
                            {
                                IPHostEntry hostEntry;
                                try
                                {
                                    hostEntry = System.Net.Dns.GetHostEntry(bHostname);
                                }
                                catch (Exception) // if the host could not be resolved
                                {
                                    // A host name that does not resolve skips the whole binding,
                                    // including the IP comparison further down.
                                    continue; // do nothing special
                                }

                                // if the ip for the hostname was defined in the bindings
                                if (bIP != "")
                                {
                                    // check if the host has at least one IP which matches the bindings
                                    IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry(bIP);
                                    // break only leaves the inner loop, so the outer address loop
                                    // keeps running and may set the same URL again.
                                    for (int v = 0; v < hostEntry.AddressList.Length; v++)
                                    {
                                        for (int u = 0; u < ipHostEntry.AddressList.Length; u++)
                                        {
                                            if (hostEntry.AddressList[v].Equals(ipHostEntry.AddressList[u]))
                                            {
                                                // An empty port part gives a URL without ":port", so
                                                // the scheme's default port applies.
                                                if (bPort != "")
                                                {
                                                    workingURL = protocol + bHostname + ":" + bPort + "/";
                                                }
                                                else
                                                {
                                                    workingURL = protocol + bHostname + "/";
                                                }
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // check if the host has at least one IP which matches one of those that
                                    // resolve as the local host
                                    for (int v = 0; v < hostEntry.AddressList.Length; v++)
                                    {
                                        // With no IP in the binding, the host name counts if any
                                        // of its addresses is one of this server's addresses.
                                        for (int u = 0; u < ownHostEntry.AddressList.Length; u++)
                                        {
                                            if (hostEntry.AddressList[v].Equals(ownHostEntry.AddressList[u]))
                                            {
                                                if (bPort != "")
                                                {
                                                    workingURL = protocol + bHostname + ":" + bPort + "/";
                                                }
                                                else
                                                {
                                                    workingURL = protocol + bHostname + "/";
                                                }
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // the same as above. but for the case that a IP, not a host name is defined
                            if (ownHostEntry.AddressList.Length > 0 && ownHostEntry.AddressList[0].ToString().Equals(bIP))
                            {
                                workingURL = protocol + bHostname + ":" + bPort + "/";
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }

            // if still nothing found
            if (!found && serverBindings.Length > 0)
            {
                string bIP = serverBindings[0].Split(':')[0];
                string bPort = serverBindings[0].Split(':')[1];
                string bHostname = serverBindings[0].Split(':')[2];


                // Preference order is host name, then IP, then ownIP.
                string ipOrHost = (bHostname != "" ? bHostname : (bIP != "" ? bIP : ownIP));
                string port = (bPort != "" ? ":" + bPort : "");
                workingURL = protocol + ipOrHost + port + "/";
                found = true;
            }

            // found can only still be false when serverBindings was empty.
            if (!found)
                return "";

            return workingURL;
        }



        #endregion Microsoft IIS6

        /// <summary>
        /// BeginUpdate and EndUpdate stop repainting while the version-specific reader refills the
        /// tree. For versions other than IIS 6 and 7.5 the tree is left as it was.
        /// </summary>
        private void IISReadIISSites()
        {
            tvIISDirectories.BeginUpdate();

            switch (iisVersion)
            {
                case IISVersion.IIS6:
                    IIS6ReadIISSites();
                    break;
                case IISVersion.IIS75:
                    IIS75ReadIISSites();
                    break;
            }

            tvIISDirectories.EndUpdate();
            tvIISDirectories.ExpandAll();
        }

        private void IISRemoveExtension()
        {
            switch (iisVersion)
            {
                case IISVersion.IIS6:
                    {
                        IIS6RemoveExtension();
                        break;
                    }
                case IISVersion.IIS75:
                    {
                        IIS75RemoveExtension();
                        break;
                    }
                default:
                    break;
            }
        }

        private void IISAllowExtension()
        {
            switch (iisVersion)
            {
                case IISVersion.IIS6:
                    {
                        IIS6AllowExtension();
                        break;
                    }
                case IISVersion.IIS75:
                    {
                        IIS75AllowExtension();
                        break;
                    }
                default:
                    break;
            }
        }

        private void IISDisallowExtension()
        {
            switch (iisVersion)
            {
                case IISVersion.IIS6:
                    {
                        IIS6DisallowExtension();
                        break;
                    }
                case IISVersion.IIS75:
                    {
                        IIS75DisallowExtension();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// IIS 7 is named only to fall through to false, the same as unknown versions.
        /// </summary>
        private bool IISGetIsExtensionAllowed()
        {
            switch (iisVersion)
            {
                case IISVersion.IIS6:
                    {
                        return IIS6GetIsExtensionAllowed();
                    }
                case IISVersion.IIS75:
                    {
                        return IIS75GetIsExtensionAllowed();
                    }
                case IISVersion.IIS7:
                default:
                    {
                        return false;
                    }
            }
        }


        /// <summary>
        /// The selected site node's Name is used as the IIS 7.5 site name. When useAppHost is
        /// false, the handler change goes to the site's own web configuration at "/". Otherwise it
        /// goes to the handlers section of applicationHost under the site's location. Nothing is
        /// saved until CommitChanges.
        /// </summary>
        private void cbIISEnableForRoot_CheckedChanged_IIS75(object sender, EventArgs e)
        {
            string NodeName = tvIISDirectories.SelectedNode.Name;
            string Site = NodeName;

            ServerManager manager = GetIIS7ServerManager();
            if (!useAppHost)
            {
                Configuration config = manager.GetWebConfiguration(Site, "/");

                if (cbIISEnableForRoot.Checked)
                {
                    EnsureSolbetecExtensionEnabled(config, true);
                }
                else
                {
                    RemoveSolbetecExtension(config);
                }
            }
            else
            {
                Configuration appHostConfig = manager.GetApplicationHostConfiguration();
                ConfigurationSection handlersSection = appHostConfig.GetSection("system.webServer/handlers", Site);
                if (cbIISEnableForRoot.Checked)
                {
                    EnsureSolbetecExtensionEnabled(handlersSection, true);
                }
                else
                {
                    RemoveSolbetecExtension(handlersSection);
                }
            }

            manager.CommitChanges();

            // Reloading replaces every tree node, so the selection is found again by its Name key
            // rather than kept as a node reference.
            IISReadIISSites();
            tvIISDirectories.ExpandAll();

            // Setting SelectedNode raises AfterSelect. That handler sets the checkbox with
            // IISLoadingSite raised, so this handler does not run again.
            tvIISDirectories.SelectedNode = tvIISDirectories.Nodes[NodeName];
        }

        /// <summary>
        /// Works only on site nodes, whose Name is the site's metabase path. The icons are updated
        /// in place instead of reloading the tree, because the icons are what AfterSelect later
        /// reads to set the checkbox. Then the wildcard script map is added to or removed from the
        /// site's ROOT entry.
        /// </summary>
        private void cbIISEnableForRoot_CheckedChanged_IIS6(object sender, EventArgs e)
        {
            if (tvIISDirectories.SelectedNode.Level > 0)
                return;

            DirectoryEntry siteRoot = new DirectoryEntry(tvIISDirectories.SelectedNode.Name + "/ROOT");
            if (cbIISEnableForRoot.Checked)
            {
                // Site-Node
                tvIISDirectories.SelectedNode.ImageIndex = cbIISEnableModule.Checked ? (int)IISNodeType.type_iis_Activated : (int)IISNodeType.type_iis_WGActivated_Extension_Disabled;
                tvIISDirectories.SelectedNode.SelectedImageIndex = tvIISDirectories.SelectedNode.ImageIndex;
                // Virtual Dir Nodes
                foreach (TreeNode node in tvIISDirectories.SelectedNode.Nodes)
                {
                    // Only the plain and no-web virtual directory icons are swapped for their
                    // activated versions. Any other icon is left as it is.
                    if (node.ImageIndex == (int)IISNodeType.type_iis_VirtualDirectory)
                        node.ImageIndex = (int)IISNodeType.type_iis_VirtualDirectory_WGActiviated;
                    if (node.ImageIndex == (int)IISNodeType.type_iis_VirtualDirectory_NoWeb)
                        node.ImageIndex = (int)IISNodeType.type_iis_VirtualDirectory_NoWeb_WGActiviated;
                    node.SelectedImageIndex = node.ImageIndex;
                }

                ScriptMapsEntries entries = new ScriptMapsEntries(siteRoot);
                entries.AddEntry(IISGetSolbetecWebGateway2012ScriptMapsEntry());
                siteRoot.Close();
            }
            else
            {
                // Site-Node
                tvIISDirectories.SelectedNode.ImageIndex = (int)IISNodeType.type_iis_Site;
                tvIISDirectories.SelectedNode.SelectedImageIndex = tvIISDirectories.SelectedNode.ImageIndex;
                // Virtual Dir Nodes
                foreach (TreeNode node in tvIISDirectories.SelectedNode.Nodes)
                {
                    if (node.ImageIndex == (int)IISNodeType.type_iis_VirtualDirectory_WGActiviated)
                        node.ImageIndex = (int)IISNodeType.type_iis_VirtualDirectory;
                    if (node.ImageIndex == (int)IISNodeType.type_iis_VirtualDirectory_NoWeb_WGActiviated)
                        node.ImageIndex = (int)IISNodeType.type_iis_VirtualDirectory_NoWeb;
                    node.SelectedImageIndex = node.ImageIndex;
                }

                ScriptMapsEntries entries = new ScriptMapsEntries(siteRoot);
                entries.RemoveEntry(IISGetSolbetecWebGateway2012ScriptMapsEntry());
                siteRoot.Close();
            }

            // The early return guarantees level 0 here, so both controls always end up enabled.
            tbIISWebGatewayVirtualDir.Enabled = tvIISDirectories.SelectedNode.Level == 0;
            btIISVirtualDirAdd.Enabled = tvIISDirectories.SelectedNode.Level == 0;
        }

        private void cbIISEnableForRoot_CheckedChanged(object sender, EventArgs e)
        {
            // IISLoadingSite is raised while AfterSelect sets Checked from the node icon. This
            // guard keeps a selection change from writing configuration.
            if (!connected)
                return;

            if (IISLoadingSite)
                return;

            switch (iisVersion)
            {
                case IISVersion.IIS6:
                    {
                        cbIISEnableForRoot_CheckedChanged_IIS6(sender, e);
                        break;
                    }
                case IISVersion.IIS75:
                    {
                        cbIISEnableForRoot_CheckedChanged_IIS75(sender, e);
                        break;
                    }
                default:
                    break;
            }
        }


        /// <summary>
        /// Reads the site's sslFlags under the access section and keeps only the site's web
        /// bindings, logging each one. When the Ssl bit is set it prefers https bindings, otherwise
        /// http ones, and falls back to all web bindings if none have that protocol. If the site
        /// has no web bindings, bindings[0] throws, and AfterSelect catches that and shows a
        /// relative URL instead.
        /// </summary>
        private string GetIIS75SiteBinding(string siteName)
        {
            ServerManager manager = GetIIS7ServerManager();
            Configuration appConfig = manager.GetApplicationHostConfiguration();
            ConfigurationElement siteElement = manager.Sites[siteName];

            ConfigurationSection rootSection = appConfig.GetSection("system.webServer/security/access", siteName);

            // The flags value is masked with the Ssl bit, so other bits in sslFlags do not change
            // the choice.
            bool useSSL = ((int)rootSection["sslFlags"] & (int)SslFlags.Ssl) == (int)SslFlags.Ssl;

            ConfigurationElement bindingsElement = siteElement.GetChildElement("bindings");

            List<IISSiteBinding> bindings = new List<IISSiteBinding>();
            foreach (ConfigurationElement bindingElement in bindingsElement.GetCollection())
            {
                IISSiteBinding b = new IISSiteBinding(bindingElement["protocol"].ToString(), bindingElement["bindingInformation"].ToString());
                if (b.isWebBinding())
                {
                    bindings.Add(b);
                }
                wl(1, "Binding: " + bindingElement["protocol"] + " -- " + bindingElement["bindingInformation"]);
                wl(1, "Binding: " + b.toURL("localhost"));
            }

            string ownIP = "";
            if (host == ".")
            {
                ownIP = "127.0.0.1";
            }
            else
            {
                ownIP = host;
            }
            List<IISSiteBinding> protocolBindings = new List<IISSiteBinding>();
            foreach (IISSiteBinding b in bindings)
            {
                if (useSSL)
                {
                    if (b.Protocol == "https")
                    {
                        protocolBindings.Add(b);
                    }
                }
                else
                {
                    if (b.Protocol == "http")
                    {
                        protocolBindings.Add(b);
                    }
                }
            }
            if (protocolBindings.Count > 0)
            {
                bindings = protocolBindings;
            }

            // Only the first remaining binding is used, rendered with ownIP as the address.
            return bindings[0].toURL(ownIP);
        }

        /// <summary>
        /// siteName is the site's metabase path. The SSL flags come from its ROOT child, and both
        /// entries are closed before any DNS work. Only one binding list is tried: secure bindings
        /// when SSL is required, server bindings otherwise. There is no fallback to the other list.
        /// </summary>
        private string GetIIS6SiteBinding(string siteName)
        {
            string workingURL = "";

            DirectoryEntry site = new DirectoryEntry(siteName);
            string[] serverBindings = Conversion.ObjectMultiSZToStringArray(site.Properties["ServerBindings"].Value);
            string[] secureBindings = Conversion.ObjectMultiSZToStringArray(site.Properties["SecureBindings"].Value);

            DirectoryEntry siteRootEntry = site.Children.Find("ROOT", "");
            int flags = (int)siteRootEntry.Properties["AccessSSLFlags"].Value;
            siteRootEntry.Close();
            site.Close();

            bool useSSL = (flags & (int)SslFlags.Ssl) == (int)SslFlags.Ssl;

            if (useSSL)
            {
                // try SSL first
                workingURL = getWorkingURLForBindings(secureBindings, true);
            }
            else
            {
                // next no SSL
                workingURL = getWorkingURLForBindings(serverBindings, false);
            }

            return workingURL;
        }

        /// <summary>
        /// Level 1 nodes are gateway virtual directories: the panel shows their module and status
        /// URLs and offers deletion. Level 0 nodes are sites: the checkbox is loaded from the icon
        /// and adding is offered. Deeper nodes only make the link labels visible. IISLoadingSite is
        /// raised around every programmatic checkbox change.
        /// </summary>
        private void tvIISDirectories_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (!connected)
                return;

            if (IISLoadingSite)
                return;

            if (e.Node.Level == 1)
            {
                IISLoadingSite = true;
                // The checkbox is cleared and disabled for virtual directories, with
                // IISLoadingSite raised so no configuration is removed.
                cbIISEnableForRoot.Enabled = false;
                cbIISEnableForRoot.Checked = false;
                tbIISWebGatewayVirtualDir.Text = e.Node.Text;
                tbIISWebGatewayVirtualDir.Enabled = true;
                // The text box is made read-only with the node's text, because the delete button
                // only acts when the two still match.
                tbIISWebGatewayVirtualDir.ReadOnly = true;
                btIISVirtualDirAdd.Enabled = false;
                btIISVirtualDirDelete.Enabled = true;
                tbHelp.Text = "To delete this Solbetec Web Gateway 2012 virtual directory, use the \"Delete\"-button on the right side.";
                panelIIS.Show();
                IISLoadingSite = false;

                bool workingBinding = true;
                string workingURL = "";
                try
                {
                    // The parent node's Name is the site key: the metabase path on IIS 6 and the
                    // site name on IIS 7.5.
                    switch (iisVersion)
                    {
                        case IISVersion.IIS6:
                            {
                                workingURL = GetIIS6SiteBinding(tvIISDirectories.SelectedNode.Parent.Name);
                                break;
                            }
                        case IISVersion.IIS75:
                            {
                                workingURL = GetIIS75SiteBinding(tvIISDirectories.SelectedNode.Parent.Name);
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);

                    // nothing was found
                    workingBinding = false;
                }

                // For example, the directory "wg" gives "wg/DranolinWebGateway.dll". Its status
                // page is the same URL with "?STATUS" appended.
                string address = e.Node.Text + "/DranolinWebGateway.dll";

                // and update Link
                if (workingBinding)
                {
                    lbIISWebSyncClientLinkStatus.Text = "The URL of the WebSyncClient module of this Virtual Directory is:";
                    llIIsWebSyncClientLink.Text = workingURL + address;

                    lbIISWebSyncClientLinkStatus2.Text = "The URL of the status page is:";
                    llIIsWebSyncClientLink2.Text = workingURL + address + "?STATUS";
                }
                else
                {
                    lbIISWebSyncClientLinkStatus.Text = "The relative URL of the WebSyncClient module of this Virtual Directory is:";
                    llIIsWebSyncClientLink.Text = "/" + address;

                    lbIISWebSyncClientLinkStatus2.Text = "The relative URL of the status page is:";
                    llIIsWebSyncClientLink2.Text = "/" + address + "?STATUS";
                }
                lbIISWebSyncClientLinkStatus.Visible = llIIsWebSyncClientLink.Visible = lbIISWebSyncClientLinkStatus2.Visible = llIIsWebSyncClientLink2.Visible = true;

            }
            else if (e.Node.Level == 0)
            {
                IISLoadingSite = true;
                cbIISEnableForRoot.Enabled = true;
                // The node icon is the only record of site-wide activation, so both activated
                // icons count as checked.
                cbIISEnableForRoot.Checked = e.Node.ImageIndex == (int)IISNodeType.type_iis_Activated || e.Node.ImageIndex == (int)IISNodeType.type_iis_WGActivated_Extension_Disabled;
                tbHelp.Text = "";
                if (!cbIISEnableForRoot.Checked)
                {
                    tbHelp.Text = "To add Solbetec Web Gateway 2012 virtual directories for a \"per-child\"-mapping, use the controls on the right side." + "\r\n" +
                        "Having single Virtual Directories defined brings the advantage of restricting the Solbetec Web Gateway to parts of the site only." + "\r\n" +
                        "However, a \"whole-site\"-mapping forwards incoming requests for the whole site.";
                }
                if (cbIISEnableForRoot.Checked)
                {
                    tbHelp.Text = "To enable the Solbetec Web Gateway 2012 script mapping on a \"per-child\" basis, the global Solbetec Web Gateway 2012 script mapping has to be disabled." + "\r\n" +
                        "However, a \"Virtual Web Gateway Directory\" can still be added to enable access to the module-dll which is required for accessing the status page.";
                }
                // These assignments run in order, so the disabled-module message replaces either
                // help text set above.
                if (!cbIISEnableModule.Checked)
                {
                    tbHelp.Text = "Solbetec Web Gateway 2012 IIS Extension is disabled!" + "\r\n";
                }

                tbIISWebGatewayVirtualDir.Text = "";
                tbIISWebGatewayVirtualDir.ReadOnly = false;
                tbIISWebGatewayVirtualDir.Enabled = true;
                btIISVirtualDirAdd.Enabled = true;
                btIISVirtualDirDelete.Enabled = false;
                lbIISWebSyncClientLinkStatus.Visible = true;
                // Only the first label stays visible, and its text says that no virtual directory
                // is selected.
                llIIsWebSyncClientLink.Visible = llIIsWebSyncClientLink2.Visible = false;
                lbIISWebSyncClientLinkStatus.Text = "The URL of the WebSyncClient module of this Virtual Directory is:\nNo Virtual Web Gateway Directory selected.";
                lbIISWebSyncClientLinkStatus2.Text = "";
                panelIIS.Show();
                IISLoadingSite = false;
            }
            else
            {
                lbIISWebSyncClientLinkStatus.Visible = llIIsWebSyncClientLink.Visible = lbIISWebSyncClientLinkStatus2.Visible = llIIsWebSyncClientLink2.Visible = true;
            }
        }

        /// <summary>
        /// Finds the site's root application (path "/") and, inside it, the virtual directory whose
        /// path without its leading "/" equals virtualDir. The comparison is case-sensitive. After
        /// the user confirms, the directory is removed. When useAppHost is set, its applicationHost
        /// location path "site/dir" is removed too, so handler settings written there go with it.
        /// Changes are then committed and the tree is reloaded.
        /// </summary>
        private void DeleteVirtualDirectoryIIS75(string siteName, string virtualDir)
        {
            ServerManager manager = GetIIS7ServerManager();

            ConfigurationElement siteElement = manager.Sites[siteName];
            ConfigurationElementCollection apps = siteElement.GetCollection();
            ConfigurationElement appElement = null;
            ConfigurationElementCollection virtDirCol = null;
            ConfigurationElement delVirtDir = null;

            foreach (ConfigurationElement app in apps)
            {
                wl(1, "AppPath: " + app["path"]);
                wl(1, "AppPool: " + app["applicationPool"]);

                if ((string)app["path"] == "/")
                {
                    appElement = app;
                    virtDirCol = appElement.GetCollection();
                    foreach (ConfigurationElement virtDir in virtDirCol)
                    {
                        string path = (string)virtDir["path"];
                        wl(2, "VirtualDirPath: " + path);
                        wl(2, "VDPhysicalPath: " + virtDir["physicalPath"]);
                        // "/wg" becomes "wg". The root "/" becomes "", which never equals a
                        // non-empty name.
                        string currentVirtualDir = path.Substring(1);
                        if (string.Compare(currentVirtualDir, virtualDir) == 0)
                        {
                            delVirtDir = virtDir;
                            break;
                        }
                    }
                    // Only the root application is searched, so virtual directories under other
                    // applications are not found.
                    break;
                }
            }

            if (delVirtDir != null)
            {

                if (MessageBox.Show("The IIS Virtual Directory entry \"" + delVirtDir["path"] + "\" will now be deleted from the site \"" + siteName + "\"", "Deleting IIS Virtual Directory", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    virtDirCol.Remove(delVirtDir);
                    if (useAppHost)
                    {
                        Configuration appHostConfig = manager.GetApplicationHostConfiguration();
                        appHostConfig.RemoveLocationPath(siteName + "/" + virtualDir);
                    }

                    manager.CommitChanges();
                    setStatusOK("The virtual directory \"" + virtualDir + "\" has been removed from \"" + siteName + "\".");
                    IISReadIISSites();
                    tvIISDirectories.ExpandAll();
                }
            }
            else
            {
                setStatusError("The virtual directory \"" + virtualDir + "\" was not found in the site \"" + siteName + "\".");
            }
        }

        /// <summary>
        /// Binds to the directory under the site's ROOT in the metabase. DeleteTree removes the
        /// entry together with its children, and only after the user confirms. The tree is reloaded
        /// even when the dialog is cancelled.
        /// </summary>
        private void DeleteVirtualDirectoryIIS6(string siteName, string virtualDir)
        {
            DirectoryEntry virtualDirEntry = new DirectoryEntry(siteName + "/ROOT/" + virtualDir);
            bool deleted = false;
            if (MessageBox.Show("The IIS Virtual Directory entry \"" + virtualDirEntry.Name + "\" will now be deleted from the site \"" + siteName + "\"", "Deleting IIS Virtual Directory", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                virtualDirEntry.DeleteTree();
                deleted = true;
            }
            virtualDirEntry.Close();

            if (deleted)
                setStatusOK("\"" + virtualDir + "\" has been removed from \"" + siteName + "\"");
            IISReadIISSites();
        }

        private void btnIISVirtualDirDelete_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;

            // Deletion needs a level 1 node whose text still matches the read-only text box that
            // AfterSelect filled.
            if (tvIISDirectories.SelectedNode.Level == 1 && tbIISWebGatewayVirtualDir.Text == tvIISDirectories.SelectedNode.Text)
            {
                // The node Name is passed as the site name here: the metabase path on IIS 6, the
                // site name on IIS 7.5.
                string siteName = tvIISDirectories.SelectedNode.Parent.Name;
                string virtualDir = tvIISDirectories.SelectedNode.Text;

                switch (iisVersion)
                {
                    case IISVersion.IIS6:
                        {
                            DeleteVirtualDirectoryIIS6(siteName, virtualDir);
                            break;
                        }
                    case IISVersion.IIS75:
                        {
                            DeleteVirtualDirectoryIIS75(siteName, virtualDir);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Rejects names containing "\" or "/" and then scans the site's root application for
        /// clashes. The root virtual directory's physical folders are compared without regard to
        /// case, and other virtual directories with regard to case. Every name found is collected
        /// for the help text. After confirmation, a virtual directory pointing at the gateway's
        /// physical folder is added and committed, its handler is configured and committed again,
        /// and the new node is selected after the reload.
        /// </summary>
        private void btnIISVirtualDirAdd_Click_IIS75(object sender, EventArgs e)
        {
            // Only surrounding spaces are trimmed. An empty name matches the root directory's ""
            // and is reported as existing.
            string addVirtualDir = tbIISWebGatewayVirtualDir.Text.Trim();
            if (addVirtualDir.Contains("\\") || addVirtualDir.Contains("/"))
            {
                setStatusError("The virtual directory name contains invalid letters.");
                return;
            }

            bool exists = false;
            List<string> entries = new List<string>();
            string NodeName = tvIISDirectories.SelectedNode.Name;
            string Site = NodeName;

            ServerManager manager = GetIIS7ServerManager();

            ConfigurationElement siteElement = manager.Sites[Site];
            ConfigurationElementCollection apps = siteElement.GetCollection();
            ConfigurationElement appElement = null;
            ConfigurationElementCollection virtDirCol = null;

            foreach (ConfigurationElement app in apps)
            {
                wl(1, "AppPath: " + app["path"]);
                wl(1, "AppPool: " + app["applicationPool"]);

                if ((string)app["path"] == "/")
                {
                    appElement = app;
                    virtDirCol = appElement.GetCollection();
                    foreach (ConfigurationElement virtDir in virtDirCol)
                    {
                        string path = (string)virtDir["path"];
                        wl(2, "VirtualDirPath: " + path);
                        wl(2, "VDPhysicalPath: " + virtDir["physicalPath"]);
                        string currentVirtualDir = path.Substring(1);
                        if (string.Compare(currentVirtualDir, addVirtualDir) == 0)
                        {
                            exists = true;
                        }

                        if (path == "/")
                        {
                            // add all directories from the physical path of the root virtual dir

                            string rootPhysicalPath = (string)virtDir["physicalPath"];
                            // Environment variables are expanded with this machine's values, and
                            // transformToRemote then converts the path before its folders are
                            // listed.
                            string rootPhysExpandedRemote = transformToRemote(Environment.ExpandEnvironmentVariables(rootPhysicalPath));
                            DirectoryInfo rootInfo = new DirectoryInfo(rootPhysExpandedRemote);
                            foreach (DirectoryInfo subInfo in rootInfo.GetDirectories())
                            {
                                // A physical folder of the same name counts as a clash even though
                                // it is not a virtual directory.
                                if (string.Compare(subInfo.Name, addVirtualDir, true) == 0)
                                {
                                    exists = true;
                                }
                                entries.Add(subInfo.Name);
                            }
                        }
                        else
                        {
                            // add just the plain virtual dir references

                            entries.Add(currentVirtualDir);
                        }
                    }
                    break;
                }
            }

            if (exists)
            {
                setStatusError("A sub entry with the name \"" + addVirtualDir + "\"  already exists.");
                tbHelp.Text = "A sub entry with the name \"" + addVirtualDir + "\"  already exists in the IIS configuration of the site \"" + tvIISDirectories.SelectedNode.Text + "\"." + "\r\n" +
                    "Existing entries:" + "\r\n" +
                    " - " + string.Join("\r\n - ", entries.ToArray());
            }
            else if (MessageBox.Show("The entry \"" + addVirtualDir + "\" will now be added to \"" + tvIISDirectories.SelectedNode.Text + "\"", "Adding IIS Virtual Directory", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // The new element is added to the root application's directory collection, which
                // was found in the loop above.
                ConfigurationElement addElement = virtDirCol.CreateElement("virtualDirectory");
                addElement["path"] = "/" + addVirtualDir;
                addElement["physicalPath"] = IISGetPhysicalWebgatewayDirectoryPath();
                virtDirCol.Add(addElement);
                manager.CommitChanges();

                // The handler is configured at the new path: in that path's web configuration, or
                // in the applicationHost location "Site/name" when useAppHost is set.
                Configuration config = manager.GetWebConfiguration(Site, (string)addElement["path"]);
                if (!useAppHost)
                {
                    EnsureSolbetecExtensionEnabled(config, false);
                }
                else
                {
                    Configuration appHostConfig = manager.GetApplicationHostConfiguration();
                    ConfigurationSection handlersSection = appHostConfig.GetSection("system.webServer/handlers", Site + (string)addElement["path"]);
                    EnsureSolbetecExtensionEnabled(handlersSection, false);
                }
                manager.CommitChanges();

                IISReadIISSites();
                // Tree keys for virtual directories are "Site/name". Find searches only the site
                // node's direct children, and the node is selected only when exactly one matches.
                string addTreeNodeKey = Site + "/" + addVirtualDir;
                TreeNode[] selNode;
                selNode = tvIISDirectories.Nodes[NodeName].Nodes.Find(addTreeNodeKey, false);
                tvIISDirectories.ExpandAll();
                if (selNode.Length == 1)
                {
                    tvIISDirectories.SelectedNode = selNode[0];
                }
            }
        }
    }
}
