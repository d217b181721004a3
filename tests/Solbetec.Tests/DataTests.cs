using System;
using System.IO;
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
            File.WriteAllLines(file, new[] {
                "# settings", "name=root", "[Cfg\\Servers]", "count=2", "[Cfg\\Servers\\One]", "host=a", "host=b", "[Cfg\\Log]", "level=4" });

            var dp = new DataProviderTextFile(file);
            DataNode root = dp.search("Cfg", DataProvider.SearchScope.SubTree, null);
            DataNode one = root.childs["Servers"].childs["One"];
            Assert.Equal(new[] { "a", "b" }, (string[])one.getEntryByName("host").value);

            root.childs["Log"].getEntryByName("level").changeValue("7");
            new DataNode(root, "Cache").addEntry(new DataAttribute("size", "10", DataAttribute.State._NEW));
            root.getEntryByName("name").state = DataAttribute.State._DELETE;
            dp.update(root, true);

            DataNode back = new DataProviderTextFile(file).search("Cfg", DataProvider.SearchScope.SubTree, null);
            Assert.Null(back.getEntryByName("name"));
            Assert.Equal("7", back.childs["Log"].getEntryByName("level").value);
            Assert.Equal("10", back.childs["Cache"].getEntryByName("size").value);
            Assert.Equal(new[] { "a", "b" }, (string[])back.childs["Servers"].childs["One"].getEntryByName("host").value);
            Assert.Equal(DataAttribute.State._UNMODIFIED, root.childs["Log"].getEntryByName("level").state);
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
            DataNode proxy = root.childs["proxies"].childs["proxy_1"];
            proxy.getEntryByName("host").changeValue("other.local");
            proxy.rename("proxy_2");
            new DataNode(root, "Servers", 0) { state = DataNode.State._NEW }.addEntry(new DataAttribute("port", 389, DataAttribute.State._NEW));
            root.childs["log"].delete();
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

            tb.Text = "lots";
            Assert.False(cdb.ValidateControl(tb));
            Assert.Equal("\"maxSize\" expects an Integer as value.", failure);
            Assert.Equal("100", tb.Text);
            Assert.Equal(100, da.value);

            tb.Text = "0x20";
            Assert.True(cdb.ValidateControl(tb));
            cdb.updateDataFromControl(tb);
            Assert.Equal(32, da.value);
            Assert.Equal(DataAttribute.State._MODIFIED, da.state);
        }
    }
}
