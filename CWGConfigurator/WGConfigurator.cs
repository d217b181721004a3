/*
 * Builds and reshapes the in-memory configuration tree of a gateway site for the form's editor,
 * using DataNode children and DataAttribute entries that each carry a change state. Each
 * ConfigSetDefaultSiteConfiguration* method first parks or deletes every attribute and child of
 * the site's "Configuration" node. It then calls the ConfigSiteAddEnable* helpers and
 * ConfigReenableOrCreateDataArribute to bring back the entries its site type needs. Revived
 * entries keep their values and get a state matching whether they changed, while the rest stay
 * _TEMP or _DELETE. Two factories build fresh variable and data modifier nodes with default
 * attributes.
 */
using System;
using Solbetec.ValbeFen;
using Solbetec.Data;

namespace Solbetec.LDRConfigurator
{
	public partial class WGConfigurator : ConnectableForm
	{
		#region Designer generated Code
		/// <summary> 
		/// Alle verwendeten Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing is true, while base.Dispose runs
			// in both cases so the base form can free its own resources.
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Data management helper functions
		/// <summary>
		/// Builds a new variable node marked _NEW under the Variables path, with default attributes
		/// for extracting a value from a page.
		/// </summary>
		private DataNode ConfigGetDefaultVariable()
		{
			Random r = new Random();
			// The name suffix comes from r.Next(100000), so it lies in 0 to 99999, giving names
			// like "Var_4821". The "<Site>" segment of the path is literal text here and is not
			// replaced.
			DataNode variable = new DataNode("HKLM\\SOFTWARE\\Solbetec\\SignOn Solutions 2012\\Web Gateway\\Sites\\<Site>\\Configuration\\Variables", "Var_"+r.Next(100000));
			// Gives the new node the form's dpr, since it is built by path rather than under an
			// existing parent node.
			variable.dp = dpr;
			variable.state = DataNode.State._NEW;
			// The regex matches an input tag with name="test" followed by a value attribute and
			// captures the value text in group 1. The formatter "$1" then emits that group.
			variable.addEntry(new DataAttribute("expression", "<input .*?name=\"test\" .*?value=\"([^\"]*)\"[^>]*>", DataAttribute.State._NEW));
			variable.addEntry(new DataAttribute("formatter", "$1", DataAttribute.State._NEW));
			variable.addEntry(new DataAttribute("index", 0, DataAttribute.State._NEW));
			variable.addEntry(new DataAttribute("flags", 0, DataAttribute.State._NEW));
			// source is 0 here, while the data modifier default uses 1. The expression, formatter,
			// index and flags defaults are the same in both factories.
			variable.addEntry(new DataAttribute("source", 0, DataAttribute.State._NEW));
			return variable;
		}
		/// <summary>
		/// Builds a data modifier node the same way as a variable. It adds three trigger texts
		/// (URL, header, content), each with an enabled flag of 0, and a hold flag of 0.
		/// </summary>
		private DataNode ConfigGetDefaultDataModifier()
		{
			Random r = new Random();
			// Uses the same 0 to 99999 random suffix, giving names like "DataModifier_731".
			DataNode dataModifier = new DataNode("HKLM\\SOFTWARE\\Solbetec\\SignOn Solutions 2012\\Web Gateway\\Sites\\<Site>\\Configuration\\DataModifiers", "DataModifier_"+r.Next(100000));
			dataModifier.dp = dpr;
			dataModifier.state = DataNode.State._NEW;
			dataModifier.addEntry(new DataAttribute("triggerTextURL", "", DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("triggerTextURLEnabled", 0, DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("triggerTextHeader", "", DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("triggerTextHeaderEnabled", 0, DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("triggerTextContent", "", DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("triggerTextContentEnabled", 0, DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("expression", "<input .*?name=\"test\" .*?value=\"([^\"]*)\"[^>]*>", DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("formatter", "$1", DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("index", 0, DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("flags", 0, DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("source", 1, DataAttribute.State._NEW));
			dataModifier.addEntry(new DataAttribute("hold", 0, DataAttribute.State._NEW));
			return dataModifier;
		}
		#endregion
		#region Site configuration employe mask
		/// <summary>
		/// Revives one attribute after a reset loop, or creates it with defaultValue. Trace: an
		/// attribute loaded as _UNMODIFIED is set to _DELETE by the reset. Here it is found, is not
		/// _TEMP, and its oldValue is compared with value, so it returns to _UNMODIFIED if they are
		/// equal or to _MODIFIED if it was edited. An attribute that was _NEW before the reset was
		/// parked as _TEMP and simply becomes _NEW again, keeping its value.
		/// </summary>
		private static void ConfigReenableOrCreateDataArribute(DataNode dnSiteConfiguration, string dataAttributeName, object defaultValue)
		{
			DataAttribute da = dnSiteConfiguration.getEntryByName(dataAttributeName);
			// When the plain lookup finds nothing, a parked copy may still be found by the second
			// lookup. The new attribute takes that copy's value so earlier input carries over, and
			// the copy is marked _DELETE so only one attribute of that name stays active.
			if (da == null)
			{
				// Check for _TEMP attribute
				DataAttribute da_temp = dnSiteConfiguration.getEntryByName(dataAttributeName, true);
				da = dnSiteConfiguration.addEntry(new DataAttribute(dataAttributeName, defaultValue, DataAttribute.State._NEW));
				if (da_temp != null)
				{
					da.value = da_temp.value;
					da_temp.state = DataAttribute.State._DELETE;
				}
			}
			else
			{
				if (da.state == DataAttribute.State._TEMP)
				{
					da.state = DataAttribute.State._NEW;
				}
				else
				{
					if (da.oldValue == da.value)
					{
						da.state = DataAttribute.State._UNMODIFIED;
					}
					else
					{
						da.state = DataAttribute.State._MODIFIED;
					}
				}
			}
		}
		/// <summary>
		/// Restores the forwarding attributes with their defaults, for example dstPort 80 and
		/// supportDecompression 1, and makes sure a DataModifiers child is active.
		/// </summary>
		private void ConfigSiteAddEnableForwarding(DataNode siteConfiguration)
		{
			ConfigReenableOrCreateDataArribute(siteConfiguration, "dstHost", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "dstPort", 80);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "dstFlags", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "dstFlagsUsage", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "dstSecurityFlags", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "supportDecompression", 1);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "contentTypesFilterType", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "contentTypesFilter", new string[] { "text/", "__NOT_SET__" });

			// Add datamodifiers node if necessary
			DataNode dnModifiers;
			// For an existing DataModifiers child, _TEMP returns to _NEW. _DELETE returns to
			// _MODIFIED if its relative name differs from the loaded one (_old_rDN vs _rDN), or to
			// _UNMODIFIED otherwise. Any other state is left unchanged.
			if (siteConfiguration.childs.TryGetValue("DataModifiers", out dnModifiers))
			{
				if (dnModifiers.state==DataNode.State._TEMP)
				{
					dnModifiers.state = DataNode.State._NEW;
				}
				else if (dnModifiers.state==DataNode.State._DELETE)
				{
					if (dnModifiers._old_rDN != dnModifiers._rDN)
					{
						dnModifiers.state = DataNode.State._MODIFIED;
					}
					else
					{
						dnModifiers.state = DataNode.State._UNMODIFIED;
					}
				}
			}
			else
			{
				// With no child present, a new one is constructed with siteConfiguration as its
				// parent and marked _NEW.
				dnModifiers = new DataNode(siteConfiguration, "DataModifiers");
				dnModifiers.state = DataNode.State._NEW;
			}
		}
		/// <summary>
		/// Restores the login page attributes. The loginHeader default keeps %SITENAME% as literal
		/// text in the stored value.
		/// </summary>
		private void ConfigSiteAddEnableSolbetecLoginPage(DataNode siteConfiguration)
		{
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginHeader", "Anmeldung an %SITENAME%");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "hideDomainInput", 1);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "ensureTopframe", 1);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "proxies", "");
		}
		/// <summary>
		/// Variant for a site type without login page attributes, which restores only proxies.
		/// </summary>
		private void ConfigSiteAddEnableSolbetecLoginPageNOGUI(DataNode siteConfiguration)
		{
			ConfigReenableOrCreateDataArribute(siteConfiguration, "proxies", "");
		}
		/// <summary>
		/// Restores the login detection triggers, the Variables child, the logout detection
		/// triggers, the login data modifier triggers, the logout redirect URL and an empty
		/// logoutSetCookie list. Each trigger text defaults to "" with its enabled flag at 0.
		/// </summary>
		private void ConfigSiteAddEnableLoginLogoutDetection(DataNode siteConfiguration)
		{
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDetectTextURL", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDetectTextURLEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDetectTextHeader", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDetectTextHeaderEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDetectTextContent", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDetectTextContentEnabled", 0);

			// Add login variables node if necessary
			DataNode dnVariables;
			// Applies the same state rules as the DataModifiers child in
			// ConfigSiteAddEnableForwarding.
			if (siteConfiguration.childs.TryGetValue("Variables", out dnVariables))
			{
				if (dnVariables.state==DataNode.State._TEMP)
				{
					dnVariables.state = DataNode.State._NEW;
				}
				else if (dnVariables.state==DataNode.State._DELETE)
				{
					if (dnVariables._old_rDN != dnVariables._rDN)
					{
						dnVariables.state = DataNode.State._MODIFIED;
					}
					else
					{
						dnVariables.state = DataNode.State._UNMODIFIED;
					}
				}
			}
			else
			{
				dnVariables = new DataNode(siteConfiguration, "Variables");
				dnVariables.state = DataNode.State._NEW;
			}

			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutDetectTextURL", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutDetectTextURLEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutDetectTextHeader", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutDetectTextHeaderEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutDetectTextContent", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutDetectTextContentEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDataModifierURL", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDataModifierURLEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDataModifierHeader", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDataModifierHeaderEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDataModifierContent", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginDataModifierContentEnabled", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutRedirectURL", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "logoutSetCookie", new string[] {});
		}
		/// <summary>
		/// Site type that keeps only the login page attributes. No child node is revived, so every
		/// child ends up _TEMP or _DELETE.
		/// </summary>
		private void ConfigSetDefaultSiteConfigurationSyncClient(DataNode site)
		{
			// The site must already have a "Configuration" child, since this method does not
			// create one.
			DataNode siteConfiguration = site.childs["Configuration"];

			// Remove attributes
			for (int i = 0; i < siteConfiguration.entries.Count; i++)
			{
				// In the reset step, unsaved _NEW entries are parked as _TEMP so their values can
				// be revived, and stored entries become _DELETE. Entries that are already _TEMP
				// stay parked. This has to run before the helpers below, or the entries they
				// revive would be marked again.
				if (siteConfiguration.entries[i].state == DataAttribute.State._NEW)
				{
					siteConfiguration.entries[i].state = DataAttribute.State._TEMP;
				}
				else
				{
					if (siteConfiguration.entries[i].state != DataAttribute.State._TEMP)
					{
						siteConfiguration.entries[i].state = DataAttribute.State._DELETE;
					}
				}
			}

			// Remove childs
			foreach (DataNode c in siteConfiguration.childs.Values)
			{
				// Child nodes get the same reset as attributes, based on their DataNode state.
				if (c.state == DataNode.State._NEW)
				{
					c.state = DataNode.State._TEMP;
				}
				else
				{
					if (c.state != DataNode.State._TEMP)
					{
						c.state = DataNode.State._DELETE;
					}
				}
			}

			// The needed attributes are revived only now, and anything this helper does not name
			// stays removed.
			ConfigSiteAddEnableSolbetecLoginPage(siteConfiguration);
		}
		/// <summary>
		/// Plain forwarding type: after the reset, it restores only the forwarding attributes and
		/// the DataModifiers child.
		/// </summary>
		private void ConfigSetDefaultSiteConfigurationForward(DataNode site)
		{
			DataNode siteConfiguration = site.childs["Configuration"];

			// Remove attributes
			for (int i = 0; i < siteConfiguration.entries.Count; i++)
			{
				if (siteConfiguration.entries[i].state == DataAttribute.State._NEW)
				{
					siteConfiguration.entries[i].state = DataAttribute.State._TEMP;
				}
				else
				{
					if (siteConfiguration.entries[i].state != DataAttribute.State._TEMP)
					{
						siteConfiguration.entries[i].state = DataAttribute.State._DELETE;
					}
				}
			}

			// Remove childs
			foreach (DataNode c in siteConfiguration.childs.Values)
			{
				if (c.state == DataNode.State._NEW)
				{
					c.state = DataNode.State._TEMP;
				}
				else
				{
					if (c.state != DataNode.State._TEMP)
					{
						c.state = DataNode.State._DELETE;
					}
				}
			}

			ConfigSiteAddEnableForwarding(siteConfiguration);
		}
		/// <summary>
		/// After the reset, restores forwarding, login and logout detection with the Variables
		/// child, and the login page attributes.
		/// </summary>
		private void ConfigSetDefaultSiteConfigurationCAisd(DataNode site)
		{
			DataNode siteConfiguration = site.childs["Configuration"];

			// Remove attributes
			for (int i = 0; i < siteConfiguration.entries.Count; i++)
			{
				if (siteConfiguration.entries[i].state == DataAttribute.State._NEW)
				{
					siteConfiguration.entries[i].state = DataAttribute.State._TEMP;
				}
				else
				{
					if (siteConfiguration.entries[i].state != DataAttribute.State._TEMP)
					{
						siteConfiguration.entries[i].state = DataAttribute.State._DELETE;
					}
				}
			}

			// Remove childs
			foreach (DataNode c in siteConfiguration.childs.Values)
			{
				if (c.state == DataNode.State._NEW)
				{
					c.state = DataNode.State._TEMP;
				}
				else
				{
					if (c.state != DataNode.State._TEMP)
					{
						c.state = DataNode.State._DELETE;
					}
				}
			}

			ConfigSiteAddEnableForwarding(siteConfiguration);
			ConfigSiteAddEnableLoginLogoutDetection(siteConfiguration);
			ConfigSiteAddEnableSolbetecLoginPage(siteConfiguration);
		}
		/// <summary>
		/// Same as the CAisd type, plus login request attributes placed between detection and login
		/// page.
		/// </summary>
		private void ConfigSetDefaultSiteConfigurationCookieSession(DataNode site)
		{
			DataNode siteConfiguration = site.childs["Configuration"];

			// Remove attributes
			for (int i = 0; i < siteConfiguration.entries.Count; i++)
			{
				if (siteConfiguration.entries[i].state == DataAttribute.State._NEW)
				{
					siteConfiguration.entries[i].state = DataAttribute.State._TEMP;
				}
				else
				{
					if (siteConfiguration.entries[i].state != DataAttribute.State._TEMP)
					{
						siteConfiguration.entries[i].state = DataAttribute.State._DELETE;
					}
				}
			}

			// Remove childs
			foreach (DataNode c in siteConfiguration.childs.Values)
			{
				if (c.state == DataNode.State._NEW)
				{
					c.state = DataNode.State._TEMP;
				}
				else
				{
					if (c.state != DataNode.State._TEMP)
					{
						c.state = DataNode.State._DELETE;
					}
				}
			}

			ConfigSiteAddEnableForwarding(siteConfiguration);
			ConfigSiteAddEnableLoginLogoutDetection(siteConfiguration);
			// Defaults are loginURL "", loginRequestMethod 0, postData "" and
			// useUIDInsteadOfUsername 0.
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginURL", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "loginRequestMethod", 0);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "postData", "");
			ConfigReenableOrCreateDataArribute(siteConfiguration, "useUIDInsteadOfUsername", 0);
			ConfigSiteAddEnableSolbetecLoginPage(siteConfiguration);
		}
		/// <summary>
		/// Runs the cookie session reset and defaults first, then adds superchallenged = 1. The
		/// order matters because the reset inside that call would otherwise park or delete
		/// superchallenged.
		/// </summary>
		private void ConfigSetDefaultSiteConfigurationTypo3(DataNode site)
		{
			ConfigSetDefaultSiteConfigurationCookieSession(site);
			DataNode siteConfiguration = site.childs["Configuration"];
			ConfigReenableOrCreateDataArribute(siteConfiguration, "superchallenged", 1);
		}
		/// <summary>
		/// Forwarding plus the login page attributes, and usernameTemplate defaulting to
		/// "%USERNAME%".
		/// </summary>
		private void ConfigSetDefaultSiteConfigurationHttpAuth(DataNode site)
		{
			DataNode siteConfiguration = site.childs["Configuration"];

			// Remove attributes
			for (int i = 0; i < siteConfiguration.entries.Count; i++)
			{
				if (siteConfiguration.entries[i].state == DataAttribute.State._NEW)
				{
					siteConfiguration.entries[i].state = DataAttribute.State._TEMP;
				}
				else
				{
					if (siteConfiguration.entries[i].state != DataAttribute.State._TEMP)
					{
						siteConfiguration.entries[i].state = DataAttribute.State._DELETE;
					}
				}
			}

			// Remove childs
			foreach (DataNode c in siteConfiguration.childs.Values)
			{
				if (c.state == DataNode.State._NEW)
				{
					c.state = DataNode.State._TEMP;
				}
				else
				{
					if (c.state != DataNode.State._TEMP)
					{
						c.state = DataNode.State._DELETE;
					}
				}
			}

			ConfigSiteAddEnableForwarding(siteConfiguration);
			ConfigSiteAddEnableSolbetecLoginPage(siteConfiguration);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "usernameTemplate", "%USERNAME%");
		}
		/// <summary>
		/// Forwarding plus only the proxies attribute of the login page, with userCacheTTL
		/// defaulting to 5.
		/// </summary>
		private void ConfigSetDefaultSiteConfigurationPNAgent(DataNode site)
		{
			DataNode siteConfiguration = site.childs["Configuration"];

			// Remove attributes
			for (int i = 0; i < siteConfiguration.entries.Count; i++)
			{
				if (siteConfiguration.entries[i].state == DataAttribute.State._NEW)
				{
					siteConfiguration.entries[i].state = DataAttribute.State._TEMP;
				}
				else
				{
					if (siteConfiguration.entries[i].state != DataAttribute.State._TEMP)
					{
						siteConfiguration.entries[i].state = DataAttribute.State._DELETE;
					}
				}
			}

			// Remove childs
			foreach (DataNode c in siteConfiguration.childs.Values)
			{
				if (c.state == DataNode.State._NEW)
				{
					c.state = DataNode.State._TEMP;
				}
				else
				{
					if (c.state != DataNode.State._TEMP)
					{
						c.state = DataNode.State._DELETE;
					}
				}
			}

			ConfigSiteAddEnableForwarding(siteConfiguration);
			ConfigSiteAddEnableSolbetecLoginPageNOGUI(siteConfiguration);
			ConfigReenableOrCreateDataArribute(siteConfiguration, "userCacheTTL", 5);
		}
		#endregion
	}
}
