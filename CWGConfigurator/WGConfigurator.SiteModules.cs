/*
 * Handles the site section of the configurator form. It binds and unbinds editor controls to
 * entries of each site's DataNode configuration through cdb, and chooses which tab pages appear
 * based on the site's moduleName. It also adds and deletes proxy, site and login-variable nodes in
 * the DataNode tree. bindSiteModuleConfiguration drives the site view: it unbinds the previous
 * site, strips tabs down to the first, binds the control groups for the module and adds its tabs,
 * then refreshes which controls are enabled. Data-modifier entries are bound one at a time as they
 * are selected in dnelDataModifiers. Most handlers do nothing while the form is not connected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.DirectoryServices;
using System.ServiceProcess;

using Solbetec.Logging;
using Solbetec.Data;
using Solbetec.Security;
using Solbetec.ValbeFen;

namespace Solbetec.LDRConfigurator
{
    public partial class WGConfigurator : ConnectableForm
    {
        /// <summary>
        /// Detaches the site controls from cdb and detaches the data-modifier list.
        /// bindSiteModuleConfiguration calls it before binding another site, and also when no site
        /// name is set.
        /// </summary>
        private void unbindSiteModuleConfiguration()
        {
            // binding of the Site's entries
            cdb.unbind(tbSiteConfigLoginHeader);
            cdb.unbind(cbSiteConfigHideDomainInput);
            cdb.unbind(cbSiteEnsureTopFrame);
            cdb.unbind(tbSiteProxies);
            cdb.unbind(tbSiteLoginDetectTextHeader);
            cdb.unbind(tbSiteConfigLoginURL);
            cdb.unbind(cbLoginRequestMethod);
            cdb.unbind(tbSiteConfigPostData);
            cdb.unbind(cbSiteConfigSuperChallenged);
            cdb.unbind(cbSiteConfigUseUIDInsteadOfUsername);
            _deselectLoginVariable();
            cdb.unbind(tbSiteDstHost);
            cdb.unbind(tbSiteDstPort);
            cdb.unbind(cbSiteConfigSupportDecompression);
            cdb.unbind(tbSiteLoginDetectTextURL);
            cdb.unbind(tbSiteLoginDetectTextHeader);
            cdb.unbind(tbSiteLoginDetectTextContent);
            cdb.unbind(cobSiteLoginDetectTextURLEnabled);
            cdb.unbind(cobSiteLoginDetectTextHeaderEnabled);
            cdb.unbind(cobSiteLoginDetectTextContentEnabled);
            cdb.unbind(tbSiteLogoutDetectTextURL);
            cdb.unbind(tbSiteLogoutDetectTextHeader);
            cdb.unbind(tbSiteLogoutDetectTextContent);
            cdb.unbind(cobSiteLogoutDetectTextURLEnabled);
            cdb.unbind(cobSiteLogoutDetectTextHeaderEnabled);
            cdb.unbind(cobSiteLogoutDetectTextContentEnabled);
            cdb.unbind(tbLoginDataModifierURL);
            cdb.unbind(tbLoginDataModifierHeader);
            cdb.unbind(tbLoginDataModifierContent);
            cdb.unbind(cobLoginDataModifierURLEnabled);
            cdb.unbind(cobLoginDataModifierHeaderEnabled);
            cdb.unbind(cobLoginDataModifierContentEnabled);
            cdb.unbind(tbSiteLogoutCookies);
            cdb.unbind(tbSiteLogoutRedirectURL);
            // Bindings of sub-items of module
            cdb.unbind(cobSiteContentTypesFilterType);
            cdb.unbind(tbSiteContentTypesFilter);
            // Releases the data-modifier list, which SiteBindForwardingControls bound to the
            // site's DataModifiers child.
            dnelDataModifiers.unbind();
            // Leaves the proxy picker disabled until a bind method that binds tbSiteProxies
            // enables it again.
            SiteProxiesEnable(false);
        }
        /// <summary>
        /// Switches the add button, remove button and site proxy list together, so the picker can
        /// edit tbSiteProxies only while that textbox has been bound by one of the login-page bind
        /// methods.
        /// </summary>
        private void SiteProxiesEnable(bool enable)
        {
            btnSiteProxiesAdd.Enabled = enable;
            btnSiteProxiesRemove.Enabled = enable;
            lbSiteProxies.Enabled = enable;
        }
        private void SiteBindDranolinLoginPageControls(DataNode dnConfiguration)
        {
            // Bindings
            cdb.bind(tbSiteConfigLoginHeader, dnConfiguration.getEntryByName("loginHeader"));
            // The third argument is the value this checkbox is tied to. The forwarding bindings
            // use the same form with different values on one shared entry.
            cdb.bind(cbSiteConfigHideDomainInput, dnConfiguration.getEntryByName("hideDomainInput"), 1);
            cdb.bind(cbSiteEnsureTopFrame, dnConfiguration.getEntryByName("ensureTopframe"), 1);
            gbSiteAuthDranolinLoginPage.Visible = true;
            cdb.bind(tbSiteProxies, dnConfiguration.getEntryByName("proxies"));
            SiteProxiesEnable(true);
        }
        /// <summary>
        /// Variant for modules without a login page: it binds and enables the proxy list but hides
        /// the login-page group. Of the shown modules, only CitrixPNAgent uses it.
        /// </summary>
        private void SiteBindDranolinLoginPageControlsNOGUI(DataNode dnConfiguration)
        {
            // Bindings
            cdb.bind(tbSiteProxies, dnConfiguration.getEntryByName("proxies"));
            gbSiteAuthDranolinLoginPage.Visible = false;
            SiteProxiesEnable(true);
        }
        private void SiteBindHTTPAuth(DataNode dnConfiguration)
        {
            // Bindings
            cdb.bind(tbUsernameTemplate, dnConfiguration.getEntryByName("usernameTemplate"));
        }
        private void SiteBindCitrixPNAgent(DataNode dnConfiguration)
        {
            cdb.bind(tbPNAgentUserCacheTTL, dnConfiguration.getEntryByName("userCacheTTL"));
        }
        /// <summary>
        /// Binds the destination host and port, the TLS checkboxes, the content-type filter and the
        /// data-modifier list. SyncClient is the only shown module that does not call it.
        /// </summary>
        private void SiteBindForwardingControls(DataNode dnConfiguration)
        {
            // Bindings
            cdb.bind(tbSiteDstHost, dnConfiguration.getEntryByName("dstHost"));
            cdb.bind(tbSiteDstPort, dnConfiguration.getEntryByName("dstPort"));
            cdb.bind(cbSiteConfigSupportDecompression, dnConfiguration.getEntryByName("supportDecompression"), 1);
            // Several checkboxes share the dstFlags entry, and each is bound with its own value,
            // such as 0x800000 here and 0x1000 and 0x2000 below. Each checkbox is therefore tied
            // to a different bit of the one entry. dstSecurityFlags works the same way below.
            cdb.bind(cbSiteConfigdstFlags0x800000_EnableSSL, dnConfiguration.getEntryByName("dstFlags"), 0x800000);
            cdb.bind(cbSiteConfigdstFlags0x01000_IgnoreCertDN, dnConfiguration.getEntryByName("dstFlags"), 0x1000);
            cdb.bind(cbSiteConfigdstFlags0x02000_IgnoreCertDate, dnConfiguration.getEntryByName("dstFlags"), 0x2000);
            cdb.bind(cbSiteConfigdstSecurityFlags0x00080_IgnoreRevocation, dnConfiguration.getEntryByName("dstSecurityFlags"), 0x00080);
            cdb.bind(cbSiteConfigdstSecurityFlags0x00100_IgnoreUnknownCA, dnConfiguration.getEntryByName("dstSecurityFlags"), 0x00100);
            cdb.bind(cbSiteConfigdstSecurityFlags0x00200_IgnoreWrongUsage, dnConfiguration.getEntryByName("dstSecurityFlags"), 0x00200);
            // Read after the bindings, so Checked reflects the loaded dstFlags value when deciding
            // whether the SSL option group is usable.
            gbSiteConfigdstFlagsSSLOptions.Enabled = cbSiteConfigdstFlags0x800000_EnableSSL.Checked;
            // Content-Types Bindings
            cobSiteContentTypesFilterType.Items.Clear();
            // The stored item object is added instead of a new pair, because the check below
            // compares by reference against that same object.
            cobSiteContentTypesFilterType.Items.Add(cobSiteContentTypesFilterTypeItemProcessAll);
            cobSiteContentTypesFilterType.Items.Add(new CKeyValuePair("Process content types in list", 1));
            cobSiteContentTypesFilterType.Items.Add(new CKeyValuePair("Process content types NOT in list", 2));

            cdb.bind(cobSiteContentTypesFilterType, dnConfiguration.getEntryByName("contentTypesFilterType"));
            cdb.bind(tbSiteContentTypesFilter, dnConfiguration.getEntryByName("contentTypesFilter"));
            // The cast to object makes this a reference comparison with the stored "process all"
            // item. The filter textbox is disabled only when exactly that item is selected, so a
            // null selection leaves it enabled.
            tbSiteContentTypesFilter.Enabled = cobSiteContentTypesFilterType.SelectedItem != (object)cobSiteContentTypesFilterTypeItemProcessAll;
            // Data Modifiers Bindings
            dnelDataModifiers.bind(this, cdb, dnConfiguration.childs["DataModifiers"], ConfigGetDefaultDataModifier(), true);
        }
        /// <summary>
        /// Binds the detail controls to the data modifier the user selected in the list. Missing
        /// values are filled from the default template before any getEntryByName lookup.
        /// </summary>
        private void dnelDataModifiers_EntrySelected(object sender, ctlDNEntriesList.SelectedDataNodeEventArgs e)
        {
            // Bugfix: SynCli 4.23 site configuration does not ship with individual data-modifier configurations
            CDataHelpers.ConfigAssignDefaultValues(e.selectedDataNode, ConfigGetDefaultDataModifier());

            cdb.bind(cbDataModifierHold, e.selectedDataNode.getEntryByName("hold"), 1);
            // Intialize The Search Control
            cdb.bind(tbSiteConfigDataModifiersTriggerURL, e.selectedDataNode.getEntryByName("triggerTextURL"));
            // Each mode combo is filled before it is bound so the stored value has an item to
            // select. The same order is kept for all three triggers.
            SetDetectTextTypesItems(cobSiteConfigDataModifiersTriggerURLEnabled);
            cdb.bind(cobSiteConfigDataModifiersTriggerURLEnabled, e.selectedDataNode.getEntryByName("triggerTextURLEnabled"));
            cdb.bind(tbSiteConfigDataModifiersTriggerHeader, e.selectedDataNode.getEntryByName("triggerTextHeader"));
            SetDetectTextTypesItems(cobSiteConfigDataModifiersTriggerHeaderEnabled);
            cdb.bind(cobSiteConfigDataModifiersTriggerHeaderEnabled, e.selectedDataNode.getEntryByName("triggerTextHeaderEnabled"));
            cdb.bind(tbSiteConfigDataModifiersTriggerContent, e.selectedDataNode.getEntryByName("triggerTextContent"));
            SetDetectTextTypesItems(cobSiteConfigDataModifiersTriggerContentEnabled);
            cdb.bind(cobSiteConfigDataModifiersTriggerContentEnabled, e.selectedDataNode.getEntryByName("triggerTextContentEnabled"));
            // These items are added without clearing first. The handler relies on EntryDeselected
            // having emptied the source combo before the next selection.
            cobSiteConfigDataModifiersSource.Items.Add(new CKeyValuePair("Header", 1));
            cobSiteConfigDataModifiersSource.Items.Add(new CKeyValuePair("Content", 2));
            cdb.bind(cobSiteConfigDataModifiersSource, e.selectedDataNode.getEntryByName("source"));
            cdb.bind(tbSiteConfigDataModifiersFlags, e.selectedDataNode.getEntryByName("flags"));
            cdb.bind(tbSiteConfigDataModifiersIndex, e.selectedDataNode.getEntryByName("index"));
            cdb.bind(tbSiteConfigDataModifiersSearch, e.selectedDataNode.getEntryByName("expression"));
            cdb.bind(tbSiteConfigDataModifiersReplace, e.selectedDataNode.getEntryByName("formatter"));
            UpdateSiteModuleDataModifiersControls();
        }

        /// <summary>
        /// Reverses EntrySelected: it unbinds each detail control and empties the combos whose
        /// items EntrySelected added, so the next selection starts from empty lists.
        /// </summary>
        private void dnelDataModifiers_EntryDeselected(object sender, EventArgs e)
        {
            cdb.unbind(cbDataModifierHold);
            cdb.unbind(tbSiteConfigDataModifiersTriggerURL);
            cdb.unbind(cobSiteConfigDataModifiersTriggerURLEnabled);
            cobSiteConfigDataModifiersTriggerURLEnabled.Items.Clear();
            cdb.unbind(tbSiteConfigDataModifiersTriggerHeader);
            cdb.unbind(cobSiteConfigDataModifiersTriggerHeaderEnabled);
            cobSiteConfigDataModifiersTriggerHeaderEnabled.Items.Clear();
            cdb.unbind(tbSiteConfigDataModifiersTriggerContent);
            cdb.unbind(cobSiteConfigDataModifiersTriggerContentEnabled);
            cobSiteConfigDataModifiersTriggerContentEnabled.Items.Clear();
            cobSiteConfigDataModifiersSource.Items.Clear();
            cdb.unbind(cobSiteConfigDataModifiersSource);
            cdb.unbind(tbSiteConfigDataModifiersFlags);
            cdb.unbind(tbSiteConfigDataModifiersIndex);
            cdb.unbind(tbSiteConfigDataModifiersSearch);
            cdb.unbind(tbSiteConfigDataModifiersReplace);
        }

        /// <summary>
        /// Fills a match-mode combo with five modes valued 0 to 4. "Disabled" is kept at index 0
        /// because UpdateSiteModuleControls treats any SelectedIndex above 0 as an active mode.
        /// </summary>
        private void SetDetectTextTypesItems(ComboBox cb)
        {
            cb.Items.Clear();
            cb.Items.Add(new CKeyValuePair("Disabled", 0));
            cb.Items.Add(new CKeyValuePair("Contains", 1));
            cb.Items.Add(new CKeyValuePair("RegExp", 2));
            cb.Items.Add(new CKeyValuePair("1:1 match", 3));
            cb.Items.Add(new CKeyValuePair("Startswith", 4));
        }

        /// <summary>
        /// Binds three groups of URL, header and content triples, each pairing a textbox with a
        /// mode combo: login detection, logout detection and login data modification. It then binds
        /// the logout cookie and redirect fields.
        /// </summary>
        private void SiteBindLoginLogoutDetectControls(DataNode dnConfiguration)
        {
            // Login Detect Bindings
            cdb.bind(tbSiteLoginDetectTextURL, dnConfiguration.getEntryByName("loginDetectTextURL"));
            cdb.bind(tbSiteLoginDetectTextHeader, dnConfiguration.getEntryByName("loginDetectTextHeader"));
            cdb.bind(tbSiteLoginDetectTextContent, dnConfiguration.getEntryByName("loginDetectTextContent"));
            // The mode combos get their items before their bind calls below, which the bindings
            // need in order to select a stored value.
            SetDetectTextTypesItems(cobSiteLoginDetectTextURLEnabled);
            SetDetectTextTypesItems(cobSiteLoginDetectTextHeaderEnabled);
            SetDetectTextTypesItems(cobSiteLoginDetectTextContentEnabled);
            cdb.bind(cobSiteLoginDetectTextURLEnabled, dnConfiguration.getEntryByName("loginDetectTextURLEnabled"));
            cdb.bind(cobSiteLoginDetectTextHeaderEnabled, dnConfiguration.getEntryByName("loginDetectTextHeaderEnabled"));
            cdb.bind(cobSiteLoginDetectTextContentEnabled, dnConfiguration.getEntryByName("loginDetectTextContentEnabled"));
            updateLoginVariablesListView();
            // Logout Detect Bindings
            cdb.bind(tbSiteLogoutDetectTextURL, dnConfiguration.getEntryByName("logoutDetectTextURL"));
            cdb.bind(tbSiteLogoutDetectTextHeader, dnConfiguration.getEntryByName("logoutDetectTextHeader"));
            cdb.bind(tbSiteLogoutDetectTextContent, dnConfiguration.getEntryByName("logoutDetectTextContent"));
            SetDetectTextTypesItems(cobSiteLogoutDetectTextURLEnabled);
            SetDetectTextTypesItems(cobSiteLogoutDetectTextHeaderEnabled);
            SetDetectTextTypesItems(cobSiteLogoutDetectTextContentEnabled);
            cdb.bind(cobSiteLogoutDetectTextURLEnabled, dnConfiguration.getEntryByName("logoutDetectTextURLEnabled"));
            cdb.bind(cobSiteLogoutDetectTextHeaderEnabled, dnConfiguration.getEntryByName("logoutDetectTextHeaderEnabled"));
            cdb.bind(cobSiteLogoutDetectTextContentEnabled, dnConfiguration.getEntryByName("logoutDetectTextContentEnabled"));
            // Login Data Modifier Bindings
            cdb.bind(tbLoginDataModifierURL, dnConfiguration.getEntryByName("loginDataModifierURL"));
            cdb.bind(tbLoginDataModifierHeader, dnConfiguration.getEntryByName("loginDataModifierHeader"));
            cdb.bind(tbLoginDataModifierContent, dnConfiguration.getEntryByName("loginDataModifierContent"));
            SetDetectTextTypesItems(cobLoginDataModifierURLEnabled);
            SetDetectTextTypesItems(cobLoginDataModifierHeaderEnabled);
            SetDetectTextTypesItems(cobLoginDataModifierContentEnabled);
            cdb.bind(cobLoginDataModifierURLEnabled, dnConfiguration.getEntryByName("loginDataModifierURLEnabled"));
            cdb.bind(cobLoginDataModifierHeaderEnabled, dnConfiguration.getEntryByName("loginDataModifierHeaderEnabled"));
            cdb.bind(cobLoginDataModifierContentEnabled, dnConfiguration.getEntryByName("loginDataModifierContentEnabled"));
            // Logout Bindings
            cdb.bind(tbSiteLogoutCookies, dnConfiguration.getEntryByName("logoutSetCookie"));
            cdb.bind(tbSiteLogoutRedirectURL, dnConfiguration.getEntryByName("logoutRedirectURL"));
        }
        /// <summary>
        /// Sets enabled states from the current control values. Unlike the bind methods, it reads
        /// only controls and changes no data.
        /// </summary>
        private void UpdateSiteModuleControls()
        {

            // A checked cbSiteDisabled greys out every site parameter group at once.
            bool siteEnabled = cbSiteDisabled.Checked == false;
            // Module Enabled
            gbSiteGeneralParams.Enabled = siteEnabled;
            gbSiteAuthDranolinLoginPage.Enabled = siteEnabled;
            gbSiteAuthProxies.Enabled = siteEnabled;
            gbSiteLoginDetect.Enabled = siteEnabled;
            gbSiteLogin.Enabled = siteEnabled;
            gbSiteLogoutDetect.Enabled = siteEnabled;
            gbSiteLogout.Enabled = siteEnabled;
            gbForwarding.Enabled = siteEnabled;
            // Login DataDetect Text Fields
            tbSiteLoginDetectTextURL.Enabled = cobSiteLoginDetectTextURLEnabled.SelectedIndex > 0;
            tbSiteLoginDetectTextHeader.Enabled = cobSiteLoginDetectTextHeaderEnabled.SelectedIndex > 0;
            tbSiteLoginDetectTextContent.Enabled = cobSiteLoginDetectTextContentEnabled.SelectedIndex > 0;
            // Logout DataDetect Text Fields
            tbSiteLogoutDetectTextURL.Enabled = cobSiteLogoutDetectTextURLEnabled.SelectedIndex > 0;
            tbSiteLogoutDetectTextHeader.Enabled = cobSiteLogoutDetectTextHeaderEnabled.SelectedIndex > 0;
            tbSiteLogoutDetectTextContent.Enabled = cobSiteLogoutDetectTextContentEnabled.SelectedIndex > 0;
            // Login DataModify Text Fields
            tbLoginDataModifierURL.Enabled = cobLoginDataModifierURLEnabled.SelectedIndex > 0;
            tbLoginDataModifierHeader.Enabled = cobLoginDataModifierHeaderEnabled.SelectedIndex > 0;
            tbLoginDataModifierContent.Enabled = cobLoginDataModifierContentEnabled.SelectedIndex > 0;
        }
        /// <summary>
        /// Rebuilds the site editor for the site named in tbSiteName. An empty name only unbinds.
        /// </summary>
        private void bindSiteModuleConfiguration()
        {
            // Warning: Module Bindings & default value display depends on the result
            if (tbSiteName.Text != "")
            {
                string siteName = tbSiteName.Text;
                // The module name is read from the site node and decides which defaults, bindings
                // and tabs are used below.
                string moduleName = (string)dnSites.childs[siteName].getEntryByName("moduleName").value;
                // Unbinds the previous site's controls before any new binding, so no control stays
                // tied to another site's entries.
                unbindSiteModuleConfiguration();
                DataNode dnConfiguration = dnSites.childs[siteName].childs["Configuration"];
                // Keeps only the first tab page. Each case then appends its own pages, and the
                // order of the Add calls is the order shown to the user.
                while (tcSiteProperties.TabPages.Count > 1)
                    tcSiteProperties.TabPages.RemoveAt(1);
                #region Module DEFINES
                // Module - BaseAuthModulesFactory Modules
                switch (moduleName)
                {
                    // Each case first runs its module's ConfigSetDefault call on the site node and
                    // only then binds, so the bindings read the node after that call. A moduleName
                    // that matches no case leaves only the first tab, with the site controls
                    // unbound.
                    case "SyncClient":
                        {
                            ConfigSetDefaultSiteConfigurationSyncClient(dnSites.childs[siteName]);
                            SiteBindDranolinLoginPageControls(dnConfiguration);
                            tcSiteProperties.TabPages.Add(tpSiteAuthentication);
                            break;
                        }
                    case "Forward":
                        {
                            ConfigSetDefaultSiteConfigurationForward(dnSites.childs[siteName]);
                            SiteBindForwardingControls(dnConfiguration);
                            tcSiteProperties.TabPages.Add(tpSiteForwarding);
                            tcSiteProperties.TabPages.Add(tpSiteDataModifiers);
                            break;
                        }
                    // CookieSession and Typo3 share everything except one checkbox each, which the
                    // inner if selects.
                    case "CookieSession":
                    case "Typo3":
                        {
                            if (moduleName == "CookieSession")
                            {
                                ConfigSetDefaultSiteConfigurationCookieSession(dnSites.childs[siteName]);
                                cdb.bind(cbSiteConfigUseUIDInsteadOfUsername, dnConfiguration.getEntryByName("useUIDInsteadOfUsername"), 1);
                            }
                            else
                            {
                                ConfigSetDefaultSiteConfigurationTypo3(dnSites.childs[siteName]);
                                cdb.bind(cbSiteConfigSuperChallenged, dnConfiguration.getEntryByName("superchallenged"), 1);
                            }
                            SiteBindForwardingControls(dnConfiguration);
                            SiteBindDranolinLoginPageControls(dnConfiguration);
                            SiteBindLoginLogoutDetectControls(dnConfiguration);
                            cdb.bind(tbSiteConfigLoginURL, dnConfiguration.getEntryByName("loginURL"));
                            // Rebuilt before binding with POST as value 0 and GET as value 1.
                            cbLoginRequestMethod.Items.Clear();
                            cbLoginRequestMethod.Items.Add(new CKeyValuePair("POST", 0));
                            cbLoginRequestMethod.Items.Add(new CKeyValuePair("GET", 1));
                            cdb.bind(cbLoginRequestMethod, dnConfiguration.getEntryByName("loginRequestMethod"));
                            cdb.bind(tbSiteConfigPostData, dnConfiguration.getEntryByName("postData"));
                            // The post-data textbox is usable only when POST (index 0) is
                            // selected.
                            tbSiteConfigPostData.Enabled = cbLoginRequestMethod.SelectedIndex == 0;
                            tcSiteProperties.TabPages.Add(tpSiteAuthentication);
                            tcSiteProperties.TabPages.Add(tpSiteTargetLogin);
                            tcSiteProperties.TabPages.Add(tpSiteTargetLoginVariables);
                            tcSiteProperties.TabPages.Add(tpSiteTargetLogout);
                            tcSiteProperties.TabPages.Add(tpSiteForwarding);
                            tcSiteProperties.TabPages.Add(tpSiteDataModifiers);
                            tcSiteProperties.TabPages.Add(tpSiteContent);
                            break;
                        }
                    case "HTTPAuth":
                        {
                            ConfigSetDefaultSiteConfigurationHttpAuth(dnSites.childs[siteName]);
                            SiteBindForwardingControls(dnConfiguration);
                            SiteBindDranolinLoginPageControls(dnConfiguration);
                            SiteBindHTTPAuth(dnConfiguration);
                            tcSiteProperties.TabPages.Add(tpSiteAuthentication);
                            tcSiteProperties.TabPages.Add(tpSiteHTTPAuth);
                            tcSiteProperties.TabPages.Add(tpSiteForwarding);
                            tcSiteProperties.TabPages.Add(tpSiteDataModifiers);
                            break;
                        }
                    case "CAisd":
                        {
                            ConfigSetDefaultSiteConfigurationCAisd(dnSites.childs[siteName]);
                            SiteBindForwardingControls(dnConfiguration);
                            SiteBindDranolinLoginPageControls(dnConfiguration);
                            SiteBindLoginLogoutDetectControls(dnConfiguration);
                            tcSiteProperties.TabPages.Add(tpSiteAuthentication);
                            tcSiteProperties.TabPages.Add(tpSiteTargetLogin);
                            tcSiteProperties.TabPages.Add(tpSiteTargetLoginVariables);
                            tcSiteProperties.TabPages.Add(tpSiteTargetLogout);
                            tcSiteProperties.TabPages.Add(tpSiteForwarding);
                            tcSiteProperties.TabPages.Add(tpSiteDataModifiers);
                            tcSiteProperties.TabPages.Add(tpSiteContent);
                            break;
                        }
                    // Uses the NOGUI variant, so the proxy list stays editable while the
                    // login-page group is hidden.
                    case "CitrixPNAgent":
                        {
                            ConfigSetDefaultSiteConfigurationPNAgent(dnSites.childs[siteName]);
                            SiteBindForwardingControls(dnConfiguration);
                            SiteBindDranolinLoginPageControlsNOGUI(dnConfiguration);
                            SiteBindCitrixPNAgent(dnConfiguration);
                            tcSiteProperties.TabPages.Add(tpSiteAuthentication);
                            tcSiteProperties.TabPages.Add(tpSitePNAgent);
                            tcSiteProperties.TabPages.Add(tpSiteForwarding);
                            tcSiteProperties.TabPages.Add(tpSiteDataModifiers);
                            break;
                        }
                }
                #endregion
                // Update
                UpdateSiteModuleControls();
            }
            else
                unbindSiteModuleConfiguration();
        }
        /// <summary>
        /// Creates a default proxy node marked _NEW and attaches it under dnProxies. The node's Rdn
        /// is the name looked for in the refreshed list.
        /// </summary>
        private void btProxyAdd_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            DataNode dnNewProxy = ConfigGetDefaultProxy();
            dnNewProxy.state = DataNode.State._NEW;
            dnNewProxy.setParent(dnProxies);

            string newProxy = dnNewProxy.getRdn();

            updateProxiesListView();
            // The new proxy is selected in both lists and the configuration is marked changed only
            // if the refreshed list shows its name. Otherwise the node is attached but no change
            // is flagged.
            if (lbProxies.Items.Contains(newProxy))
            {
                lbProxies.SelectedItem = newProxy;

                lbSiteProxies.SelectedItem = newProxy;

                ConfiguratorSetConfigChanged();
            }
        }

        private void btProxyDelete_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            // The check on the item count keeps at least one proxy in the list.
            if (lbProxies.Items.Count == 1)
            {
                MessageBox.Show("You can not delete the last Proxy Server.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (lbProxies.SelectedItem != null)
            {
                string proxyName = (string)lbProxies.SelectedItem;
                // The ContainsKey guard skips the delete for a name not in dnProxies. The list is
                // still refreshed and the change still flagged.
                if (dnProxies.childs.ContainsKey(proxyName))
                    dnProxies.childs[proxyName].delete();
                updateProxiesListView();
                ConfiguratorSetConfigChanged();
            }
        }

        /// <summary>
        /// Same pattern as adding a proxy, but the new node goes under dnSites and only lbSites is
        /// selected.
        /// </summary>
        private void btSiteAdd_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            DataNode dnNewSite = ConfigGetDefaultSite();
            dnNewSite.state = DataNode.State._NEW;
            dnNewSite.setParent(dnSites);
            string newSite = dnNewSite.getRdn();
            updateSitesListView();
            if (lbSites.Items.Contains(newSite))
            {
                lbSites.SelectedItem = newSite;
                ConfiguratorSetConfigChanged();
            }
        }

        private void btSiteDelete_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            // At least one site configuration is always kept.
            if (lbSites.Items.Count == 1)
            {
                MessageBox.Show("You can not delete the last Site Configuration.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (lbSites.SelectedItem != null)
            {
                string siteName = (string)lbSites.SelectedItem;
                if (dnSites.childs.ContainsKey(siteName))
                    dnSites.childs[siteName].delete();
                updateSitesListView();
                ConfiguratorSetConfigChanged();
            }
        }

        /// <summary>
        /// Adds a default variable under the selected site's Configuration/Variables child. It does
        /// nothing when no site is selected.
        /// </summary>
        private void btLoginVariableAdd_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            if (dnSelectedSite == null)
                return;
            DataNode dnSelectedSiteVariables = dnSelectedSite.childs["Configuration"].childs["Variables"];
            DataNode dnNewLoginVariable = ConfigGetDefaultVariable();
            dnNewLoginVariable.state = DataNode.State._NEW;
            dnNewLoginVariable.setParent(dnSelectedSiteVariables);
            string newLoginVariable = dnNewLoginVariable.getRdn();
            updateLoginVariablesListView();
            if (lbLoginVariables.Items.Contains(newLoginVariable))
            {
                lbLoginVariables.SelectedItem = newLoginVariable;
                ConfiguratorSetConfigChanged();
            }
        }

        /// <summary>
        /// Removes the selected variable from the current site. Unlike proxies and sites, there is
        /// no guard for the last entry.
        /// </summary>
        private void btLoginVariableDelete_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            if (dnSelectedSite == null)
                return;
            DataNode dnSelectedSiteVariables = dnSelectedSite.childs["Configuration"].childs["Variables"];
            if (lbLoginVariables.SelectedItem != null)
            {
                string varName = (string)lbLoginVariables.SelectedItem;
                if (dnSelectedSiteVariables.childs.ContainsKey(varName))
                    dnSelectedSiteVariables.childs[varName].delete();
                updateLoginVariablesListView();
                ConfiguratorSetConfigChanged();
            }
        }

        private void cobSiteModuleName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!connected)
                return;
            /// BUGFIX:: UPDATE TABPAGES BY RESETING THE FOCUS FOR EVER....
            if (cobSiteModuleName.Parent != null && !Disposing && cobSiteModuleName.Focused)
            {
                // Focus moves to the parent, DoEvents processes the messages queued by that move,
                // and focus then returns to the combo.
                cobSiteModuleName.Parent.Focus();
                Application.DoEvents();
                cobSiteModuleName.Focus();
            }
        }

        /// <summary>
        /// Appends the list selection to tbSiteProxies, then normalizes the text: it splits on
        /// commas, trims, drops names not in lbSiteProxies and keeps the first of any duplicates.
        /// For example, "p1, p2" with p1 selected becomes "p1, p2,p1", which normalizes to "p1,p2".
        /// </summary>
        private void btnSiteProxiesAdd_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            if (lbSiteProxies.SelectedItem != null)
                tbSiteProxies.Text = tbSiteProxies.Text + "," + (string)lbSiteProxies.Items[lbSiteProxies.SelectedIndex];
            // RemoveEmptyEntries drops the empty piece that appears when the textbox was empty, so
            // "" plus p1 gives ",p1" and ends as "p1".
            string[] proxies = tbSiteProxies.Text.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            List<string> userProxies = new List<string>();
            string proxyName;
            foreach(string p in proxies)
            {
                proxyName = p.Trim();
                if (lbSiteProxies.Items.Contains(proxyName))
                    if (!userProxies.Contains(proxyName))
                        userProxies.Add(proxyName);
            }
            tbSiteProxies.Text = string.Join(",", userProxies.ToArray());
            tbSiteProxies.Focus();
            btnSiteProxiesAdd.Focus();
        }

        /// <summary>
        /// Uses the same normalization as the add handler but also drops the selected name. For
        /// example, "p1,p2,p1" with p1 selected becomes "p2". With nothing selected, selectedItem
        /// stays "", so the call only normalizes the list.
        /// </summary>
        private void btnSiteProxiesRemove_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            string selectedItem = "";
            if (lbSiteProxies.SelectedItem != null)
                selectedItem = (string)lbSiteProxies.Items[lbSiteProxies.SelectedIndex];
            string[] proxies = tbSiteProxies.Text.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            List<string> userProxies = new List<string>();
            string proxyName;
            foreach (string p in proxies)
            {
                proxyName = p.Trim();
                if (lbSiteProxies.Items.Contains(proxyName))
                    if (!userProxies.Contains(proxyName))
                        if (proxyName != selectedItem)
                            userProxies.Add(proxyName);
            }
            tbSiteProxies.Text = string.Join(",", userProxies.ToArray());
            tbSiteProxies.Focus();
            btnSiteProxiesRemove.Focus();
        }
        private void localhostToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The confirmation appears only while btApply is enabled. Otherwise the connect to "."
            // happens without asking.
            if (!btApply.Enabled || DialogResult.Yes == MessageBox.Show("Do you really want to discard the chances?", this.Text, MessageBoxButtons.YesNo))
                connect(".");
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same confirmation rule as the localhost item, but the host is taken from
            // tbConnectHost.
            if (!btApply.Enabled || DialogResult.Yes == MessageBox.Show("Do you really want to discard the chances?", this.Text, MessageBoxButtons.YesNo))
                connect(tbConnectHost.Text);
        }

        /// <summary>
        /// Multiplies the log size by 1024 and keeps the old text if the result does not fit in an
        /// int.
        /// </summary>
        private void btLogMaxLogfileSizeToKB_Click(object sender, EventArgs e)
        {
            string oldMaxLogFileSize = tbLogMaxLogfileSize.Text;
            try
            {
                // Multiplying by 1024L makes the product a long, so it cannot wrap before the
                // range check. For example, 3000000 * 1024 = 3,072,000,000, which exceeds
                // int.MaxValue (2,147,483,647) and is rejected below. Text that is not a whole
                // number throws and reaches the catch.
                tbLogMaxLogfileSize.Text = (Convert.ToInt32(tbLogMaxLogfileSize.Text) * 1024L).ToString();
                tbLogMaxLogfileSize.Focus();
                // A result beyond an int is reported as too high, and the previous text is restored.
                if (Convert.ToInt64(tbLogMaxLogfileSize.Text) > int.MaxValue)
                {
                    setStatusError("Number too high.");
                    tbLogMaxLogfileSize.Text = oldMaxLogFileSize;
                }
            }
            catch
            {
                // Any conversion failure quietly restores the previous text without setting a
                // status error.
                tbLogMaxLogfileSize.Text = oldMaxLogFileSize;
            }
        }

        private void btLogMaxLogfileSizeToMB_Click(object sender, EventArgs e)
        {
            string oldMaxLogFileSize = tbLogMaxLogfileSize.Text;
            try
            {
                // The factor is 1024L * 1024 = 1,048,576. For example, 2047 gives 2,146,435,072
                // and is kept, while 2048 gives 2,147,483,648 and is rejected below.
                tbLogMaxLogfileSize.Text = (Convert.ToInt32(tbLogMaxLogfileSize.Text) * 1024L * 1024).ToString();
                tbLogMaxLogfileSize.Focus();
                // A result beyond an int is reported as too high, and the previous text is restored.
                if (Convert.ToInt64(tbLogMaxLogfileSize.Text) > int.MaxValue)
                {
                    setStatusError("Number too high.");
                    tbLogMaxLogfileSize.Text = oldMaxLogFileSize;
                }
            }
            catch
            {
                tbLogMaxLogfileSize.Text = oldMaxLogFileSize;
            }
        }
        /// <summary>
        /// Starting and stopping the service are both ignored while the form is not connected.
        /// </summary>
        private void btnStartService_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            startService();
        }
        private void btnStopService_Click(object sender, EventArgs e)
        {
            if (!connected)
                return;
            stopService();
        }
    }
}
