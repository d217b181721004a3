/*
 * Registers and unregisters an ISAPI gateway DLL with IIS on the connected machine, through either
 * the IIS 7 configuration API (Microsoft.Web.Administration) or the IIS 6 metabase reached via
 * System.DirectoryServices. updateIISVersion chooses the branch from the operating system. Each
 * operation then does one of three things: switches the DLL's restriction-list entry on or off,
 * walks sites and virtual directories to find handler or script-map entries whose processor is the
 * DLL, or strips those entries and the virtual directories that point at the DLL's folder. All
 * matching keys on the path built by IISGetLocalWebgatewayExtensionPath, so that string's exact
 * form is state every method shares. IISLoadingConfiguration is raised while IISLoadConfiguration
 * refreshes the checkbox and tree, so the checkbox handler ignores the change events that the
 * refresh itself causes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.Windows.Forms;
using System.IO;
using System.ServiceProcess;
using System.Security.AccessControl;
using Microsoft.Win32;
using Microsoft.Web.Administration;

namespace Solbetec.LDRConfigurator
{
    public partial class WGConfigurator : Solbetec.ValbeFen.ConnectableForm
    {
        /* uninstall functions for IIS 7.5 and IIS 6, called by IISUninstall */

        #region old_uninstall_fns
        private void IIS75Uninstall()
        {
            // The extension is disallowed before the site walk, so handler entries and mapped
            // directories are stripped below with the restriction already changed.
            IISDisallowExtension();

            // One ServerManager and one applicationHost configuration serve the whole walk. Every
            // edit made through them, including RemoveLocationPath on config, is written only by
            // the CommitChanges at the end.
            ServerManager sm = GetIIS7ServerManager();
            Configuration config = sm.GetApplicationHostConfiguration();
            ConfigurationSection confSites = config.GetSection("system.applicationHost/sites");
            ConfigurationElementCollection colSites = confSites.GetCollection();
            // Lowercased once so the per-directory comparisons below ignore case. A physical path
            // must otherwise match exactly: "C:\X\isapi\bin" matches "c:\x\isapi\bin" but not
            // "C:\X\isapi\bin\".
            string wgPhysicalWebgatewayDirectoryPath = IISGetPhysicalWebgatewayDirectoryPath().ToLower();

            foreach (ConfigurationElement site in colSites)
            {
                wl(0, "Site: " + site["name"]);
                string siteName = (string)site["name"];
                ConfigurationElementCollection colApps = site.GetCollection();

                foreach (ConfigurationElement app in colApps)
                {
                    // Removals are collected per application and applied after its directory loop,
                    // because removing from colVirtualDirs while the foreach enumerates it would
                    // break the enumeration.
                    List<ConfigurationElement> toRemove = new List<ConfigurationElement>();
                    wl(1, "AppPath: " + app["path"]);
                    wl(1, "AppPool: " + app["applicationPool"]);

                    ConfigurationElementCollection colVirtualDirs = app.GetCollection();

                    foreach (ConfigurationElement VirtualDir in colVirtualDirs)
                    {
                        wl(2, "VirtualDirPath: " + VirtualDir["path"]);
                        // Builds the site-relative URL of the directory. App "/app" with directory
                        // "/sub" gives "/app/sub", app "/app" with "/" gives "/app", and app "/"
                        // with "/" gives "//", which trims to empty and so becomes "/".
                        string vdPath = "/" + ((string)app["path"] + (string)VirtualDir["path"]).Trim('/');
                        wl(2, "VDPhysicalPath: " + VirtualDir["physicalPath"]);
                        string vdPhysicalPath = (string)VirtualDir["physicalPath"];

                        bool rootModuleEnabled;
                        // useAppHost chooses where the handler section is read: the web
                        // configuration of the directory, or the applicationHost section scoped by
                        // a location path of site name plus URL, e.g. "Site1/app".
                        if (!useAppHost)
                            rootModuleEnabled = CheckSolbetecExtensionEnabled(sm.GetWebConfiguration(siteName, vdPath));
                        else
                        {
                            Configuration conf = sm.GetApplicationHostConfiguration();
                            rootModuleEnabled = CheckSolbetecExtensionEnabled(conf.GetSection("system.webServer/handlers",
                                siteName + vdPath));
                        }

                        // An application's root (the site root for "/") is never removed, because
                        // that would remove the application or site itself. Only the gateway
                        // handler entries are stripped from it.
                        if ((string)VirtualDir["path"] == "/")
                        {
                            // The root is special.

                            if (rootModuleEnabled)
                            {
                                // In appHost mode the entries are removed from the handlers
                                // section scoped to the site name alone.
                                if (!useAppHost)
                                    RemoveSolbetecExtension(sm.GetWebConfiguration(siteName, vdPath));
                                else
                                    RemoveSolbetecExtension(sm.GetApplicationHostConfiguration().GetSection("system.webServer/handlers",
                                        siteName));
                            }
                        }
                        else
                        {
                            // This virtual directory is not the root of the site/application.

                            if (useAppHost && vdPhysicalPath.ToLower() == wgPhysicalWebgatewayDirectoryPath) // Clean the configuration overridden lines from the apphost
                                config.RemoveLocationPath(siteName + vdPath);

                            // A non-root directory whose physical path is the gateway folder is
                            // queued for removal in both modes. In appHost mode its location block
                            // was also dropped from config just above.
                            if (vdPhysicalPath.ToLower() == wgPhysicalWebgatewayDirectoryPath)
                            {
                                // The webgateway needs to be uninstalled in all virtual directories mapped to the webgateway.

                                toRemove.Add(VirtualDir);
                            }
                        }

                        wl(2, "Solbetec Extension Enabled: " + (rootModuleEnabled ? "true" : "false"));
                    }

                    // Safe to modify colVirtualDirs here, since its enumeration has finished.
                    foreach(ConfigurationElement vd in toRemove)
                    {
                        // Remove any application virtual directories mapped to the webgateway from deployed IIS.

                        colVirtualDirs.Remove(vd);
                    }
                }
            }

            // Nothing edited above reaches IIS until this call.
            sm.CommitChanges();
        }

        private void IIS6Uninstall()
        {
            // As in the IIS 7.5 path, the extension is disallowed before any site is examined.
            IISDisallowExtension();


            // The metabase root entry is held for the whole method and closed at its end.
            DirectoryEntry root = IISGetMetabaseRootEntry();
            Solbetec.Configurator.IIS6.MetaBase.Searcher searcher;
            // Finds entries with KeyType IIsWebServer at depth One below the root; each found
            // entry is handled as a web site below.
            searcher = new Solbetec.Configurator.IIS6.MetaBase.Searcher(root, "KeyType",
                "IIsWebServer", Solbetec.Configurator.IIS6.MetaBase.Searcher.SearchDepth.One);
            searcher.Search();
            string webgatewayLocalFullpath = IISGetLocalWebgatewayExtensionPath();
            // The DLL's folder (the isapi\bin directory), used to match virtual directories by
            // physical path.
            string webgatewayDirectoryFullpath = Path.GetDirectoryName(webgatewayLocalFullpath);

            foreach (DirectoryEntry webServer in searcher.foundEntries)
            {
                string serverName = (string)webServer.Properties["ServerComment"].Value;

                // The site's content lives under its "ROOT" child, whose script maps and child
                // entries are scanned.
                DirectoryEntry siteRoot = webServer.Children.Find("ROOT", "");

                Solbetec.Configurator.IIS6.MetaBase.IISDirectory iisdir = new Solbetec.Configurator.IIS6.MetaBase.IISDirectory(siteRoot);

                Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntries sme = new Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntries(siteRoot);
                // An index loop is used because entries are removed in place. j-- makes the next
                // pass look at slot j again, which holds the following entry once the removed one
                // is gone, so two adjacent matches are both removed.
                for (int j = 0; j < sme.Count; j++)
                {
                    Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntry e = sme[j];
                    // Surrounding quotes are stripped. A value that still contains a quote
                    // afterwards is not a plain file path and is left alone.
                    string scriptProcessor = e.ScriptProcessor.Trim(new char[] { '"' });
                    if (!scriptProcessor.Contains("\""))
                    {
                        try
                        {
                            // Resolves relative or dotted forms before the comparison. If
                            // GetFullPath throws, the trimmed string is compared as it is.
                            scriptProcessor = Path.GetFullPath(scriptProcessor);
                        }
                        catch
                        {
                        }
                        // Compared ignoring case against the full DLL path.
                        if (String.Compare(scriptProcessor, webgatewayLocalFullpath, true) == 0)
                        {
                            sme.RemoveEntry(sme[j]);
                            j--;
                        }
                    }
                }
                // Writes this site root's script-map changes back to the metabase.
                sme.directoryEntry.CommitChanges();


                siteRoot.Close();

                // iterate over the sites
                List<string> virtualDirectoriesToDrop = new List<string>();
                // Only IIsWebVirtualDir children are considered. Their ADSI paths are collected
                // first and deleted after the loop, so the enumeration is not changed while it
                // runs.
                foreach (Solbetec.Configurator.IIS6.MetaBase.IISDirectory child in iisdir)
                {
                    // remove the DRANOLIN webgateway mapped virtual directories

                    if (child.keyType != Solbetec.Configurator.IIS6.MetaBase.KeyTypeEnum.IIsWebVirtualDir)
                        continue;

                    string vdpath = (string)child.directoryEntry.Properties["Path"].Value;
                    // This call has no try/catch, so a null or malformed Path value throws out of
                    // the method and leaves any later sites untouched.
                    string vdfullpath = Path.GetFullPath(vdpath);
                    // Only the folder itself matches, ignoring case; a virtual directory pointing
                    // at a subfolder of isapi\bin is kept.
                    if (String.Compare(vdfullpath, webgatewayDirectoryFullpath, true) == 0)
                    {
                        virtualDirectoriesToDrop.Add(child.directoryEntry.Path);
                    }
                }
                foreach (string vdName in virtualDirectoriesToDrop)
                {
                    // Each queued ADSI path is opened again, and DeleteTree removes the virtual
                    // directory together with everything below it.
                    DirectoryEntry vdEntry = new DirectoryEntry(vdName);
                    vdEntry.DeleteTree();
                    vdEntry.Close();
                }
            }

            root.Close();
        }
        #endregion

        /* module functions */

        #region module_functions
        private void IISUninstall()
        {
            // we can modify ourselves only

            updateIISVersion();

            // updateIISVersion sets only IIS6 or IIS75, so every call reaches one of these two
            // branches.
            switch (iisVersion)
            {
                case IISVersion.IIS6:
                    IIS6Uninstall();
                    break;

                case IISVersion.IIS75:
                    IIS75Uninstall();
                    break;
            }
        }

        private void updateIISVersion()
        {
            OS.PlatformInfo osp = OS.GetOperatingSystem();
            // Server 2008, 2008 R2 and 2012 take the IIS 7.5 path. Every other platform value
            // falls through to IIS 6.
            if (osp == OS.PlatformInfo.Win2K8R2 || osp == OS.PlatformInfo.Win2K8 || osp == OS.PlatformInfo.Win2K12)
            {
                iisVersion = IISVersion.IIS75;
                return;
            }

            iisVersion = IISVersion.IIS6;
        }

        private void cbIISEnableModule_CheckedChanged(object sender, EventArgs e)
        {
            // Events are ignored while disconnected, and while IISLoadConfiguration sets the
            // checkbox itself, so a refresh neither flips the extension nor marks the
            // configuration changed.
            if (!connected)
                return;

            if (IISLoadingConfiguration)
                return;

            // block if IIS configuration is available but it will result in collision with debug config dir (use '-debug' command line option)
            bool useIISConfiguration = false;
            if (useIISConfiguration && !Program.debugging)
            {
                MessageBox.Show("No IIS config&service in debug build unless command line option '-debug' is used.");
                return;
            }

            // The configuration is marked changed before IIS is edited.
            ConfiguratorSetConfigChanged();


            if (cbIISEnableModule.Checked)
                IISAllowExtension();
            else
                IISDisallowExtension();

            // IIS is read again after the change, so the checkbox and tree show what IIS now holds
            // rather than what was clicked.
            IISLoadConfiguration();
        }
        #endregion module_functions

        private void IISApplyConfiguration()
        {
            if (!connected)
                return;
        }

        private void IISLoadConfiguration()
        {
            if (!connected)
                return;

            // Raised before any control is touched and cleared at the end. An exception in between
            // leaves it raised, after which cbIISEnableModule_CheckedChanged ignores every event.
            IISLoadingConfiguration = true;

            updateIISVersion();
            panelIIS.Hide();

            // Setting Checked raises CheckedChanged, which returns early because of the flag
            // above.
            cbIISEnableModule.Checked = IISGetIsExtensionAllowed();
            IISReadIISSites();

            // Used so that reading the switches won't trigger the save changes box.
            IISLoadingConfiguration = false;
        }

        private static void wl(int level, string line)
        {
        }

        private string IISGetLocalWebgatewayExtensionPath()
        {
            // This yields <connected dir>\isapi\bin\DranolinWebGateway.dll. Every exact string match
            // against IIS entries depends on this exact form.
            return IISGetPhysicalWebgatewayDirectoryPath() + @"\DranolinWebGateway.dll";
        }

        /// <summary>
        /// Plain concatenation: a connected directory that ends in a backslash produces "\\" here,
        /// and the exact string matches against IIS entries then stop finding single-backslash
        /// entries.
        /// </summary>
        private string IISGetPhysicalWebgatewayDirectoryPath()
        {
            return getConnectedLocalDirectory() + @"\isapi\bin";
        }

        private void llIIsWebSyncClientLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Only a LinkLabel sender starts a process, using its Text as the target. Any
                // failure to start it is swallowed.
                if (sender.GetType() == typeof(LinkLabel))
                    Process.Start(((LinkLabel)sender).Text);
            }
            catch
            {
            }
        }

        private void IIS75ReadIISSites()
        {
            // The tree is rebuilt from scratch on each call.
            tvIISDirectories.Nodes.Clear();
            panelIIS.Hide();

            ServerManager sm = GetIIS7ServerManager();
            Configuration config = sm.GetApplicationHostConfiguration();
            ConfigurationSection confSites = config.GetSection("system.applicationHost/sites");
            ConfigurationElementCollection colSites = confSites.GetCollection();

            foreach (ConfigurationElement site in colSites)
            {
                wl(0, "Site: " + site["name"]);
                string siteName = (string)site["name"];
                ConfigurationElement siteBindings = site.GetChildElement("bindings");
                // The node key is the site name. The node starts with the plain-site image and is
                // upgraded after the loop if the site root has the gateway handler.
                TreeNode siteNode = tvIISDirectories.Nodes.Add(siteName, siteName, (int)IISNodeType.type_iis_Site, (int)IISNodeType.type_iis_Site);
                bool rootModuleEnabled = false;

                ConfigurationElementCollection colApps = site.GetCollection();

                foreach (ConfigurationElement app in colApps)
                {
                    wl(1, "AppPath: " + app["path"]);
                    wl(1, "AppPool: " + app["applicationPool"]);

                    ConfigurationElementCollection colVirtualDirs = app.GetCollection();

                    foreach (ConfigurationElement vd in colVirtualDirs)
                    {
                        wl(2, "VirtualDirPath: " + vd["path"]);
                        string vdPath = "/" + ((string)app["path"] + (string)vd["path"]).Trim('/');
                        wl(2, "VDPhysicalPath: " + vd["physicalPath"]);

                        // Always reads the directory's web configuration here, whatever useAppHost
                        // is set to.
                        bool isEnabled = CheckSolbetecExtensionEnabled(sm.GetWebConfiguration(siteName, vdPath));

                        if (vdPath == "/")
                        {
                            // this is the site root
                            rootModuleEnabled = isEnabled;
                        }
                        else
                        {
                            if (isEnabled)
                            {
                                int imageIndex = (rootModuleEnabled) ? (int)IISNodeType.type_iis_Activated : (int)IISNodeType.type_iis_Activated;
                                // Child key is site name plus URL; the text drops the leading
                                // slash. For site "Site1" and URL "/app/sub", the key is
                                // "Site1/app/sub" and the text is "app/sub". Only enabled non-root
                                // directories get a node.
                                siteNode.Nodes.Add(siteName + vdPath, vdPath.Substring(1), imageIndex, imageIndex);
                            }
                        }
                        
                        
                        wl(2, "Solbetec Extension Enabled: " + (isEnabled?"true":"false"));
                    }


                }

                // if root module was enabled and (consequently) all child nodes enabled, tell it to the root module node
                if (rootModuleEnabled) {
                    // A site whose root has the handler while the extension checkbox is off gets a
                    // separate image: mapped but not allowed.
                    if (cbIISEnableModule.Checked) {
                        siteNode.ImageIndex = (int)IISNodeType.type_iis_Activated;
                        siteNode.SelectedImageIndex = (int)IISNodeType.type_iis_Activated;
                    } else {
                        siteNode.ImageIndex = (int)IISNodeType.type_iis_WGActivated_Extension_Disabled;
                        siteNode.SelectedImageIndex = (int)IISNodeType.type_iis_WGActivated_Extension_Disabled;
                    }
                }
            }
        }

        /// <summary>
        /// Reads whether comton module is enabled at this (copied, from root) virtual directory.
        /// </summary>
        /// <param name="conf"></param>
        /// <returns></returns>
        private bool CheckSolbetecExtensionEnabled(Configuration conf)
        {
            ConfigurationSection csVirtualDir = conf.GetSection("system.webServer/handlers");
            return CheckSolbetecExtensionEnabled(csVirtualDir);
        }

        /// <summary>
        /// Reads whether comton module is enabled at this (copied, from root) virtual directory.
        /// </summary>
        /// <param name="csVirtualDir"></param>
        /// <returns></returns>
        private bool CheckSolbetecExtensionEnabled(ConfigurationSection csVirtualDir) {

            // accessPolicy must equal 513 exactly. Any other value counts as not enabled, even
            // when the gateway handler is present.
            if ((int)csVirtualDir["accessPolicy"] == 512+1)
            {
                // it matches what we want to see

                string webgatewayPath = IISGetLocalWebgatewayExtensionPath();
                ConfigurationElementCollection cecModules = csVirtualDir.GetCollection();

                DumpModules(cecModules);

                foreach (ConfigurationElement handler in cecModules)
                {
                    string hScriptProcessor = (string)handler["scriptProcessor"];
                    // Exact, case-sensitive string comparison with the full DLL path, unlike the
                    // IIS 6 code, which ignores case.
                    if (hScriptProcessor == webgatewayPath)
                    {
                        // we found the module at the verb "*" and path "*"
                        string hVerb = (string)handler["verb"];
                        string hPath = (string)handler["path"];

                        // Only the catch-all entry counts. A handler with the same processor but
                        // path "*.x" or verb "GET" does not.
                        if (hPath == "*" && hVerb == "*")
                            return true;
                    }
                }
            }

            return false;
        }

        private bool RemoveSolbetecExtension(Configuration conf)
        {
            ConfigurationSection csVirtualDir = conf.GetSection("system.webServer/handlers");
            return RemoveSolbetecExtension(csVirtualDir);
        }

        /// <summary>
        /// Removes comton module from this (copied, from root) virtual directory.
        /// </summary>
        /// <param name="csVirtualDir"></param>
        /// <returns></returns>
        private bool RemoveSolbetecExtension(ConfigurationSection csVirtualDir)
        {
            List<ConfigurationElement> toRemove = new List<ConfigurationElement>();           

            ConfigurationElementCollection cecModules = csVirtualDir.GetCollection();

            foreach (ConfigurationElement handler in cecModules)
            {
                string hScriptProcessor = (string)handler["scriptProcessor"];
                // Every handler whose processor is the DLL is removed, whatever its verb or path.
                // Matches are collected first so the collection is not changed mid-enumeration,
                // and the caller's ServerManager must commit.
                if (hScriptProcessor == IISGetLocalWebgatewayExtensionPath())
                    toRemove.Add(handler);
            }

            foreach (ConfigurationElement handler in toRemove)
                cecModules.Remove(handler);

            return false;
        }

        /// <summary>
        /// Forces enabling the module for all virtual directories, given a web configuration file is passed
        /// and a flag whether the directory is the site root.
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="isRoot"></param>
        private bool EnsureSolbetecExtensionEnabled(Configuration conf, bool isRoot)
        {
            ConfigurationPathCollection pathCollection = conf.GetLocationPaths();

            ConfigurationSectionGroup groupRoot = conf.RootSectionGroup;
            ConfigurationSectionGroup groupAll = conf.GetEffectiveSectionGroup();

            ConfigurationSection csVirtualDir = conf.GetSection("system.webServer/handlers");
            return EnsureSolbetecExtensionEnabled(csVirtualDir, isRoot);
        }

        /// <summary>
        /// Forces enabling the module for all virtual directories, given a virtual directory configuration section is passed
        /// and a flag whether the directory is the site root.
        /// </summary>
        /// <param name="csVirtualDir"></param>
        /// <param name="isRoot"></param>
        private bool EnsureSolbetecExtensionEnabled(ConfigurationSection csVirtualDir, bool isRoot)
        {
            
            string verbNPath = "";
            if (isRoot)
                verbNPath = "/";
            else
                verbNPath = "*/*";
            
            
            ConfigurationElementCollection cecModules  = csVirtualDir.GetCollection();
            string webgatewayPath = IISGetLocalWebgatewayExtensionPath();


            // For a non-root directory the whole handler list is cleared, leaving the gateway as
            // its only handler. The root keeps its existing handlers.
            if (!isRoot)
                cecModules.Clear();

            DumpModules(cecModules);

            
            ConfigurationElement add = cecModules.CreateElement("add");
            add["name"] = "Solbetec WebGateway 2012 (" + verbNPath + ")";
            add["verb"] = "*";      // verbs are ignored
            add["path"] = "*";      // represent the path, which is ignored
            add["modules"] = "IsapiModule";
            add["scriptProcessor"] = webgatewayPath;
            add["resourceType"] = "Unspecified";
            // Inserted at index 0 so it comes before every other handler. IIS takes the first
            // matching handler, so with verb and path "*" the gateway receives all requests. No
            // existing entry is checked for, so two calls on the root leave two entries.
            cecModules.AddAt(0, add);

            return true;
        }

        private void DumpModules(ConfigurationElementCollection cecModules)
        {
            // for module info diagnostic purposes
            
            if (Program.debugging)
            {
                foreach (ConfigurationElement handler in cecModules)
                {
                    wl(1, "name: " + handler["name"]);
                    wl(2, "verb: " + handler["verb"]);
                    wl(2, "path: " + handler["path"]);
                    wl(2, "modules: " + handler["modules"]);
                    wl(2, "scriptProcessor: " + handler["scriptProcessor"]);
                    wl(2, "resourceType: " + handler["resourceType"]);
                }
            }
        }

        private Microsoft.Web.Administration.ServerManager GetIIS7ServerManager()
        {
            // "." means the local machine; any other host opens that server's configuration
            // through OpenRemote. Each call returns a new ServerManager, so edits must be
            // committed through the same instance that made them.
            if (host != ".")
                return ServerManager.OpenRemote(host);
            else
                return new ServerManager();
        }

        private void IIS75RemoveExtension()
        {
            // remove entry for our extension from web gateway list
            ServerManager sm = GetIIS7ServerManager();
            Configuration config = sm.GetApplicationHostConfiguration();

            ConfigurationSection confRestrictionList = config.GetSection("system.webServer/security/isapiCgiRestriction");
            string wgLocalWebgatewayPath = IISGetLocalWebgatewayExtensionPath();

            ConfigurationElementCollection cecRestrictionList = confRestrictionList.GetCollection();
            List<ConfigurationElement> toRemove = new List<ConfigurationElement>();
            // All entries with the exact DLL path are removed, duplicates included; they are
            // collected first and removed after the enumeration.
            foreach (ConfigurationElement restriction in cecRestrictionList)
            {
                if ((string)restriction["path"] == wgLocalWebgatewayPath)
                    toRemove.Add(restriction);
            }
            foreach (ConfigurationElement restriction in toRemove)
                cecRestrictionList.Remove(restriction);
            
            sm.CommitChanges();
        }
        
        /// <summary>
        /// This should be called by the installer after the webgateway layout is complete.
        /// This is to allow the full IIS or IIS ASP.NET installation.  There are few extra
        /// steps needed to make IIS ASP.NET actually link the ISAPI into the virtual
        /// directories.
        /// </summary>
        private void IIS75AllowExtension()
        {
            ServerManager sm = GetIIS7ServerManager();
            Configuration config = sm.GetApplicationHostConfiguration();

            ConfigurationSection confRestrictionList = config.GetSection("system.webServer/security/isapiCgiRestriction");
            string wgLocalWebgatewayPath = IISGetLocalWebgatewayExtensionPath();

            // find our extension and turn it on
            ConfigurationElementCollection cecRestrictionList = confRestrictionList.GetCollection();

            foreach (ConfigurationElement restriction in cecRestrictionList)
            {
                // An existing entry is switched on (an allowed one stays so), so no duplicate is
                // added below.
                if ((string)restriction["path"] == wgLocalWebgatewayPath)
                {
                    // Only the first matching entry is switched on, and the change is committed
                    // right away.
                    restriction["allowed"] = true;
                    sm.CommitChanges();
                    return;
                }
            }

            // not found. Make a new entry
            ConfigurationElementCollection coll = confRestrictionList.GetCollection();
            // A new entry takes the exact DLL path, so later exact comparisons in this class match
            // it.
            ConfigurationElement newentry = coll.CreateElement("add");
            // Only Description is taken from this entry; it fills both groupId and description.
            Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry entry = IISGetSolbetecWebGateway2012RestrictionListAllowedEntry();

            newentry["path"] = wgLocalWebgatewayPath;
            newentry["allowed"] = true;
            newentry["groupId"] = entry.Description;
            newentry["description"] = entry.Description;
            coll.Add(newentry);
            
            sm.CommitChanges();
        }

        private void IIS75DisallowExtension()
        {
            ServerManager sm = GetIIS7ServerManager();
            Configuration config = sm.GetApplicationHostConfiguration();

            ConfigurationSection confRestrictionList = config.GetSection("system.webServer/security/isapiCgiRestriction");
            string wgLocalWebgatewayPath = IISGetLocalWebgatewayExtensionPath();

            ConfigurationElementCollection cecRestrictionList = confRestrictionList.GetCollection();

            foreach (ConfigurationElement restriction in cecRestrictionList)
            {
                // Every allowed entry with the exact path is switched off. When no entry exists,
                // nothing is added and the commit writes no change.
                if ((string)restriction["path"] == wgLocalWebgatewayPath && ((bool)restriction["allowed"]))
                {
                    restriction["allowed"] = false;
                }
            }

            sm.CommitChanges();
        }

        /// <summary>
        /// Returns true when any entry with the exact DLL path is allowed; a missing entry counts
        /// as not allowed.
        /// </summary>
        private bool IIS75GetIsExtensionAllowed()
        {
            ServerManager sm = GetIIS7ServerManager();
            Configuration config = sm.GetApplicationHostConfiguration();

            ConfigurationSection confRestrictionList = config.GetSection("system.webServer/security/isapiCgiRestriction");
            string wgLocalWebgatewayPath = IISGetLocalWebgatewayExtensionPath();

            ConfigurationElementCollection cecRestrictionList = confRestrictionList.GetCollection();

            foreach (ConfigurationElement restriction in cecRestrictionList)
            {
                if ((string)restriction["path"] == wgLocalWebgatewayPath && (bool)restriction["allowed"])
                    return true;
            }

            return false;
            
        }
        

        private void IIS6ReadIISSites()
        {
            tvIISDirectories.Nodes.Clear();
            panelIIS.Hide();

            DirectoryEntry root = IISGetMetabaseRootEntry();
            Solbetec.Configurator.IIS6.MetaBase.Searcher searcher;
            searcher = new Solbetec.Configurator.IIS6.MetaBase.Searcher(root, "KeyType",
                "IIsWebServer", Solbetec.Configurator.IIS6.MetaBase.Searcher.SearchDepth.One);
            searcher.Search();
            string webgatewayLocalFullpath = IISGetLocalWebgatewayExtensionPath();
            string webgatewayDirectoryFullpath = Path.GetDirectoryName(webgatewayLocalFullpath);


            foreach (DirectoryEntry webServer in searcher.foundEntries)
            {
                string serverName = (string)webServer.Properties["ServerComment"].Value;
                bool rootModuleEnabled = false;

                DirectoryEntry siteRoot = webServer.Children.Find("ROOT", "");

                Solbetec.Configurator.IIS6.MetaBase.IISDirectory iisdir = new Solbetec.Configurator.IIS6.MetaBase.IISDirectory(siteRoot);

                Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntries sme = new Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntries(siteRoot);
                // The site root's script maps are scanned without changing them. Any entry whose
                // processor resolves to the DLL, ignoring case, marks the site as mapped.
                for (int j = 0; j < sme.Count; j++)
                {
                    Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntry e = sme[j];
                    string scriptProcessor = e.ScriptProcessor.Trim(new char[] { '"' });
                    if (!scriptProcessor.Contains("\"") )
                    {
                        try
                        {
                            scriptProcessor = Path.GetFullPath(scriptProcessor);
                        }
                        catch
                        {
                        }
                        if (String.Compare(scriptProcessor, webgatewayLocalFullpath, true) == 0)
                        {
                            rootModuleEnabled = true;
                        }
                    }
                    
                }

                

                TreeNode tvNode;

                // The site node's image reflects two facts: whether the root maps the DLL, and
                // whether the extension checkbox is on.
                if (rootModuleEnabled)
                {//Die sichere Welt (Root enabled, all enabled
                 //The secure world
                    if (cbIISEnableModule.Checked)
                    {
                        tvNode = tvIISDirectories.Nodes.Add(webServer.Path, serverName, (int)IISNodeType.type_iis_Activated, (int)IISNodeType.type_iis_Activated);
                    }
                    else
                    {
                        tvNode = tvIISDirectories.Nodes.Add(webServer.Path, serverName, (int)IISNodeType.type_iis_WGActivated_Extension_Disabled, (int)IISNodeType.type_iis_WGActivated_Extension_Disabled);
                    }
                }
                else
                {//The dangerous world.
                    // A site whose root does not map the DLL is still listed, with the plain-site
                    // image; the node key is the site's ADSI path.
                    tvNode = tvIISDirectories.Nodes.Add(webServer.Path, serverName, (int)IISNodeType.type_iis_Site, (int)IISNodeType.type_iis_Site);

                }

                foreach (Solbetec.Configurator.IIS6.MetaBase.IISDirectory child in iisdir)
                {
                    if (child.keyType != Solbetec.Configurator.IIS6.MetaBase.KeyTypeEnum.IIsWebVirtualDir)
                        continue;

                    string vdpath = (string)child.directoryEntry.Properties["Path"].Value;
                    // This call has no try/catch, so an invalid Path value throws and the tree
                    // stays partly built.
                    string vdfullpath = Path.GetFullPath(vdpath);

                    bool isDirectoryMappedByThisUser = false;

                    // Each virtual directory's own script maps are checked with the same
                    // quote-stripping and full-path rules as the site root.
                    Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntries smex = new Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntries(child.directoryEntry);
                    for (int j = 0; j < smex.Count; j++)
                    {
                        Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntry e = smex[j];
                        string scriptProcessor = e.ScriptProcessor.Trim(new char[] { '"' });
                        if (!scriptProcessor.Contains("\""))
                        {
                            try
                            {
                                scriptProcessor = Path.GetFullPath(scriptProcessor);
                            }
                            catch
                            {
                            }
                            if (String.Compare(scriptProcessor, webgatewayLocalFullpath, true) == 0)
                            {
                                isDirectoryMappedByThisUser = true;
                            }
                        }
                    }

                    // A directory is shown only if its script maps reference the DLL and its
                    // physical path is the DLL's folder; either condition alone is not enough.
                    if (isDirectoryMappedByThisUser)
                    {

                        if (String.Compare(vdfullpath, webgatewayDirectoryFullpath, true) == 0)
                        {
                            int imageIndex = (rootModuleEnabled) ? (int)IISNodeType.type_iis_Activated : (int)IISNodeType.type_iis_Activated;
                            // The key is the directory's ADSI path and the text is its metabase
                            // entry name.
                            tvNode.Nodes.Add(child.directoryEntry.Path, child.directoryEntry.Name, imageIndex, imageIndex);
                        }
                    }
                }
                siteRoot.Close();
                webServer.Close();
            }

            root.Close();
        }

        private void IIS6RemoveExtension()
        {
            DirectoryEntry root = IISGetMetabaseRootEntry();
            Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntries restrictions;
            restrictions = new Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntries(root);

            // The template entry supplies the extension path that each restriction is compared
            // with.
            Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry entry = IISGetSolbetecWebGateway2012RestrictionListAllowedEntry();
            List<Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry> toDrop = new List<Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry>();

            // Matches are collected before any removal, so indexes stay valid during the scan.
            for (int i = 0; i < restrictions.Count; i++)
            {
                if (restrictions[i].ExtensionPathEquals(entry))
                {
                    toDrop.Add(restrictions[i]);
                }
            }

            foreach (Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry e in toDrop)
            {
                restrictions.RemoveEntry(e);
            }


            root.Close();
        }

        /// <summary>
        /// This should be called by the installer after the webgateway layout is complete.
        /// This is to allow the full IIS or IIS ASP.NET installation.  There are few extra
        /// steps needed to make IIS ASP.NET actually link the ISAPI into the virtual
        /// directories.
        /// </summary>
        private void IIS6AllowExtension()
        {
            DirectoryEntry root = IISGetMetabaseRootEntry();
            Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntries restrictions;
            restrictions = new Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntries(root);

            Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry entry = IISGetSolbetecWebGateway2012RestrictionListAllowedEntry();
            bool found = false;
            // The loop continues after a match, so every entry with the same extension path is set
            // to allowed and written back by index.
            for (int i = 0; i < restrictions.Count; i++)
            {
                if (restrictions[i].ExtensionPathEquals(entry))
                {
                    found = true;
                    Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry e = restrictions[i];
                    e.AllowDenyFlag = true;
                    restrictions[i] = e;
                }
            }


            // A new allowed entry is added only when no entry matched.
            if (!found)
            {
                restrictions.AddEntry(IISGetSolbetecWebGateway2012RestrictionListAllowedEntry());
            }

            root.Close();
        }

        private void IIS6DisallowExtension()
        {
            DirectoryEntry root = IISGetMetabaseRootEntry();
            Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntries restrictions;
            restrictions = new Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntries(root);

            Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry entry = IISGetSolbetecWebGateway2012RestrictionListAllowedEntry();

            // Every matching entry is set to denied; when none exists, nothing is added.
            for (int i = 0; i < restrictions.Count; i++)
            {
                if (restrictions[i].ExtensionPathEquals(entry))
                {
                    Solbetec.Configurator.IIS6.MetaBase.RestrictionListEntry e = restrictions[i];
                    e.AllowDenyFlag = false;
                    restrictions[i] = e;
                }
            }

            root.Close();
        }
    }
}
