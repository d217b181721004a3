/*
 * A user control that lists the child entries of one DataNode and lets the user add, delete and
 * reorder them. It ties the selected entry to external text boxes through a CDataBinding. init
 * sets the title and editor boxes, bind attaches the node and the binding's events and fills the
 * list, and unbind detaches them again. Each listed child is wrapped in a dnEntryDisplay, and a
 * sortable list keeps each entry's position as a numeric name prefix and orders by posIndex. The
 * updating flag mutes selection handling while the list's data source is rebuilt, and edits are
 * reported by raising the binding's DataSubmitted event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using Solbetec.Data;

namespace Solbetec.ValbeFen
{
    public partial class ctlDNEntriesList : UserControl
    {
        private ConnectableForm owner;
        private CDataBinding cdb;
        private DataNode dn;
        private DataNode dnDefaultEntry;
        private bool allowDeleteLast;
        private string entriesName;
        private TextBox tbEntryName;
        private TextBox tbEntryDisplayName;
        private string entryDisplayNameDataAttributeName;
        private bool bound;
        private bool sortable;
        /// <summary>
        /// While true, lbEntries_SelectedIndexChanged, _deselectEntry and _selectEntry return at
        /// once, so rebinding the list does not rebind the editor boxes.
        /// </summary>
        private bool updating;

        /// <summary>
        /// Backing list used as lbEntries' DataSource; Resort sorts it in place, and btDelete
        /// indexes into it by list position.
        /// </summary>
        private List<dnEntryDisplay> entries = new List<dnEntryDisplay>();

        public ctlDNEntriesList()
        {
            InitializeComponent();
        }

        public ListBox.ObjectCollection Items
        {
            get
            {
                return lbEntries.Items;
            }
        }

        public void init(string title, string name, TextBox tbEntryName, bool sortable)
        {
            init(title, name, tbEntryName, null, null, sortable);
        }
        /// <summary>
        /// The buttons are enabled only if bind has already run; the up/down buttons are shown only
        /// for sortable lists.
        /// </summary>
        public void init(String title, string name, TextBox tbEntryName, TextBox tbEntryDisplayName, string entryDisplayNameDataAttributeName, bool sortable)
        {
            btAdd.Enabled = bound;
            btDelete.Enabled = bound;
            btMoveUp.Enabled = bound;
            btMoveDown.Enabled = bound;

            label1.Text = title;
            // The list box name is built from name, e.g. "Rule" gives "lbRuleEntries".
            lbEntries.Name = "lb" + name + "Entries";
            entriesName = name;
            this.tbEntryName = tbEntryName;
            this.sortable = sortable;
            this.tbEntryDisplayName = tbEntryDisplayName;
            this.entryDisplayNameDataAttributeName = entryDisplayNameDataAttributeName;

            btMoveUp.Visible = sortable;
            btMoveDown.Visible = sortable;
        }

        public bool showUpDownButtons
        {
            get { return btMoveUp.Visible && btMoveDown.Visible; }
            set { btMoveUp.Visible = btMoveDown.Visible = value; }
        }

        public void bind( ConnectableForm owner, CDataBinding cdb, DataNode dn, DataNode dnDefaultEntry, bool allowDeleteLast)
        {
            this.owner = owner;
            // Handlers are attached only when a different binding is passed, so calling bind again
            // with the same cdb does not subscribe twice.
            if (this.cdb != cdb)
            {
                this.cdb = cdb;
                cdb.DataSubmittedEvent += new DataSubmittedDelegate(cdb_DataSubmittedEvent);
                cdb.UpdateControlFromDataEvent += new CBoundObjectDelegate(cdb_UpdateControlFromDataEvent);
                cdb.ValidateDataEvent += new ValidateDataDelegate(cdb_ValidateDataEvent);
            
            }

            this.dn = dn;
            this.dnDefaultEntry = dnDefaultEntry;
            this.allowDeleteLast = allowDeleteLast;

            lbEntries.Enabled = true;            

            // Numbers the active children so each one carries a position in its name before the
            // list is built.
            if (sortable)
            {
                List<dnEntryDisplay> newEntries = new List<dnEntryDisplay>();
                int idx = 1;

                List<string> keys = new List<string>();
                foreach (string key in dn.childs.Keys)
                    keys.Add(key);
                // Keys are sorted as strings, so names that already carry a three-digit prefix
                // such as "002_x" come out in position order.
                keys.Sort();
                for (int i = 0; i < keys.Count; i++)
                {
                    DataNode child = this.dn.childs[keys[i]];
                    if (child.state == DataNode.State._DELETE || child.state == DataNode.State._TEMP)
                        continue;
                    int x;
                    // A child whose name does not parse as numbered is renamed with its current
                    // position idx; one that already parses keeps its name.
                    if (!dnEntryDisplay.tryParseNumName(child._rDN, out x))
                        child.rename(dnEntryDisplay.formatDnName(idx, child._rDN));
                    dnEntryDisplay entry = new dnEntryDisplay(child, entryDisplayNameDataAttributeName, sortable);
                    // Example: three children get 1001, 1002 and 1003 here, and 1, 2 and 3 after
                    // the loop below.
                    entry.posIndex = idx + 1000; // avoid unique index violation in list
                    newEntries.Add(entry);
                    idx++;
                }
                foreach (dnEntryDisplay e in newEntries)
                    e.posIndex -= 1000;
            }

            bound = true;
            lbEntries.Enabled = bound;
            btAdd.Enabled = bound;
            btDelete.Enabled = bound;
            btMoveUp.Enabled = bound;
            btMoveDown.Enabled = bound;

            updateEntriesListView();
        }

        /// <summary>
        /// Before the name box is written back, a sortable list prefixes the text with the entry's
        /// position as three digits. For example, position 2 and text "alpha" become "002_alpha".
        /// Validation never fails.
        /// </summary>
        bool cdb_ValidateDataEvent(CBoundObject boundObject, out string errorText)
        { // update name due to display name changes
            errorText = "";
            if (boundObject.boundControl == tbEntryName && sortable)
                tbEntryName.Text = string.Format("{0:000}_{1}", new dnEntryDisplay(boundObject.boundDataNode, entryDisplayNameDataAttributeName, true).posIndex, tbEntryName.Text);
            return true;
        }

        /// <summary>
        /// The box shows getName of a fresh wrapper rather than the node's raw name, which is the
        /// counterpart of the prefix added in cdb_ValidateDataEvent.
        /// </summary>
        void cdb_UpdateControlFromDataEvent(CBoundObject boundObject)
        { // update name due to display name changes
            if (boundObject.boundControl == tbEntryName && sortable)
                tbEntryName.Text = new dnEntryDisplay(boundObject.boundDataNode, entryDisplayNameDataAttributeName, true).getName();  // do not parse position
        }

        /// <summary>
        /// A changed name or display name can change the order, so the list is resorted while
        /// updating keeps selection events quiet.
        /// </summary>
        void cdb_DataSubmittedEvent(CBoundObject boundObject, bool dataChanged)
        {
            if (dataChanged)
            {
                if (boundObject.boundControl == tbEntryName || boundObject.boundControl == tbEntryDisplayName)
                {
                    updating = true;
                    Resort();
                    updating = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds entries from the children of dn that are not in the _DELETE or _TEMP state. The
        /// list is emptied first, so an unbound or disconnected control shows nothing.
        /// </summary>
        private void updateEntriesListView()
        {
            entries.Clear();
            lbEntries.DataSource = null;

            if (!bound || owner == null || !owner.GetConnected())
                return;

            // Called before updating is set, so the editors are unbound and EntryDeselected is
            // raised once per rebuild.
            _deselectEntry();
            updating = true;

            foreach (DataNode child in dn.childs.Values)
            {
                if (child.state == DataNode.State._DELETE || child.state == DataNode.State._TEMP)
                    continue;
                entries.Add(new dnEntryDisplay(child, entryDisplayNameDataAttributeName, sortable));
            }

            lbEntries.DisplayMember = "displayName";
            // A sortable list is ordered and bound through Resort; otherwise entries keep the
            // order of dn.childs.Values.
            if (sortable)
            {
                Resort();
            }
            else
            {
                object selObj = lbEntries.SelectedItem;
                lbEntries.DataSource = entries;
                lbEntries.SelectedItem = selObj;
            }
            updating = false;
            // updating is already false here, so selecting the first item runs the normal
            // selection handling and binds the editors to it.
            if (lbEntries.Items.Count > 0 && lbEntries.SelectedIndex<0)
                lbEntries.SelectedIndex = 0;
        }

        /// <summary>
        /// Example: with entriesName "Rule" and children "Rule" and "Rule_0", the loop tries Rule,
        /// then Rule_0, then settles on Rule_1.
        /// </summary>
        private void btAdd_Click(object sender, EventArgs e)
        {
            if (!bound || owner == null || !owner.GetConnected())
                return;

            // make sure there is no other entry with the same name
            string dnName = entriesName;
            int i = 0;
            while (dn.childs.ContainsKey(dnName))
            {
                dnName = entriesName + "_" + i.ToString();
                i++;
            }
            // The uniqueness check ran on the bare name; a sortable list then adds the next
            // position, e.g. with 3 items the name becomes "004_Rule_1".
            if (sortable)
                dnName = string.Format("{0:000}_{1}", lbEntries.Items.Count + 1, dnName);
            // The new node is marked _NEW and filled with values from dnDefaultEntry.
            DataNode dnNew = new DataNode(dn, dnName);
            dnNew.state = DataNode.State._NEW;
            CDataHelpers.ConfigAssignDefaultValues(dnNew, dnDefaultEntry, true);

            // EntryAdded fires before the list is rebuilt, so handlers see the node before it is
            // displayed.
            if (EntryAdded != null)
                EntryAdded(this, new SelectedDataNodeEventArgs(dnNew));

            updateEntriesListView();
            // The new node is found by reference among the rebuilt wrappers so that it ends up
            // selected.
            foreach (dnEntryDisplay entry in lbEntries.Items)
                if (entry.getDataNode() == dnNew)
                {
                    lbEntries.SelectedItem = entry;
                    break;
                }

            owner.EnableApply();
            changed();
        }

        /// <summary>
        /// The last-entry check counts visible items, so with allowDeleteLast false a single
        /// remaining entry cannot be removed.
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            if (!bound || owner == null || !owner.GetConnected())
                return;
            // do not delete last entry
            if (lbEntries.Items.Count == 1 && !allowDeleteLast)
            {
                MessageBox.Show("You can not delete the last " + entriesName + " entry.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (lbEntries.SelectedItem != null)
            {
                if (lbEntries.SelectedItem is dnEntryDisplay)
                {
                    dnEntryDisplay selEntry = (dnEntryDisplay)lbEntries.SelectedItem;
                    int selIndex = lbEntries.SelectedIndex;
                    DataNode dnEntry = selEntry.getDataNode();
                    if (dn.childs.ContainsKey(dnEntry._rDN))
                    {
                        // updateEntriesListView lists only children not in the _DELETE or _TEMP
                        // state.
                        dn.childs[dnEntry._rDN].delete();         
                    }
                    updateEntriesListView();
                    if (sortable)
                    {
                        updating = true;
                        // Entries behind the removed one close the gap: with positions 1 to 4 and
                        // position 2 deleted, 3 and 4 become 2 and 3.
                        int deletedPos = selEntry.posIndex;
                        foreach (dnEntryDisplay dnItem in lbEntries.Items)
                            if (dnItem.posIndex > deletedPos)
                                dnItem.posIndex = dnItem.posIndex - 1;
                        lbEntries.ClearSelected();
                        Resort();
                        updating = false;
                    }
                    // Selection stays at the same index and moves back one when the last item was
                    // removed; an empty list leaves -1 and nothing selected.
                    if (selIndex >= lbEntries.Items.Count)
                        selIndex--;
                    if (selIndex >= 0)
                        lbEntries.SelectedItem = entries[selIndex];
                }
                changed();
            }
        }

        /// <summary>
        /// bound is tested first, so after unbind has nulled owner, owner is not dereferenced.
        /// </summary>
        private void lbEntries_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!bound || !owner.GetConnected() || updating)
                return;

            DataNode dnEntry = null;
            if (lbEntries.SelectedItem is dnEntryDisplay)
                dnEntry = ((dnEntryDisplay)lbEntries.SelectedItem).getDataNode();

            _deselectEntry();
            if (dnEntry != null)
                _selectEntry(dnEntry);
        }

        /// <summary>
        /// Raises EntryDeselected and unbinds both editor boxes from cdb.
        /// </summary>
        private void _deselectEntry()
        {
            if (updating)
                return;

            if (EntryDeselected != null)
                EntryDeselected(this, EventArgs.Empty);

            if (cdb != null)
                cdb.unbind(tbEntryName);
            if (cdb != null && tbEntryDisplayName != null)
                cdb.unbind(tbEntryDisplayName);
        }

        /// <summary>
        /// Editors are bound only when EntrySelected has a listener. The display-name box gets the
        /// child entry named by entryDisplayNameDataAttributeName, not the node itself.
        /// </summary>
        private void _selectEntry(DataNode dnEntry)
        {
            if (updating)
                return;

            if (EntrySelected != null)
            {
                cdb.bind(tbEntryName, dnEntry);
                if (tbEntryDisplayName != null)
                    cdb.bind(tbEntryDisplayName, dnEntry.getEntryByName(entryDisplayNameDataAttributeName));
                SelectedDataNodeEventArgs e = new SelectedDataNodeEventArgs();
                e.selectedDataNode = dnEntry;
                EntrySelected(this, e);
            }
        }

        /// <summary>
        /// _deselectEntry needs cdb, so it runs before cdb is cleared. The -= with new delegates
        /// works because delegates to the same method on the same object compare equal.
        /// </summary>
        internal void unbind()
        {
            _deselectEntry();
            bound = false;
            entries.Clear();
            lbEntries.DataSource = null;
            lbEntries.Enabled = bound;
            btAdd.Enabled = bound;
            btDelete.Enabled = bound;

            if (cdb != null)
            {		
                cdb.DataSubmittedEvent -= new DataSubmittedDelegate(cdb_DataSubmittedEvent);
                cdb.UpdateControlFromDataEvent -= new CBoundObjectDelegate(cdb_UpdateControlFromDataEvent);
                cdb.ValidateDataEvent -= new ValidateDataDelegate(cdb_ValidateDataEvent);		

            }
            cdb = null;
            owner = null;

        }

        /// <summary>
        /// Swaps places with the entry at posIndex minus one; position 1 is the top, so there
        /// nothing changes.
        /// </summary>
        private void btMoveUp_Click(object sender, EventArgs e)
        {
            if (sortable && lbEntries.SelectedItem is dnEntryDisplay)
            {
                updating = true;
                dnEntryDisplay selObj = (dnEntryDisplay)lbEntries.SelectedItem;
                dnEntryDisplay neighbour = null;
                int Idx = selObj.posIndex;
                if (Idx == 1)
                {
                    updating = false;
                    return;
                }
                foreach (dnEntryDisplay dnItem in lbEntries.Items)
                    if (dnItem.posIndex == Idx - 1)
                    {
                        neighbour = dnItem;
                        break;
                    }
                if (neighbour != null)
                {
                    // The neighbour is parked at 0 first so that no two entries share a position
                    // at any moment. Example: selected at 3 and neighbour at 2 become 2 and 3.
                    neighbour.posIndex = 0;
                    selObj.posIndex = Idx - 1;
                    neighbour.posIndex = Idx;
                }
                else
                {
                    // With no entry at the lower number, the selected one simply takes that
                    // number.
                    selObj.posIndex = Idx - 1;
                }
                Resort();
                changed();
            }
        }

        /// <summary>
        /// Mirror of btMoveUp_Click; the bottom position equals the item count, e.g. 4 in a list of
        /// 4.
        /// </summary>
        private void btMoveDown_Click(object sender, EventArgs e)
        {
            if (sortable && lbEntries.SelectedItem is dnEntryDisplay)
            {
                updating = true;
                dnEntryDisplay selObj = (dnEntryDisplay)lbEntries.SelectedItem;
                dnEntryDisplay neighbour = null;
                int Idx = selObj.posIndex;
                if (Idx == lbEntries.Items.Count)
                {
                    updating = false;
                    return;
                }
                foreach (dnEntryDisplay dnItem in lbEntries.Items)
                    if (dnItem.posIndex == Idx + 1)
                    {
                        neighbour = dnItem;
                        break;
                    }
                if (neighbour != null)
                {
                    neighbour.posIndex = 0;
                    selObj.posIndex = Idx + 1;
                    neighbour.posIndex = Idx;
                }
                else
                {
                    selObj.posIndex = Idx + 1;
                }
                // Resort sets updating back to false when it finishes.
                Resort();
                changed();
            }
        }

        /// <summary>
        /// Sorts entries with dnEntryDisplay.CompareTo and rebinds the list, restoring the selected
        /// object afterwards.
        /// </summary>
        private void Resort()
        {
            updating = true;
            object selObj = lbEntries.SelectedItem;
            lbEntries.ClearSelected(); // necessary after delete action
            entries.Sort(delegate(dnEntryDisplay x, dnEntryDisplay y)
            {
                return x.CompareTo(y);
            });
            // Clearing DataSource before assigning the same list again makes the list box re-read
            // the reordered items.
            lbEntries.DataSource = null;
            lbEntries.DataSource = entries;
            lbEntries.SelectedItem = selObj;
            updating = false;
        }

        /// <summary>
        /// Same steps as Resort, but each entry first re-reads its position with updateIdx so the
        /// order follows the data nodes.
        /// </summary>
        public void ResortFromDN()
        {
            foreach (dnEntryDisplay e in entries)
                e.updateIdx();
            updating = true;
            {
                object selObj = lbEntries.SelectedItem;
                lbEntries.ClearSelected(); // necessary after delete action
                entries.Sort(delegate(dnEntryDisplay x, dnEntryDisplay y)
                {
                    return x.CompareTo(y);
                });
                lbEntries.DataSource = null;
                lbEntries.DataSource = entries;
                lbEntries.SelectedItem = selObj;
                updating = false;
            }
        }

        /// <summary>
        /// Raises DataSubmitted for the whole list as an unmanaged binding on dn with dataChanged
        /// true. This needs cdb, so bind must have run. The bound control is this list, not a name
        /// box, so cdb_DataSubmittedEvent does not resort in response.
        /// </summary>
        private void changed()
        {
            cdb.RaiseDataSubmittedEvent(new CBoundObject(this, dn, BindingType.bindingType_unmanaged), true);
        }

        /// <summary>
        /// For each item, shows its relative name, position and display name, and marks the
        /// selected one; the button is hidden in the designer.
        /// </summary>
        private void btDump_Click(object sender, EventArgs e)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("--- " + lbEntries.ToString() + ":");
            for (int i = 0; i < lbEntries.Items.Count; i++)
            {
                object item = lbEntries.Items[i];
                if (item is dnEntryDisplay)
                {
                    dnEntryDisplay dnd = (dnEntryDisplay)item;
                    sb.AppendLine(dnd.getDataNode()._rDN + " : " + dnd.posIndex + " : " + dnd.displayName + (item == lbEntries.SelectedItem ? " [selected]" : ""));
                }
                else
                    sb.AppendLine(item.ToString() + (item == lbEntries.SelectedItem ? " [selected]" : ""));            
             }            
            MessageBox.Show(sb.ToString());
        }

        private static Random r = new Random();
        /// <summary>
        /// Fisher–Yates shuffle of entries, then positions are renumbered 1 to n in the new order;
        /// the list box is not rebound here.
        /// </summary>
        private void Randomize()
        {
            Random rnd = new Random();
            for (int i = 0; i < entries.Count; i++)
            {
                int j = rnd.Next(i, entries.Count);
                dnEntryDisplay e = entries[i];
                entries[i] = entries[j];
                entries[j] = e;
            }
            for (int i = 0; i < entries.Count; i++)
                entries[i].posIndex = i + 1;
        }

        public class SelectedDataNodeEventArgs : EventArgs
        {
            public DataNode selectedDataNode;
            public SelectedDataNodeEventArgs() :
                this(null)
            {
            }
            public SelectedDataNodeEventArgs(DataNode selectedDataNode)
            {
                this.selectedDataNode = selectedDataNode;
            }
        }
        public event EventHandler<SelectedDataNodeEventArgs> EntrySelected;
        public event EventHandler EntryDeselected;
        public event EventHandler<SelectedDataNodeEventArgs> EntryAdded;
        #region "Tooltip"
        int oldX, oldY;
        string oldText;
        bool toolTipShown = false;
        /// <summary>
        /// Acts only when the pointer has moved. For the item under it, the tooltip shows the item
        /// text if that text is at least as wide as the usable list width. oldText keeps the same
        /// item from being measured again.
        /// </summary>
        private void lbEntries_MouseMove(object sender, MouseEventArgs e)
        {
            if (oldX != e.X || oldY != e.Y)
            {
                oldX = e.X;
                oldY = e.Y;

                for (int i = 0; i < lbEntries.Items.Count; i++)
                {
                    Rectangle rec = lbEntries.GetItemRectangle(i);
                    if (rec.Contains(new Point(e.X, e.Y)))
                    {
                        string txt = lbEntries.Items[i].ToString();
                        if (oldText != txt)
                        {
                            // btMoveDown's width stands in for the scroll bar width. It is
                            // deducted for items whose top is at or above btMoveDown.Bottom minus
                            // lbEntries.Top (75 − 44 = 31 px with the designer layout), or when
                            // all items together are taller than the client area.
                            int listWidth = lbEntries.Width;
                            // deduct scroll bar width only if scroll bar is visible
                            if (rec.Top <= (btMoveDown.Bottom - lbEntries.Top) || lbEntries.GetItemHeight(i) * lbEntries.Items.Count > lbEntries.ClientSize.Height)
                                listWidth -= btMoveDown.Width;
                            oldText = txt;

                            if (TextRenderer.MeasureText(txt, lbEntries.Font).Width >= listWidth)
                            {
                                toolTipShown = true;
                                toolTip1.SetToolTip(lbEntries, txt);
                                toolTip1.ShowAlways = true;
                                toolTip1.UseFading = false;
                                // Shown for 60000 ms, one minute, with fading off.
                                toolTip1.Show(txt, lbEntries, 60000);
                            }
                            else
                            {
                                toolTipShown = false;
                                toolTip1.Hide(lbEntries);
                                toolTip1.RemoveAll();
                            }
                        }
                    }
                }
            }

        }
        #endregion
    }
}
