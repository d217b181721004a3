/*
 * Exercises the Solbetec data layer: text-file and registry providers that read a tree of DataNode
 * and DataAttribute objects under a base path and write back the changes marked on them, node
 * naming, default merging, and CDataBinding, which ties Windows Forms controls to attributes. Each
 * test builds its own file, registry key or in-memory nodes. It changes them through the model's
 * own calls so that their states are set, then checks the stored result or the control and
 * attribute values.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Solbetec.Data;
using Xunit;

namespace Solbetec.Tests
{
    public class DataTests
    {
        [Fact]
        public void TextFileTreeIsReadChangedAndWrittenBack()
        {
            string file = Path.GetTempFileName();
            // Key lines ahead of any section belong to the base node, which is why root has name;
            // a key repeated within one section, host here, is read back as a string array in file
            // order. In C# source each section path has one backslash between levels.
            File.WriteAllLines(file, new[] {
                "# settings", "name=root", "[Cfg\\Servers]", "count=2", "[Cfg\\Servers\\One]", "host=a", "host=b", "[Cfg\\Log]", "level=4" });

            var dp = new DataProviderTextFile(file);
            DataNode root = dp.search("Cfg", DataProvider.SearchScope.SubTree, null);
            DataNode one = root.childs["Servers"].childs["One"];
            Assert.Equal(new[] { "a", "b" }, (string[])one.getEntryByName("host").value);

            // changeValue, a new child holding a _NEW attribute, and an attribute set to _DELETE
            // give the one recursive update three kinds of change to write.
            root.childs["Log"].getEntryByName("level").changeValue("7");
            new DataNode(root, "Cache").addEntry(new DataAttribute("size", "10", DataAttribute.State._NEW));
            root.getEntryByName("name").state = DataAttribute.State._DELETE;
            dp.update(root, true);

            // Reading through a fresh provider shows the changes reached the file; the untouched
            // repeated key must survive the rewrite.
            DataNode back = new DataProviderTextFile(file).search("Cfg", DataProvider.SearchScope.SubTree, null);
            Assert.Null(back.getEntryByName("name"));
            Assert.Equal("7", back.childs["Log"].getEntryByName("level").value);
            Assert.Equal("10", back.childs["Cache"].getEntryByName("size").value);
            Assert.Equal(new[] { "a", "b" }, (string[])back.childs["Servers"].childs["One"].getEntryByName("host").value);
            // After update, the written attribute in the original tree is back to _UNMODIFIED.
            Assert.Equal(DataAttribute.State._UNMODIFIED, root.childs["Log"].getEntryByName("level").state);
        }

        [Fact]
        public void TextFileSearchSkipsSectionsOutsideTheBase()
        {
            string file = Path.GetTempFileName();
            // Only sections under the base Cfg are read: [Other] and [Other\B] are skipped
            // wherever they appear, so root ends with exactly A and C and no x entry.
            File.WriteAllLines(file, new[] { "[Other]", "x=1", "[Cfg\\A]", "a=1", "[Other\\B]", "y=2", "[Cfg\\C]", "c=3" });

            DataNode root = new DataProviderTextFile(file).search("Cfg", DataProvider.SearchScope.SubTree, null);
            Assert.Null(root.getEntryByName("x"));
            Assert.Equal("1", root.childs["A"].getEntryByName("a").value);
            Assert.Equal("3", root.childs["C"].getEntryByName("c").value);
            Assert.Equal(2, root.childs.Count);
        }

        [Fact]
        public void RenameToATakenNameChangesNothingAndNamesFollowTheProvidersOrder()
        {
            var parent = new DataNode("base", "parent");
            new DataNode(parent, "a");
            var b = new DataNode(parent, "b");
            // A rename onto a sibling's name throws and leaves the node under its old key, name
            // and state.
            Assert.Throws<ArgumentException>(() => b.rename("a"));
            Assert.Same(b, parent.childs["b"]);
            Assert.Equal("b", b.getRdn());
            Assert.Equal(DataNode.State._UNMODIFIED, b.state);

            // This provider only sets dnSeperator to a comma; with it the full name is built child
            // first, so ann's is its rdn, a comma, then the parent's full name.
            DataNode people = new DataNode("ou=people,dc=example", new HighPartRightProvider());
            DataNode ann = new DataNode(people, "cn=ann");
            Assert.Equal("ou=people,dc=example", people.getFdn());
            Assert.Equal("cn=ann,ou=people,dc=example", ann.getFdn());
            // A node that was never renamed reports the same old full name as its current one.
            Assert.Equal("cn=ann,ou=people,dc=example", ann.getOldFdn());
        }

        /// <summary>
        /// Search and update do nothing; only the separator matters here.
        /// </summary>
        private class HighPartRightProvider : DataProvider
        {
            public HighPartRightProvider() { dnSeperator = ","; }
            public override DataNode search(string searchBase, SearchScope searchScope, DataNode dnRoot) { return null; }
            public override void update(DataNode dn, bool recursive) { }
        }

        [Fact]
        public void DefaultsAssignedTwiceKeepOneEntryUnderTheTemplatesSpelling()
        {
            var profile = new DataNode("base", "profile");
            profile.addEntry(new DataAttribute(profile, "loglevel", 4, DataAttribute.State._UNMODIFIED));
            var template = new DataNode("base", "template");
            template.addEntry(new DataAttribute(template, "logLevel", 3, DataAttribute.State._NEW));

            // Running the merge twice checks that it repeats without effect: the profile's
            // loglevel is matched to the template's logLevel regardless of case, so exactly one
            // entry carries the template's spelling, and it keeps the profile's 4 instead of the
            // default 3.
            CDataHelpers.ConfigAssignDefaultValues(profile, template);
            CDataHelpers.ConfigAssignDefaultValues(profile, template);
            DataAttribute level = Assert.Single(profile.entries, da => da.name == "logLevel");
            Assert.Equal(4, level.value);
        }

        [Fact]
        public void RegistrySearchOfACurrentUserPathReadsThatKey()
        {
            string path = @"Software\SolbetecTest\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                key.SetValue("host", "proxy.local");

            // The HKCU prefix selects the current user's hive, and the base key's own values
            // become entries of root.
            DataNode root = new DataProviderRegistry().search(@"HKCU\" + path, DataProvider.SearchScope.SubTree, null);
            Assert.Equal("proxy.local", root.getEntryByName("host").value);
        }

        [Fact]
        public void RegistryTreeIsReadChangedAndWrittenBack()
        {
            // build.sh points MONO_REGISTRY_PATH at a private folder for each test assembly.
            string path = @"SOFTWARE\SolbetecTest\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path + @"\Proxies\Proxy_1"))
                key.SetValue("host", "proxy.local");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path + @"\Log"))
                key.SetValue("logLevel", 4);

            var dp = new DataProviderRegistry();
            DataNode root = dp.search(@"HKLM\" + path, DataProvider.SearchScope.SubTree, null);
            // Children are looked up here in lowercase although the keys were created as Proxies,
            // Proxy_1 and Log.
            DataNode proxy = root.childs["proxies"].childs["proxy_1"];
            proxy.getEntryByName("host").changeValue("other.local");
            proxy.rename("proxy_2");
            // The new Servers node and its attribute are both marked _NEW, so update creates the
            // key and writes port, which the registry returns as an int.
            new DataNode(root, "Servers", 0) { state = DataNode.State._NEW }.addEntry(new DataAttribute("port", 389, DataAttribute.State._NEW));
            root.childs["log"].delete();
            // One recursive update applies the value change, the rename, the creation and the
            // deletion; the checks reopen the key with the registry API, not the provider.
            dp.update(root, true);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                Assert.Null(key.OpenSubKey(@"Proxies\Proxy_1"));
                Assert.Equal("other.local", key.OpenSubKey(@"Proxies\proxy_2").GetValue("host"));
                Assert.Equal(389, key.OpenSubKey("Servers").GetValue("port"));
                Assert.Null(key.OpenSubKey("Log"));
            }
        }

        [Fact]
        public void BoundTextBoxRefusesRejectedValueAndWritesAcceptedEdit()
        {
            // The node's base is the registry provider's URL, but these binding tests only hold
            // the attribute in memory and never call update.
            var dn = new DataNode(new DataProviderRegistry().getURL(), "node");
            var da = new DataAttribute(dn, "maxSize", 100, DataAttribute.State._UNMODIFIED);
            dn.addEntry(da);
            var form = new Form();
            var tb = new TextBox();
            form.Controls.Add(tb);
            var cdb = new CDataBinding();
            string failure = null;
            cdb.ValidationFailedEvent += (bo, text) => failure = text;
            cdb.bind(tb, da);
            Assert.Equal("100", tb.Text);

            // "lots" is not an integer: ValidateControl returns false, reports the message through
            // ValidationFailedEvent, and restores the attribute's text in the box, while the value
            // stays 100.
            tb.Text = "lots";
            Assert.False(cdb.ValidateControl(tb));
            Assert.Equal("\"maxSize\" expects an Integer as value.", failure);
            Assert.Equal("100", tb.Text);
            Assert.Equal(100, da.value);

            // Hex text is accepted: 0x20 becomes 32 once updateDataFromControl copies the control
            // into the attribute, which marks it _MODIFIED.
            tb.Text = "0x20";
            Assert.True(cdb.ValidateControl(tb));
            cdb.updateDataFromControl(tb);
            Assert.Equal(32, da.value);
            Assert.Equal(DataAttribute.State._MODIFIED, da.state);
        }

        [Fact]
        public void EscapedTextShowsAnEscapedBackslashBeforeNAsBackslashAndN()
        {
            var dn = new DataNode(new DataProviderRegistry().getURL(), "node");
            // Verbatim text, so the stored value holds C, a colon, two backslashes, new, a
            // backslash, t, one.
            var da = new DataAttribute(dn, "path", @"C:\\new\tone", DataAttribute.State._UNMODIFIED);
            dn.addEntry(da);
            var tb = new TextBox();
            // With the escaped display that the last argument turns on, the two backslashes show
            // as one backslash followed by new, and only the separate backslash-t becomes a tab:
            // the escaped backslash is consumed first, so it never forms a newline with the n.
            new CDataBinding().bind(tb, da, false, true);
            Assert.Equal("C:\\new\tone", tb.Text);
        }

        [Fact]
        public void ComboWithoutSelectionGridOfChildRowsAndReboundRichTextBindAsMeant()
        {
            var dn = new DataNode(new DataProviderRegistry().getURL(), "node");
            var level = new DataAttribute(dn, "level", 9, DataAttribute.State._UNMODIFIED);
            var text = new DataAttribute(dn, "text", @"{\rtf1 one}", DataAttribute.State._UNMODIFIED);
            dn.addEntry(level);
            dn.addEntry(text);
            var combo = new ComboBox();
            var grid = new DataGridView();
            var rtb = new RichTextBox();
            var form = new Form();
            form.Controls.AddRange(new Control[] { combo, grid, rtb });
            var cdb = new CDataBinding();
            int changes = 0;
            cdb.ControlDataChangedEvent += bo => changes++;

            // 9 matches no item, so nothing is selected: the value falls back to 0.
            combo.Items.Add(new CKeyValuePair("Info", 4));
            cdb.bind(combo, level);
            cdb.updateDataFromControl(combo);
            Assert.Equal(0, level.value);

            // Binding a node's children to grid rows is refused with InvalidEnumArgumentException,
            // and the grid is left without a binding.
            Assert.Throws<InvalidEnumArgumentException>(() => cdb.bind(grid, dn, BindingType.bindingType_dn_DnChildsToDGVrows));
            Assert.False(cdb.isBound(grid));

            // Binding the same rich text box twice leaves one handler: after the count is reset,
            // one edit raises ControlDataChangedEvent once, and after unbind an edit raises
            // nothing.
            cdb.bind(rtb, text);
            cdb.bind(rtb, text);
            changes = 0;
            rtb.Text = "two";
            Assert.Equal(1, changes);
            cdb.unbind(rtb);
            rtb.Text = "three";
            Assert.Equal(1, changes);
        }

        [Fact]
        public void FocusGoesBackToTheControlWhoseValidationCancelSkippedOnlyOnce()
        {
            var dn = new DataNode(new DataProviderRegistry().getURL(), "node");
            var da = new DataAttribute(dn, "port", 389, DataAttribute.State._UNMODIFIED);
            dn.addEntry(da);
            var port = new TextBox();
            var other = new TextBox();
            var cancel = new Button();
            var form = new Form();
            form.Controls.AddRange(new Control[] { port, other, cancel });
            var cdb = new CDataBinding();
            cdb.bind(port, da);
            // registerDialog ties the cancel button to the form; the form is shown because Focus
            // has no effect on a control that is not visible.
            cdb.registerDialog(form, cancel);
            form.Show();
            port.Focus();

            // Focus leaves port while the pointer is over cancel, and goes back to port when the
            // pointer leaves. In the second pass focus does not move while over cancel, so it
            // stays on other: the return happens only for a move made over cancel.
            Raise(cancel, "OnMouseEnter");
            other.Focus();
            Raise(cancel, "OnMouseLeave");
            Assert.True(port.Focused);
            other.Focus();
            Raise(cancel, "OnMouseEnter");
            Raise(cancel, "OnMouseLeave");
            Assert.True(other.Focused);
            form.Dispose();
        }

        /// <summary>
        /// Invokes a protected On-method of Control by reflection with empty event arguments,
        /// raising the mouse event as the framework would.
        /// </summary>
        private static void Raise(Control c, string method)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }
    }
}
