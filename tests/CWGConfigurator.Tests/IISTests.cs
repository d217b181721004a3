/*
 * Tests the configurator's IIS jobs on applicationHost.config. The constructor rewrites the file
 * before any form starts, adding a plain virtual directory and two gateway directories with their
 * handler locations. Tests select tree nodes, toggle checkboxes or click handlers, and read the
 * XML back by XPath right after each change, because the form writes the file as changes are made.
 * Find reloads the file on every call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace CWGConfigurator.Tests
{
    /// <summary>
    /// The IIS 7.5 jobs (the stand-in reports Windows Server 2008 R2) on the test's
    /// applicationHost.config: "Default Web Site" with a plain folder "images" and a plain virtual
    /// directory with settings of its own, "Shop" (SSL required) with the gateway's directory "gw"
    /// and an application "app" with the gateway's directory "gw2".
    /// </summary>
    public class IISTests : IDisposable
    {
        readonly Gateway g = new Gateway();
        /// <summary>
        /// The exact path is compared in scriptProcessor and restriction entries, so it is built
        /// with backslashes just as the XML holds it.
        /// </summary>
        string Dll { get { return g.Install + @"\isapi\bin\DranolinWebGateway.dll"; } }

        public IISTests()
        {
            // A location that clears inherited handlers and sends every request to the DLL through
            // IsapiModule; it is reused for Shop/app/gw2 by replacing the path.
            string gwLocation = @"  <location path=""Shop/gw"">
    <system.webServer>
      <handlers>
        <clear />
        <add name=""Solbetec WebGateway 2012 (*/*)"" path=""*"" verb=""*"" modules=""IsapiModule"" scriptProcessor=""" + Dll + @""" resourceType=""Unspecified"" />
      </handlers>
    </system.webServer>
  </location>
";
            // Each Replace relies on the exact text in AppHostXml and silently does nothing if
            // that text changes; the result adds /docs to Default Web Site, /gw to Shop's root
            // application, and a new /app application holding /gw2.
            string xml = Gateway.AppHostXml
                .Replace(@"physicalPath=""%SystemDrive%\inetpub\wwwroot"" />", @"physicalPath=""%SystemDrive%\inetpub\wwwroot"" />
          <virtualDirectory path=""/docs"" physicalPath=""%SystemDrive%\docs"" />")
                .Replace(@"physicalPath=""%SystemDrive%\inetpub\shop"" />", @"physicalPath=""%SystemDrive%\inetpub\shop"" />
          <virtualDirectory path=""/gw"" physicalPath=""" + g.Install + @"\isapi\bin"" />
        </application>
        <application path=""/app"">
          <virtualDirectory path=""/"" physicalPath=""%SystemDrive%\inetpub\shop\app"" />
          <virtualDirectory path=""/gw2"" physicalPath=""" + g.Install + @"\isapi\bin"" />")
                .Replace("</configuration>", @"  <location path=""Default Web Site/docs"">
    <system.webServer>
      <directoryBrowse enabled=""true"" />
    </system.webServer>
  </location>
" + gwLocation + gwLocation.Replace("Shop/gw", "Shop/app/gw2") + "</configuration>");
            File.WriteAllText(g.AppHost, xml);
        }

        public void Dispose()
        {
            g.Dispose();
        }

        TreeView Tree { get { return g.Get<TreeView>("tvIISDirectories"); } }

        XmlNodeList Find(string xpath)
        {
            return g.ReadAppHost().SelectNodes(xpath);
        }

        [Fact]
        public void TreeListsSitesAndGatewayDirectoriesWithTheirUrls()
        {
            g.Start();
            Assert.Equal(2, Tree.Nodes.Count);
            // /docs does not point at the gateway folder and images is a plain folder, so Default
            // Web Site has no child nodes; only gateway directories are listed.
            Assert.Equal(0, Tree.Nodes["Default Web Site"].Nodes.Count);
            TreeNode gw = Tree.Nodes["Shop"].Nodes[0];
            Assert.Equal("gw", gw.Text);
            Tree.SelectedNode = gw;
            // The link uses Shop's https binding, with host and port from its bindingInformation,
            // followed by the directory and the DLL name; the second link adds ?STATUS.
            Assert.Equal("https://10.1.2.3:8443/gw/DranolinWebGateway.dll", g.Get<LinkLabel>("llIIsWebSyncClientLink").Text);
            Assert.Equal("https://10.1.2.3:8443/gw/DranolinWebGateway.dll?STATUS", g.Get<LinkLabel>("llIIsWebSyncClientLink2").Text);
            // A directory of an application is listed by its path in the site.
            Tree.SelectedNode = Tree.Nodes["Shop"].Nodes[1];
            Assert.Equal("https://10.1.2.3:8443/app/gw2/DranolinWebGateway.dll", g.Get<LinkLabel>("llIIsWebSyncClientLink").Text);
        }

        [Fact]
        public void ModuleIsAllowedAndDisallowedInTheRestrictionList()
        {
            g.Start();
            CheckBox module = g.Get<CheckBox>("cbIISEnableModule");
            Assert.False(module.Checked);
            // Checking the box writes a restriction entry with allowed="true"; unchecking sets it
            // to "false" instead of removing it, so exactly one entry remains.
            module.Checked = true;
            XmlElement entry = (XmlElement)Find("//isapiCgiRestriction/add").Item(0);
            Assert.Equal(Dll, entry.GetAttribute("path"));
            Assert.Equal("true", entry.GetAttribute("allowed"));
            module.Checked = false;
            Assert.Equal("false", ((XmlElement)Find("//isapiCgiRestriction/add").Item(0)).GetAttribute("allowed"));
            Assert.Equal(1, Find("//isapiCgiRestriction/add").Count);

            // Allowed meanwhile by another program: allowing it here keeps the one entry.
            File.WriteAllText(g.AppHost, File.ReadAllText(g.AppHost).Replace(@"allowed=""false""", @"allowed=""true"""));
            module.Checked = true;
            Assert.Equal(1, Find("//isapiCgiRestriction/add").Count);
        }

        [Fact]
        public void GatewayIsMappedForTheWholeSiteAndRemoved()
        {
            g.Start();
            Tree.SelectedNode = Tree.Nodes["Default Web Site"];
            CheckBox root = g.Get<CheckBox>("cbIISEnableForRoot");
            root.Checked = true;
            // add[1] is the first handler in the site's location, so the gateway mapping must come
            // before the inherited ones.
            XmlElement handler = (XmlElement)Find("/configuration/location[@path='Default Web Site']/system.webServer/handlers/add[1]").Item(0);
            Assert.Equal("Solbetec WebGateway 2012 (/)", handler.GetAttribute("name"));
            Assert.Equal(Dll, handler.GetAttribute("scriptProcessor"));
            // The site's other handlers are kept behind it.
            Assert.Equal(1, Find("/configuration/location[@path='Default Web Site']//add[@name='StaticFile']").Count);
            // The node's image index goes from 0 to 4 while the site is mapped.
            Assert.Equal(4, Tree.Nodes["Default Web Site"].ImageIndex);

            // Selecting the node again makes the checkbox read its state back from the file.
            Tree.SelectedNode = Tree.Nodes["Default Web Site"];
            Assert.True(root.Checked);
            root.Checked = false;
            Assert.Equal(0, Find("//add[@scriptProcessor and @path='*' and @name='Solbetec WebGateway 2012 (/)']").Count);
            Assert.Equal(0, Tree.Nodes["Default Web Site"].ImageIndex);

            // A site whose folder is another site's virtual directory, read first (Shop's root is
            // Default Web Site's /docs), keeps its own mapping.
            File.WriteAllText(g.AppHost, File.ReadAllText(g.AppHost).Replace(@"%SystemDrive%\inetpub\shop""", @"%SystemDrive%\docs"""));
            g.Start();
            Tree.SelectedNode = Tree.Nodes["Shop"];
            root = g.Get<CheckBox>("cbIISEnableForRoot");
            root.Checked = true;
            Assert.Equal(1, Find("/configuration/location[@path='Shop']//add[@name='Solbetec WebGateway 2012 (/)']").Count);
            // Switching away and back reloads Shop from the file, and the mapping must still be
            // Shop's own.
            Tree.SelectedNode = Tree.Nodes["Default Web Site"];
            Tree.SelectedNode = Tree.Nodes["Shop"];
            Assert.True(root.Checked);
            Assert.Equal(4, Tree.Nodes["Shop"].ImageIndex);
            root.Checked = false;
            Assert.Equal(0, Find("//add[@name='Solbetec WebGateway 2012 (/)']").Count);
        }

        [Fact]
        public void VirtualDirectoryIsAddedUnlessTheNameExistsAndDeleted()
        {
            g.Start();
            TextBox name = g.Get<TextBox>("tbIISWebGatewayVirtualDir");
            Tree.SelectedNode = Tree.Nodes["Default Web Site"];
            // "Images" is refused although the folder on disk is "images", and "docs" is refused
            // as an existing virtual directory; the status message has two spaces before
            // "already".
            foreach (string taken in new[] { "Images", "docs" })
            {
                name.Text = taken;
                g.Click("btnIISVirtualDirAdd_Click");
                Assert.Equal("A sub entry with the name \"" + taken + "\"  already exists.", g.Status);
            }
            // A slash in the name is refused.
            name.Text = "a/b";
            g.Click("btnIISVirtualDirAdd_Click");
            Assert.Equal("The virtual directory name contains invalid letters.", g.Status);

            name.Text = "wg";
            // OK answers the message box the add shows; the new directory points at the install
            // folder's isapi\bin, gets a handler location and is selected in the tree.
            Gateway.Answer(DialogResult.OK, () => g.Click("btnIISVirtualDirAdd_Click"));
            XmlElement vdir = (XmlElement)Find("//site[@name='Default Web Site']//virtualDirectory[@path='/wg']").Item(0);
            Assert.Equal(g.Install + @"\isapi\bin", vdir.GetAttribute("physicalPath"));
            Assert.Equal(1, Find("/configuration/location[@path='Default Web Site/wg']//add[@scriptProcessor='" + Dll + "']").Count);
            Assert.Equal("wg", Tree.SelectedNode.Text);

            // Delete removes both the virtual directory and its location entry.
            Gateway.Answer(DialogResult.OK, () => g.Click("btnIISVirtualDirDelete_Click"));
            Assert.Equal(0, Find("//virtualDirectory[@path='/wg'] | /configuration/location[@path='Default Web Site/wg']").Count);
            Assert.Equal("The virtual directory \"wg\" has been removed from \"Default Web Site\".", g.Status);
        }

        [Fact]
        public void UninstallRemovesTheGatewayFromIisWithoutAWindow()
        {
            g.Start();
            Tree.SelectedNode = Tree.Nodes["Default Web Site"];
            g.Get<CheckBox>("cbIISEnableModule").Checked = true;
            Tree.SelectedNode = Tree.Nodes["Default Web Site"];
            g.Get<CheckBox>("cbIISEnableForRoot").Checked = true;
            // The form is disposed and the reference cleared so that Gateway.Dispose does not
            // dispose it again; the three mappings are /gw, /gw2 and the root of Default Web Site.
            g.form.Dispose();
            g.form = null;
            Assert.Equal(3, Find("//add[@scriptProcessor='" + Dll + "']").Count);

            // Uninstall must leave the count of open forms unchanged.
            int forms = Application.OpenForms.Count;
            FormTests.Uninstall();
            Assert.Equal(forms, Application.OpenForms.Count);
            // Uninstall removes every gateway handler, directory and location, sets the
            // restriction entry to false instead of deleting it, and leaves /docs and its location
            // alone.
            Assert.Equal(0, Find("//add[@scriptProcessor='" + Dll + "'] | //virtualDirectory[@path='/gw'] | //location[@path='Shop/gw'] | //location[@path='Shop/app/gw2']").Count);
            Assert.Equal("false", ((XmlElement)Find("//isapiCgiRestriction/add").Item(0)).GetAttribute("allowed"));
            Assert.Equal(2, Find("//virtualDirectory[@path='/docs'] | //location[@path='Default Web Site/docs']").Count);
        }
    }
}
