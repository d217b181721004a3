/*
 * Drives the entries list control with no user present. A subclassed form reports itself as
 * connected and records when Apply is enabled. The private button handlers are called by
 * reflection, and the list's items are read back as data nodes. The list is initialised first,
 * then bound to an entries node under a registry-backed root and to a defaults node whose
 * attributes seed each new entry.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Solbetec.Data;
using Solbetec.ValbeFen;
using Xunit;

namespace CWGConfigurator.Tests
{
    /// <summary>
    /// The entries list on its own, over a node tree, on a form that is connected.
    /// </summary>
    public class ListTests
    {
        /// <summary>
        /// Form stub whose connection check always answers true; EnableApply only sets applied,
        /// which the test reads to see that an edit marked the form as changed.
        /// </summary>
        class Owner : ConnectableForm
        {
            public bool applied;
            public override bool GetConnected() { return true; }
            public override void EnableApply() { applied = true; }
        }

        /// <summary>
        /// Calls a non-public instance event handler by name, passing the list as sender and
        /// EventArgs.Empty; a misspelt name makes GetMethod return null, so the Invoke call throws.
        /// </summary>
        static void Click(ctlDNEntriesList list, string handler)
        {
            typeof(ctlDNEntriesList).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { list, EventArgs.Empty });
        }

        [Fact]
        public void AddsNumberedEntriesMovesThemAndKeepsTheLastOne()
        {
            DataNode root = new DataNode(@"HKLM\SOFTWARE\Test", new DataProviderRegistry("."));
            DataNode entries = new DataNode(root, "Entries");
            // The defaults node carries one attribute, hold = 0, which the test expects to find on
            // every entry the list adds.
            DataNode defaults = new DataNode(@"HKLM\SOFTWARE\Default", root.dp);
            defaults.addEntry(new DataAttribute("hold", 0));
            using (Owner owner = new Owner())
            {
                TextBox name = new TextBox();
                ctlDNEntriesList list = new ctlDNEntriesList();
                owner.Controls.Add(list);
                owner.Controls.Add(name);
                owner.Show();
                list.init("Entries", "Entry", name, true);
                list.bind(owner, new CDataBinding(), entries, defaults, false);

                Click(list, "btAdd_Click");
                Click(list, "btAdd_Click");
                Assert.True(owner.applied);
                // Names are numbered by position; the bare name may repeat.
                Assert.Equal(new[] { "001_Entry", "002_Entry" }, Names(list));
                DataNode second = Node(list, 1);
                // The second entry got hold = 0 copied from the defaults node.
                Assert.Equal(0, second.getEntryByName("hold").value);

                // The second one is selected after adding it; moving it up swaps the positions.
                Click(list, "btMoveUp_Click");
                Assert.Same(second, Node(list, 0));
                // The same names stay in the same places after the move, so names follow positions
                // rather than nodes.
                Assert.Equal(new[] { "001_Entry", "002_Entry" }, Names(list));

                // With two entries, delete removes one without asking.
                Click(list, "btDelete_Click");
                Assert.Equal(new[] { "001_Entry" }, Names(list));
                // Deleting the last entry is refused; Gateway.Answer closes the dialog with OK and
                // hands back its text, and the item stays in the list.
                string message = Gateway.Answer(DialogResult.OK, () => Click(list, "btDelete_Click"));
                Assert.Contains("can not delete the last Entry entry", message);
                Assert.Single(list.Items);
            }
        }

        static DataNode Node(ctlDNEntriesList list, int index)
        {
            // Each item is a dnEntryDisplay that wraps the data node it shows.
            return ((dnEntryDisplay)list.Items[index]).getDataNode();
        }

        /// <summary>
        /// Collects each item's _rDN in list order.
        /// </summary>
        static string[] Names(ctlDNEntriesList list)
        {
            string[] names = new string[list.Items.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = Node(list, i)._rDN;
            return names;
        }
    }
}
