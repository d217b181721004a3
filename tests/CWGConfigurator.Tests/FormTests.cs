/*
 * Tests the configurator form's registry jobs. Each test gets a new Gateway, which prepares the
 * registry key, folders and files. Start shows the form, and the tests then drive it by reflection
 * on its private fields and handlers, checking the controls and, after Apply or OK, the registry.
 * Calling Start again disposes the form and builds a new one that rereads the registry, so a
 * second Start shows what was saved. Uninstall runs the program's entry point with -uninstall by
 * reflection and is shared with IISTests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Solbetec.LDRConfigurator;
using Solbetec.ValbeFen;
using Xunit;

namespace CWGConfigurator.Tests
{
    /// <summary>
    /// The registry jobs through the form as Main makes it.
    /// </summary>
    public class FormTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so every test gets its own folder and a freshly
        /// rebuilt registry key.
        /// </summary>
        readonly Gateway g = new Gateway();

        public void Dispose()
        {
            g.Dispose();
        }

        static RegistryKey Open(string path)
        {
            // The path must start with a backslash, or be empty for the key itself; OpenSubKey
            // returns null for a missing key, which Assert.Null relies on.
            return Registry.LocalMachine.OpenSubKey(Gateway.Key + path);
        }

        [Fact]
        public void StartShowsTheConfigurationWithDefaultsAndEveryTab()
        {
            g.Start();
            Assert.Equal("connected", g.Status);
            // Gateway writes none of these values, so the form shows its defaults, e.g. 30000 for
            // the connect timeout.
            Assert.Equal("30000", g.Get<TextBox>("tbinetConnectTimeout").Text);
            Assert.Equal("6 Good (default)", g.Get<ComboBox>("cobGeneralCompressionLevel").Text);
            Assert.Equal("+ Informations", g.Get<ComboBox>("cbLogLevel").Text);
            // The list comes from the subkeys of Proxies, where Gateway created only proxy1.
            Assert.Equal(new object[] { "proxy1" }, g.Get<ListBox>("lbProxies").Items.Cast());
            TabControl tabs = g.Get<TabControl>("tabControl1");
            Assert.Equal(7, tabs.TabPages.Count);
            // Selecting each page in turn runs whatever code a tab change triggers; any exception
            // there fails the test.
            foreach (TabPage page in tabs.TabPages)
                tabs.SelectedTab = page;
            // The site's module (CookieSession) gives its sub-tabs.
            Assert.Equal(8, g.Get<TabControl>("tcSiteProperties").TabPages.Count);
        }

        [Fact]
        public void ProxiesAreAddedRenamedDeletedButNotTheLastAndApplied()
        {
            g.Start();
            ListBox proxies = g.Get<ListBox>("lbProxies");
            g.Click("btProxyAdd_Click");
            Assert.Equal(2, proxies.Items.Count);
            // The name and host edits go to the proxy just added, which is why the list later
            // shows "backup" once proxy1 is deleted.
            g.Edit(g.Get<TextBox>("tbProxyName"), "backup");
            g.Edit(g.Get<TextBox>("tbProxyHost"), "proxy.example");
            proxies.SelectedItem = "proxy1";
            g.Click("btProxyDelete_Click");
            Assert.Equal(new object[] { "backup" }, proxies.Items.Cast());
            // Deleting the last proxy opens a message box; Answer closes it with OK and returns
            // its text.
            string message = Gateway.Answer(DialogResult.OK, () => g.Click("btProxyDelete_Click"));
            Assert.Equal("You can not delete the last Proxy Server.", message);
            g.Click("buttonApply_Click");

            // A new form rereads the registry, so Apply must have renamed the proxy, stored its
            // host and removed proxy1's subkey.
            g.Start();
            Assert.Equal(new object[] { "backup" }, g.Get<ListBox>("lbProxies").Items.Cast());
            Assert.Equal("proxy.example", g.Get<TextBox>("tbProxyHost").Text);
            Assert.Null(Open(@"\Proxies\proxy1"));
        }

        [Fact]
        public void SitesTakeTheirModulesTabsVariablesAndDataModifiers()
        {
            g.Start();
            TabControl siteTabs = g.Get<TabControl>("tcSiteProperties");
            // The site's module decides its sub-tabs: HTTPAuth gives five, CookieSession eight.
            g.Edit(g.Get<ComboBox>("cobSiteModuleName"), "HTTPAuth");
            Assert.Equal(new[] { "General", "Authentication", "HTTP Auth", "Forwarding", "Data Modifiers" }, Texts(siteTabs));
            g.Edit(g.Get<ComboBox>("cobSiteModuleName"), "CookieSession");
            Assert.Equal(8, siteTabs.TabPages.Count);

            g.Click("btLoginVariableAdd_Click");
            g.Edit(g.Get<TextBox>("tbLoginVariableName"), "user");
            Assert.Equal(new object[] { "user" }, g.Get<ListBox>("lbLoginVariables").Items.Cast());

            // The data modifier list is a control with handlers of its own, so its buttons are
            // clicked through the Click overload that takes an owner.
            ctlDNEntriesList modifiers = g.Get<ctlDNEntriesList>("dnelDataModifiers");
            g.Click(modifiers, "btAdd_Click");
            g.Click(modifiers, "btAdd_Click");
            // The name goes to the entry added last, and moving it up puts it first; the registry
            // then stores the entries with a three-digit position prefix, 001_cookies then
            // 002_DataModifiers.
            g.Edit(g.Get<TextBox>("tbSiteConfigDataModifiersName"), "cookies");
            g.Click(modifiers, "btMoveUp_Click");
            Assert.Equal("cookies", modifiers.Items[0].ToString());

            // The added site is the one deleted, so after Apply only intranet is left under Sites.
            g.Click("btSiteAdd_Click");
            Assert.Equal(2, g.Get<ListBox>("lbSites").Items.Count);
            g.Click("btSiteDelete_Click");
            g.Click("buttonApply_Click");

            Assert.Equal(new[] { "intranet" }, Open(@"\Sites").GetSubKeyNames());
            Assert.Equal("CookieSession", Open(@"\Sites\intranet").GetValue("moduleName"));
            Assert.NotNull(Open(@"\Sites\intranet\Configuration\Variables\user"));
            Assert.NotNull(Open(@"\Sites\intranet\Configuration\DataModifiers\001_cookies"));
            Assert.NotNull(Open(@"\Sites\intranet\Configuration\DataModifiers\002_DataModifiers"));
        }

        [Fact]
        public void GeneralAndLogSettingsAreAppliedAndRefusedValuesGetTheirMessage()
        {
            g.Start();
            g.Edit(g.Get<TextBox>("tbinetConnectTimeout"), "15000");
            CheckBox compression = g.Get<CheckBox>("cbGeneralEnableCompression");
            // Turning compression on enables the level box.
            g.Edit(compression, "true");
            Assert.True(g.Get<ComboBox>("cobGeneralCompressionLevel").Enabled);

            TextBox size = g.Get<TextBox>("tbLogMaxLogfileSize");
            // A refused conversion sets "Number too high." in the status and leaves the text as it
            // was; 4 converted to KB becomes 4096, i.e. 4 × 1024.
            g.Edit(size, "3000");
            g.Click("btLogMaxLogfileSizeToMB_Click");
            Assert.Equal("Number too high.", g.Status);
            Assert.Equal("3000", size.Text);
            g.Edit(size, "4");
            g.Click("btLogMaxLogfileSizeToKB_Click");
            Assert.Equal("4096", size.Text);
            g.Click("btLogMaxLogfileSizeToMB_Click");
            Assert.Equal("Number too high.", g.Status);
            Assert.Equal("4096", size.Text);
            // The value is typed again so the validated 4096 is what Apply stores.
            g.Edit(size, "4096");

            // A site proxy name that no proxy has is reported in the status, with the two spaces
            // as shown, and the test goes on to Apply.
            g.Edit(g.Get<TextBox>("tbSiteProxies"), "proxy1, nosuch");
            Assert.Equal("Proxy  nosuch not found", g.Status);
            g.Click("buttonApply_Click");

            // Numbers are written as DWORD values, which the registry returns as int.
            Assert.Equal(15000, Open("").GetValue("inetConnectTimeout"));
            Assert.Equal(4096, Open(@"\Log").GetValue("maxLogFileSize"));
            Assert.Equal(1, Open("").GetValue("EnableCompression"));
        }

        [Fact]
        public void ServiceStartsAndStopsAndLicenceAndFilesShow()
        {
            // Each line of the service file holds the service name, its state and its start type.
            File.WriteAllText(g.Services, "W3SVC stopped demand\n");
            Directory.CreateDirectory(Path.Combine(g.Install, "key"));
            // A key file whose contents are not a key makes the licence box show its rejection
            // message.
            File.WriteAllText(Path.Combine(g.Install, "key/Evaluation.key803"), "not a key");
            g.Start();
            Label status = g.Get<Label>("lbServiceStatus");
            Assert.Equal("STOPPED", status.Text);
            g.Click("btnStartService_Click");
            // Starting the service rewrites its line to running, keeping the start type.
            Assert.Equal("W3SVC running demand", File.ReadAllText(g.Services).Trim());
            // The status label changes only on the timer tick, so the tick handler is called
            // directly after each start and stop.
            g.Click("tStatusUpdate_Tick");
            Assert.Equal("RUNNING", status.Text);
            g.Click("btnStopService_Click");
            g.Click("tStatusUpdate_Tick");
            Assert.Equal("STOPPED", status.Text);

            Assert.Equal("Licence key file \"Evaluation.key803\" is not a valid licence key for product 803.", g.Get<TextBox>("tbLicInfo").Text);
            DataGridView files = g.Get<DataGridView>("dgvFiles");
            Assert.Equal("DranolinWebGateway.dll", files.Rows[0].Cells[0].Value);
            // The install folder's isapi/bin is empty, so the gateway DLL in the first row is
            // reported as missing.
            Assert.Equal("Missing", files.Rows[0].Cells[5].Value.ToString());
        }

        [Fact]
        public void CancelKeepsTheFormWhenChangesStayAndOkAppliesThem()
        {
            g.Start();
            g.Edit(g.Get<TextBox>("tbLogoutURL"), "https://portal.example/bye");
            // Cancel with unsaved changes asks first; answering No keeps the form open and writes
            // nothing.
            string question = Gateway.Answer(DialogResult.No, () => g.Click("buttonCancel_Click"));
            Assert.Equal("Do you really want to discard the chances?", question);
            Assert.True(g.form.Visible);
            Assert.Null(Open("").GetValue("logoutURL"));

            g.Click("buttonOK_Click");
            Assert.Equal("https://portal.example/bye", Open("").GetValue("logoutURL"));
            // OK applies and then closes the form, after which it is either disposed or hidden.
            Assert.True(g.form.IsDisposed || !g.form.Visible);
        }

        [Fact]
        public void MissingKeyOrInstallPathIsReported()
        {
            // Only the Sites subkey is recreated, so the key exists without either install path
            // value.
            Registry.LocalMachine.DeleteSubKeyTree(Gateway.Key);
            Registry.LocalMachine.CreateSubKey(Gateway.Key + @"\Sites");
            g.Start();
            Assert.StartsWith("Neither \"path\" nor \"imagePath\" found", g.Status);
            // Invoke wraps whatever Main throws in a TargetInvocationException; the program's own
            // message is on the inner exception.
            TargetInvocationException uninstall = Assert.Throws<TargetInvocationException>(() => Uninstall());
            Assert.StartsWith("Error \"Path\" not found", uninstall.InnerException.Message);

            // With the whole key gone, the form reports the missing key itself.
            Registry.LocalMachine.DeleteSubKeyTree(Gateway.Key);
            g.Start();
            Assert.Equal("Key \"HKLM\\SOFTWARE\\Solbetec\\SignOn Solutions 2012\\Web Gateway\" not found. Product seems to be improperly installed.", g.Status);
        }

        internal static void Uninstall()
        {
            // Main is non-public and static, so it is looked up through the configurator's
            // assembly and invoked with the -uninstall argument and no instance.
            typeof(WGConfigurator).Assembly.GetType("Solbetec.LDRConfigurator.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[] { "-uninstall" } });
        }

        static string[] Texts(TabControl tabs)
        {
            string[] texts = new string[tabs.TabPages.Count];
            for (int i = 0; i < texts.Length; i++)
                texts[i] = tabs.TabPages[i].Text;
            return texts;
        }
    }

    static class ItemsExtension
    {
        /// <summary>
        /// Copies the items into an array so Assert.Equal can compare them element by element.
        /// </summary>
        public static object[] Cast(this ListBox.ObjectCollection items)
        {
            object[] result = new object[items.Count];
            items.CopyTo(result, 0);
            return result;
        }
    }
}
