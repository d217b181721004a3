/*
 * Presents the PC/SC readers and cards in a tree and, beside it, either an attribute list for the
 * selected node or the key containers of a supported card. A background thread loops on
 * MDIWrapper's card event handler and rebuilds the tree on the UI thread after each event; the
 * preventRefresh counter holds that loop back while a modal card dialog is open. Tree selection
 * drives the right-hand pane and which menu items are enabled. Supported cards are recognised by
 * image index, and the container node by its text. Container actions work on the CertificateMap
 * stored in the selected list item, then reload by reselecting the tree node.
 */
namespace ObleZo
{
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Security.Cryptography.X509Certificates;

    using GlobalPlatformLib;
    using GlobalPlatformLib.PCSC;

    using System.Threading;

    public partial class frmDranolinSCardManager : Form
    {
        /// <summary>
        /// Selects the mode of the PIN dialog; authenticatePIN passes it on to frmPinDialog
        /// unchanged.
        /// </summary>
        public enum authType { authenticate=1,change=2 };
        /// <summary>
        /// Only SolbetecCard (0) and Reader (2) are distinct values; UnsupportedCard, NoReader,
        /// NoCard and ErrorCard all give 1, so these states cannot be told apart by image index.
        /// </summary>
        private enum tvImageIndexes {SolbetecCard = 0,UnsupportedCard=1,NoReader=1,Reader=2,NoCard=1,ErrorCard=1};
        /// <summary>
        /// True while RefreshTreeI rebuilds the tree, so tvTree_AfterSelect ignores the selection
        /// events raised while nodes are removed and added.
        /// </summary>
        private bool updating = false;
        /// <summary>
        /// Maps a group title, usually a card or reader name, to its ListViewGroup in lvInfo.
        /// resetLV replaces it on every selection, so items with the same title land in one group
        /// only within a single display.
        /// </summary>
        private Dictionary<string, ListViewGroup> lvGroupCache;

        /// <summary>
        /// With preventRefresh true, the counter from the designer part starts at 1. The handler
        /// thread started in Shown then never calls the event handler; it waits in its 50 ms loop
        /// until the counter returns to zero or Terminating is set.
        /// </summary>
        public frmDranolinSCardManager(bool preventRefresh)
        {
            InitializeComponent();
            if (preventRefresh)
                this.preventRefresh++;
        }
        /// <summary>
        /// Default construction leaves the counter at 0, so card events refresh the tree from the
        /// start.
        /// </summary>
        public frmDranolinSCardManager() : this(false) { }


        /// <summary>
        /// The first tree is built on the UI thread before the handler thread exists, so no
        /// background rebuild can overlap the initial one.
        /// </summary>
        private void frmDranolinSCardManager_Shown(object sender, EventArgs e)
        {
            RefreshTree();
            tvTree.Focus();
            SmartcardHandler();
        }

        #region SmartcardHandlerThread
        /// <summary>
        /// The thread's IsBackground flag is not set, so it is a foreground thread and keeps the
        /// process alive until it returns; FormClosing and Dispose stop it through
        /// MDITerminateSCardEventHandler and the Terminating flag.
        /// </summary>
        private void SmartcardHandler()
        {
            ThreadStart ts = new ThreadStart(SmartcardHandlerT);
            smartcardHandlerThread = new Thread(ts);
            smartcardHandlerThread.Name = "SmartCardHandler";
            smartcardHandlerThread.Start();
        }
        
        /// <summary>
        /// Runs on the handler thread. Each pass waits for a card event unless refreshes are held
        /// back, then waits out any hold and rebuilds the tree.
        /// </summary>
        private void SmartcardHandlerT()
        {
            while (Disposing != true)
            {
                if (preventRefresh == 0)
                {
                    // The result decides the pass: EXTERNAL_TERMINATE ends the thread, ERROR adds
                    // a pause, and any other value goes straight on to a refresh.
                    MDIWrapper.ESCARD rv = MDIWrapper.MDISCardEventHandler();
                    if (rv == MDIWrapper.ESCARD.EXTERNAL_TERMINATE)
                        return;
                    // After an error the thread sleeps 200 ms and still refreshes, so a handler
                    // that fails at once is not called in a tight loop.
                    if (rv == MDIWrapper.ESCARD.ERROR)
                        Thread.Sleep(200);
                }
                // While a dialog holds the counter above zero, the thread polls every 50 ms and
                // checks Terminating, so Dispose can end it even while a dialog is open.
                while (preventRefresh > 0)
                {
                    if (Terminating == true)
                        return;
                    Thread.Sleep(50);
                }

                // Invoke blocks this thread until the rebuild on the UI thread has finished, so
                // one rebuild never overlaps the next.
                if (this.InvokeRequired == true)
                    this.Invoke(new ThreadStart(RefreshTree));
                else
                    RefreshTree();
            }
        }
        #endregion
        /// <summary>
        /// F5 in the tree does the same full rebuild as the Refresh button.
        /// </summary>
        private void tvTree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
                RefreshTree();
        }

        #region Tree
        /// <summary>
        /// Always marshals through Invoke, so it can be called from the handler thread or from UI
        /// event handlers; on the UI thread Invoke runs the delegate directly.
        /// </summary>
        private void RefreshTree()
        {
            this.Invoke(new ThreadStart(RefreshTreeI));
        }
        /// <summary>
        /// Wraps the rebuild with a wait cursor, BeginUpdate/EndUpdate and the updating flag, and
        /// then selects the first node.
        /// </summary>
        private void RefreshTreeI()
        {
            Global.log.send(">RefreshTree");
            System.Windows.Forms.Cursor backupCursor = this.Cursor;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            updating = true;

            tvTree.BeginUpdate();

            __RefreshTree();
            // The placeholder makes sure Nodes[0] exists for the selection below, even when no
            // helper or no reader could be obtained.
            if (tvTree.Nodes.Count == 0)
            {
                System.Windows.Forms.TreeNode tn = tvTree.Nodes.Add("nrc", "No readers connected.", 1);
                tn.SelectedImageIndex = 1;
            }

            tvTree.EndUpdate();
            this.Cursor = backupCursor;
            updating = false;
            // Sets the tree's default selected image to slot 0; nodes built by __RefreshTree set
            // their own SelectedImageIndex.
            tvTree.SelectedImageIndex = 0;
            // Runs after updating is cleared, so this selection raises a handled AfterSelect and
            // fills the right-hand pane for the first reader or the placeholder.
            tvTree.SelectedNode = tvTree.Nodes[0];
            Global.log.send("<RefreshTree");
        }
        /// <summary>
        /// Tears down the old nodes and helper, creates a new SCardHelper, and adds one node per
        /// reader. Each reader node gets a single child for its card or its status, and a supported
        /// card also gets a "Container" child.
        /// </summary>
        private void __RefreshTree()
        {
            Global.log.send(">__RefreshTree");

            // Nodes are cleared first, so the SCard objects in their Tags are destructed before
            // the SCardHelper that produced them.
            clear(tvTree.Nodes);

            Destruct(tvTree.Tag);
            tvTree.Tag = null;

            SCardHelper sch;
            try
            {
                sch = new SCardHelper();
            }
            catch
            {
                // If the helper cannot be created, the tree stays empty, and RefreshTreeI then
                // shows the "No readers connected." placeholder.
                return;
            }

            // The helper is kept in the tree's Tag so the next rebuild can destruct it.
            tvTree.Tag = sch;

            List<SCardHelper.Reader> readerList;
            sch.MSCardListReaders(out readerList);

            Global.log.send("sch.MSCardListReaders returned: " +
                (readerList == null ? "null" : readerList.Count + " readers"));

            foreach (SCardHelper.Reader r in readerList)
            {
                Global.log.send("Adding Reader: " + r.ToString());

                System.Windows.Forms.TreeNode tnr = tvTree.Nodes.Add(r.ToString());
                tnr.Tag = r;
                // tvImageIndexes maps to ImageList slots. Reader = 2 is "reader_empty.png", and
                // the value 1 is shared by every error state ("unknown.png"). Code elsewhere
                // recognises a supported card only by ImageIndex == SolbetecCard, so changing
                // these values changes what is treated as a supported card.
                tnr.ImageIndex = (int)tvImageIndexes.Reader;
                tnr.SelectedImageIndex = (int)tvImageIndexes.Reader;

                SCardHelper.SCard sc;
                try
                {
                    // GetSCard throws SCARDException for an empty reader or a failed connect; the
                    // outer catch turns that into a status node without a Tag.
                    sc = r.GetSCard();
                    Global.log.send("Got reader card.");
                    bool unsupported_card = false;
                    try
                    {
                        // supportedCard and the properties read after it may throw SCARDException;
                        // the inner catch then marks the card unsupported instead of dropping the
                        // reader.
                        if (sc.supportedCard == true)
                        {
                            Global.log.send("Card supported: " + sc.cardName);

                            // The node text is cardName without its first five characters, e.g.
                            // "12345Card" becomes "Card".
                            System.Windows.Forms.TreeNode tnc = tnr.Nodes.Add(sc.cardName.Substring(5));
                            tnc.Tag = sc;
                            tnc.ImageIndex = (int)tvImageIndexes.SolbetecCard;
                            tnc.SelectedImageIndex = (int)tvImageIndexes.SolbetecCard;
                            unsupported_card = false;

                            // The "Container" child carries the same SCard in its Tag and the
                            // SolbetecCard image. Other code tells it apart from the card node
                            // only by the text "Container", so renaming this text disables the
                            // container menu.
                            System.Windows.Forms.TreeNode tnx = tnc.Nodes.Add("Container");
                            tnx.ImageIndex = (int)tvImageIndexes.SolbetecCard;
                            tnx.SelectedImageIndex = (int)tvImageIndexes.SolbetecCard;
                            tnx.Tag = sc;
                        }
                        else
                        {
                            Global.log.send("Card not supported: ProviderName: " + sc.cardModuleProviderName);

                            unsupported_card = true;
                        }
                    }
                    catch (SCARDException sce)
                    {
                        // rc is written as unsigned hex, e.g. rc -1 appears as 0xFFFFFFFF.
                        Global.log.send("SCARDException: 0x" + ((uint)sce.rc).ToString("X") + ": " + sce.ToString());
                        unsupported_card = true;
                    }

                    // The unsupported node still carries the SCard in its Tag but has image 1.
                    // AfterSelect therefore takes the SCard branch and calls ShowGenericCardInfo
                    // with notSupported true.
                    if (unsupported_card == true)
                    {
                        System.Windows.Forms.TreeNode tnc = tnr.Nodes.Add("Unsupported Card.");
                        tnc.Tag = sc;
                        tnc.ImageIndex = (int)tvImageIndexes.UnsupportedCard;
                        tnc.SelectedImageIndex = (int)tvImageIndexes.UnsupportedCard;
                    }
                }
                catch (SCARDException sce)
                {
                    Global.log.send("SCARDException sce: " + sce.Message);
                    // Both status nodes have no Tag, so selecting them only shows their text in
                    // the info list.
                    if (sce.NoCardInReader)
                    {
                        System.Windows.Forms.TreeNode tnc = tnr.Nodes.Add("No Card");
                        tnc.ImageIndex = (int)tvImageIndexes.NoCard;
                        tnc.SelectedImageIndex = (int)tvImageIndexes.NoCard;
                    }
                    else
                    {
                        System.Windows.Forms.TreeNode tnc = tnr.Nodes.Add(sce.Message);
                        tnc.ImageIndex = (int)tvImageIndexes.ErrorCard;
                        tnc.SelectedImageIndex = (int)tvImageIndexes.ErrorCard;
                    }
                }
            } // list for

            // Every reader is expanded, so the card and Container nodes are visible without
            // clicking.
            tvTree.ExpandAll();

            Global.log.send("<__RefreshTree");
        }
        /// <summary>
        /// Walks depth first and destructs child Tags before the parent's. The card node and its
        /// Container node share one SCard, so the same object reaches Destruct twice, once for each
        /// node; exceptions are swallowed here and in Destruct.
        /// </summary>
        private void clear(System.Windows.Forms.TreeNodeCollection treeNodeCollection)
        {
            foreach (System.Windows.Forms.TreeNode tn in treeNodeCollection)
            {
                if (tn.Nodes.Count > 0)
                {
                    clear(tn.Nodes);
                }
                try
                {
                    Destruct(tn.Tag);
                }
                catch { }
                tn.Tag = null;
            }
            // Nodes are removed only after every Tag in the collection has been passed to Destruct
            // and set to null.
            treeNodeCollection.Clear();
        }

        /// <summary>
        /// Dispatches on the runtime type: SCardHelper and SCard get Destruct, while any other Tag,
        /// such as a Reader, is left alone. Exceptions are swallowed so one failing object does not
        /// stop the teardown.
        /// </summary>
        private void Destruct(object o)
        {
            try
            {
                if (o is SCardHelper)
                {
                    (o as SCardHelper).Destruct();
                }
                else if (o is SCardHelper.SCard)
                {
                    (o as SCardHelper.SCard).Destruct();
                }
                o = null;
            }
            catch { }
        }
        /// <summary>
        /// Empties both lists and builds their columns once. It also starts a new group cache, so
        /// each selection begins with an empty pane.
        /// </summary>
        private void resetLV()
        {
            lvInfo.Items.Clear();
            lvContainers.Items.Clear();

            // On the first call lvInfo has no columns, so two are added and the client width is
            // split evenly, e.g. 652 px gives 326 px each.
            if (lvInfo.Columns.Count != 2)
            {
                // info list view 
                lvInfo.Columns.Add("Attribute");
                lvInfo.Columns.Add("Value");
                int colwidth = lvInfo.ClientRectangle.Width / lvInfo.Columns.Count;
                foreach (ColumnHeader ch in lvInfo.Columns)
                {
                    ch.Width = colwidth;
                }
            }
            // container list view
            if (lvContainers.Columns.Count != 6)
            {
                lvContainers.Columns.Clear();
                lvContainers.Columns.Add("Idx", 30);
                lvContainers.Columns.Add("", 17, HorizontalAlignment.Center);
                lvContainers.Columns.Add("Name", "Name", 60);
                lvContainers.Columns.Add("Key Usage", 113);
                lvContainers.Columns.Add("Size", 36);
                lvContainers.Columns.Add("Certificate", "Certificate").Width = 100;
                int currentColWidth = 0;
                foreach (ColumnHeader ch in lvContainers.Columns)
                {
                    currentColWidth += ch.Width;
                }
                // The fixed widths add up to 30+17+60+113+36+100 = 356 px, so Certificate takes
                // the remaining width. For a client width of 600, that is 600 − 356 + 100 = 344
                // px.
                lvContainers.Columns["Certificate"].Width = lvContainers.ClientRectangle.Width - currentColWidth + 100;
            }
            // Groups from the previous selection are dropped together with the cache, so addInfo
            // creates them again.
            lvGroupCache = new Dictionary<string, ListViewGroup>();
            lvInfo.Groups.Clear();
        }

        
        private void addInfo(string attribute, string value)
        {
            ListViewItem lvi = new ListViewItem(attribute);
            lvi.SubItems.Add(value);
            lvInfo.Items.Add(lvi);
        }
        /// <summary>
        /// Reuses a cached group for a known title, or creates one, registers it with lvInfo and
        /// caches it; grouping is then switched on for the list.
        /// </summary>
        private void addInfo(string group, string attribute, string value)
        {
            ListViewGroup lvg;
            if (!lvGroupCache.TryGetValue(group, out lvg))
            {
                lvg = new ListViewGroup(group);
                lvInfo.Groups.Add(lvg);
                lvGroupCache.Add(group, lvg);
            }
            ListViewItem lvi = new ListViewItem(attribute);
            lvi.SubItems.Add(value);
            lvi.Group = lvg;
            lvInfo.Items.Add(lvi);
            lvInfo.ShowGroups = true;
        }

        /// <summary>
        /// The first string becomes the item text and the rest become subitems in column order. The
        /// tag, a CertificateMap for containers, is what the container actions read back.
        /// </summary>
        private ListViewItem AddLVEntry(ListView lv, object tag, params string[] arg)
        {
            ListViewItem lvi = lv.Items.Add(new ListViewItem(arg));
            lvi.Tag = tag;
            return lvi;
        }

        /// <summary>
        /// Must be paired with EndLVUpdate, which ends the same four suspensions and forces a
        /// repaint.
        /// </summary>
        private void BeginLVUpdate()
        {
            lvInfo.BeginUpdate();
            lvContainers.BeginUpdate();
            tvTree.SuspendLayout();
            tvTree.BeginUpdate();
        }
        private void EndLVUpdate()
        {
            lvInfo.EndUpdate();
            lvContainers.EndUpdate();
            lvInfo.Refresh();
            lvContainers.Refresh();
            tvTree.EndUpdate();
            tvTree.ResumeLayout();
            tvTree.Refresh();
        }
        #endregion
        /// <summary>
        /// Fills the right-hand pane for the selected node and enables the Smartcard and Container
        /// menus according to it. Card and container nodes share the SolbetecCard image, so both
        /// enable the Smartcard menu.
        /// </summary>
        private void tvTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Skips the events that tree rebuilding raises; RefreshTreeI selects a node itself
            // once updating is cleared.
            if (updating == true)
                return;
            try
            {
                // Any exception while reading SelectedNode is treated as no selection.
                if (tvTree.SelectedNode == null)
                    return;
            }
            catch
            {
                return;
            }

            System.Windows.Forms.Cursor backupCursor = this.Cursor;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // reset
            BeginLVUpdate();

            resetLV();

            bool supportedCard = false;
            bool supportedContainer = false;
            // Card nodes and Container nodes both have image 0, so either one counts as a
            // supported card here.
            if (tvTree.SelectedNode != null && tvTree.SelectedNode.ImageIndex == (int)tvImageIndexes.SolbetecCard)
                supportedCard = true;
            tsbSmartcard.Enabled = supportedCard;

            // Only the text "Container" tells the container node apart from the card node above
            // it.
            if (supportedCard == true && tvTree.SelectedNode.Text == "Container")
                supportedContainer = true;
            tsbContainer.Enabled = supportedContainer;

            if (supportedCard == true)
            {
                // Nodes with image 0 are built only in __RefreshTree's supported branch, whose
                // Tags are the SCard.
                SCardHelper.SCard sc = (SCardHelper.SCard)tvTree.SelectedNode.Tag;
                MDIWrapper m = null;
                try
                {
                    // Reading mdiWrapper can throw SCARDException; the error is shown and m stays
                    // null, which leads to the generic card view below.
                    m = sc.mdiWrapper;
                }
                catch (SCARDException sce)
                {
                    ShowMDIError(sce);
                }
                if (m == null)
                {
                    tsbContainer.Enabled = false;
                    ShowGenericCardInfo(sc, false);
                }
                else
                {
                    // container
                    if (supportedContainer == true)
                    {
                        // list
                        List<MDIWrapper.CertificateMap> cml = m.containers;
                        // The first listed container is selected unless a default one appears;
                        // with several defaults the last one wins, e.g. defaults at list positions
                        // 2 and 4 select position 4.
                        ListViewItem lvi_first = null;
                        foreach (MDIWrapper.CertificateMap cm in cml)
                        {
                            ListViewItem _lvi = AddLVEntry(lvContainers, cm,
                                cm.idxString, cm.isDefault ? "*" : "", cm.containerName, cm.keyType.ToString(), cm.keySize.ToString(),
                                cm.certSubject);
                            if (lvi_first == null || cm.isDefault == true)
                                lvi_first = _lvi;
                        }
                        if (lvi_first != null)
                            lvi_first.Selected = true;

                        // Name is fitted to its content but kept at least 60 px wide, the width
                        // resetLV gives it.
                        ColumnHeader col = lvContainers.Columns["Name"];
                        col.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                        if (col.Width < 60)
                            col.Width = 60;
                        lvContainers.Columns["Certificate"].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

                        // Only one of the two lists is visible at a time; both fill Panel2.
                        lvContainers.Visible = true;
                        lvInfo.Visible = !lvContainers.Visible;
                    }
                    else
                    {
                        // some info
                        {
                            // The display name from GetCardName becomes the group title for every
                            // attribute of this card.
                            string cname = m.GetCardName(sc.cardName);

                            // token label
                            string info;
                            try
                            {
                                // A null result from ReadFile means no entry is shown; an
                                // SCARDException shows an error box but lets the remaining
                                // attributes load.
                                info = m.ReadFile("cscm", "TokenLabel");
                                if (info != null)
                                {
                                    addInfo(cname, "Token label", info);
                                }
                            }
                            catch (SCARDException sce)
                            {
                                MessageBoxError("Error reading Token Label." + Environment.NewLine + sce.Message);
                            }

                            // serial
                            addInfo(cname, "Serial number", m.GetCardSerialAsString());
                            // free bytes
                            addInfo(cname, "Available bytes", m.dwBytesAvailable.ToString());
                            // containers
                            addInfo(cname, "Containers used/total", (m.dwMaxKeyContainers - m.dwKeyContainersAvailable) + "/" + m.dwMaxKeyContainers);
                            // solbetec initialisation tool
                            try
                            {
                                info = m.ReadFile("cscm", "TokenInitTool");
                                if (info != null)
                                {
                                    addInfo(cname, "Initialisation tool", info);
                                }
                            }
                            catch (SCARDException sce)
                            {
                                MessageBoxError("Error reading TOKENINITTOOL." + Environment.NewLine + sce.Message);
                            }
                            // solbetec initialisation time
                            try
                            {
                                info = m.ReadFile("cscm", "TokenCreated");
                                if (info != null)
                                {
                                    addInfo(cname, "Initialisation time", info);
                                }
                            }
                            catch (SCARDException sce)
                            {
                                MessageBoxError("Error reading TokenCreated." + Environment.NewLine + sce.Message);
                            }
                            // ATR
                            try
                            {
                                // If atrString throws, the row shows "--" instead of aborting the
                                // display.
                                addInfo(cname, "ATR", sc.atrString);
                            }
                            catch
                            {
                                addInfo(cname, "ATR", "--");
                            }
                        }

                        lvContainers.Visible = false;
                        lvInfo.Visible = !lvContainers.Visible;
                    }
                    // refresh container menu
                    RefreshContainerMenu();
                }
            }
            else if (tvTree.SelectedNode != null)
            {
                if (tvTree.SelectedNode.Tag is SCardHelper.Reader)
                {
                    SCardHelper.Reader r = tvTree.SelectedNode.Tag as SCardHelper.Reader;
                    // Nodes[0] is the single child __RefreshTree adds under each reader: the card,
                    // "Unsupported Card.", "No Card" or an error message.
                    addInfo(r.readerName, "Smartcard", tvTree.SelectedNode.Nodes[0].Text);
                    lvContainers.Visible = false;
                    lvInfo.Visible = !lvContainers.Visible;
                }
                else if (tvTree.SelectedNode.Tag is SCardHelper.SCard)
                {
                    // Reached for the "Unsupported Card." node, whose Tag is an SCard but whose
                    // image is not SolbetecCard.
                    SCardHelper.SCard sc = (SCardHelper.SCard)tvTree.SelectedNode.Tag;
                    ShowGenericCardInfo(sc, true);
                }
                else
                {
                    // Covers the placeholder and the status nodes, which have no Tag; the node
                    // text becomes an empty group.
                    addInfo(tvTree.SelectedNode.Text, "", "");
                    lvContainers.Visible = false;
                    lvInfo.Visible = !lvContainers.Visible;
                }
            }
            // Closes the update begun before resetLV; the early returns above happen before it
            // begins.
            EndLVUpdate();
            this.Cursor = backupCursor;
        }

        /// <summary>
        /// Picks the message from the return code: two license codes get their own text, and every
        /// other code is reported as a possibly uninitialised card with the exception message.
        /// </summary>
        private void ShowMDIError(SCARDException sce)
        {
            Application.DoEvents();
            string additionalerror = "";
            if (sce.rc == unchecked((int)SCardHelper.SCARD_RC.SOLBETEC_MODULE_NOT_ACTIVATED))
            {
                additionalerror = "The card module for this card is not activated in the license key. Please contact Solbetec to find out about different license keys.";
                System.Windows.Forms.MessageBox.Show("Error communicating with the MDI interface." + System.Environment.NewLine +
                                                        additionalerror, this.Text);
                return;
            }
            if (sce.rc == unchecked((int)SCardHelper.SCARD_RC.SOLBETEC_MODULE_EXPECTED))
            {
                additionalerror = "The license key has expired. Please contact Solbetec to find out about different license keys.";
                System.Windows.Forms.MessageBox.Show("Error communicating with the MDI interface." + System.Environment.NewLine +
                                                        additionalerror, this.Text);
                return;
            }
            additionalerror = "This card may not be fully initialised.";
            System.Windows.Forms.MessageBox.Show("Error communicating with the MDI interface." + System.Environment.NewLine +
                                                    "(" + additionalerror + ") " + System.Environment.NewLine + 
                                                    System.Environment.NewLine + sce.Message, this.Text);
        }
        /// <summary>
        /// Fills lvInfo with CSP and ATR for a card without a usable MDI; notSupported only adds
        /// the "Card not supported: " prefix to the group title.
        /// </summary>
        private void ShowGenericCardInfo(SCardHelper.SCard card, bool notSupported)
        {
            string cardname;
            // An empty card name gets the "Unregistered card" group and skips the CSP lookup.
            if (card.cardName.Length == 0)
            {
                cardname = "Unregistered card";
                addInfo(cardname, "CSP", "ATR not registered.");
            }
            else
            {
                if (notSupported)
                {
                    cardname = "Card not supported: " + card.cardName;
                }
                else
                {
                    cardname = card.cardName;
                }
                // CSP
                try
                {
                    // cspProviderName may throw; the row then reads "ATR not registered." as for
                    // an unnamed card.
                    addInfo(cardname, "CSP", card.cspProviderName);
                }
                catch
                {
                    addInfo(cardname, "CSP", "ATR not registered.");
                }
            }
            // ATR
            try
            {
                addInfo(cardname, "ATR", card.atrString);
            }
            catch
            {
                addInfo(cardname, "ATR", "--");
            }

            lvContainers.Visible = false;
            lvInfo.Visible = !lvContainers.Visible;
        }

        private void tsbRefresh_Click(object sender, EventArgs e)
        {
            RefreshTree();
        }

        private void lvContainers_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {

        }

        private void lvContainers_DoubleClick(object sender, EventArgs e)
        {
            ShowSelectedCert();
        }
        private void zertifikatAnzeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSelectedCert();
        }

        private void MessageBoxError(string text)
        {
            MessageBox.Show(text, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void MessageBoxInfo(string text)
        {
            MessageBox.Show(text, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Requires exactly one selected container. The certificate comes from the CertificateMap
        /// set by AddLVEntry and is handed, together with this window's handle, to
        /// SCardHelper.CryptUIDlgViewContext.
        /// </summary>
        private void ShowSelectedCert()
        {
            if (lvContainers.SelectedItems.Count == 1)
            {
                ListViewItem _lvi = lvContainers.SelectedItems[0];
                MDIWrapper.CertificateMap cm = (MDIWrapper.CertificateMap)_lvi.Tag;
                if (cm != null && cm.cert != null)
                {
                    X509Certificate2 cert = cm.cert;
                    SCardHelper.CryptUIDlgViewContext(cert, this.Handle, null);
                }
                else
                {
                    MessageBoxInfo("The selected container doesn't have a certificate assigned.");
                }
            }
            else
            {
                MessageBoxInfo("No container selected.");
            }
        }

        private void authenticateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The confirmation appears only when the PIN dialog ended with OK.
            if (authenticatePIN(authType.authenticate))
            {
                Global.MessageBoxInfo(this, "PIN authenticate: OK");
            }
        }
        private void changeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (authenticatePIN(authType.change))
            {
                Global.MessageBoxInfo(this, "PIN change: OK");
            }
        }
        /// <summary>
        /// Returns true only when the dialog ends with OK. A missing or failing card returns false
        /// after GetSelectedSolbetecCardWithMDI has shown its message.
        /// </summary>
        private bool authenticatePIN(authType authType)
        {
            SCardHelper.SCard card = GetSelectedSolbetecCardWithMDI();
            if (card == null)
                return false;
            frmPinDialog pinDialog = new frmPinDialog(authType, card.mdiWrapper);
            if (pinDialog.ShowDialog(this) == DialogResult.OK)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Copies the selected container's certificate into the current user's personal ("My")
        /// store.
        /// </summary>
        private void zertifikatPropagierenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lvContainers.SelectedItems.Count == 1)
            {
                ListViewItem _lvi = lvContainers.SelectedItems[0];
                MDIWrapper.CertificateMap cm = (MDIWrapper.CertificateMap)_lvi.Tag;
                if (cm != null && cm.cert != null)
                {
                    X509Certificate2 cert = cm.cert;
                    X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    store.Open(OpenFlags.ReadWrite);
                    try
                    {
                        store.Add(cert);
                        // Success is reported only when the store contains the certificate after
                        // Add; otherwise nothing is shown.
                        if (store.Certificates.Contains(cert) == true)
                        {
                            string certdesc = "";
                            // The message names the certificate by FriendlyName, or by Subject
                            // when FriendlyName is empty.
                            if (cert.FriendlyName != "")
                                certdesc = cert.FriendlyName;
                            else
                                certdesc = cert.Subject;
                            MessageBoxInfo("The certificate \"" + certdesc + "\" has been propagated.");
                        }

                        store.Close();
                    }
                    catch (System.Security.Cryptography.CryptographicException ce)
                    {
                        // Only a CryptographicException from Open's store, Add or Close is
                        // reported here.
                        MessageBoxError("The certificate couldn't be propagated: " + Environment.NewLine + ce.Message);
                    }
                }
                else
                {
                    MessageBoxInfo("The selected container doesn't have a certificate assigned.");
                    return;
                }
            }
            else
            {
                MessageBoxInfo("No container selected.");
            }
        }

        /// <summary>
        /// Needs a card with a working MDI, exactly one selected container and an authenticated
        /// session, then asks for confirmation before deleting.
        /// </summary>
        private void containerLöschenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SCardHelper.SCard card = GetSelectedSolbetecCardWithMDI();
            if (card == null)
                return;
            if (lvContainers.SelectedItems.Count == 1)
            {
                // The PIN dialog opens only when the card is not authenticated yet; cancelling it
                // aborts the deletion.
                if (card.mdiWrapper.IsAuthenticated() == false && false == authenticatePIN(authType.authenticate))
                    return;
                StringBuilder sb = new StringBuilder();
                ListViewItem _lvi = lvContainers.SelectedItems[0];
                MDIWrapper.CertificateMap cm = (MDIWrapper.CertificateMap)_lvi.Tag;
                if (cm != null && cm.cert != null)
                {
                    // The wording names the certificate subject only when the container holds a
                    // certificate.
                    sb.AppendFormat("Do you really want to delete the container {0}:{1} with the associated certificate \"{2}\" irrevocably?", cm.idx, cm.containerName, cm.certSubject);
                }
                else
                {
                    sb.AppendFormat("Do you really want to delete the ontainer {0}:{1} irrevocably?", cm.idx, cm.containerName, cm.certSubject);
                }
                if (MessageBox.Show(this, sb.ToString(), this.Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The container is addressed by its index, cast to byte, not by its name.
                    SCardHelper.SCARD_RC rc = card.mdiWrapper.DeleteContainer((byte)cm.idx);
                    if (rc != SCardHelper.SCARD_RC.OK)
                    {
                        MessageBox.Show(this, "The following error occured while trying to delete the container: " + Environment.NewLine +
                            new SCARDException("Error deleting the container " + cm.idx, (int)rc).ToString(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(this, "The container has been deleted.", this.Text);
                    }
                    // Reloads after success and after failure alike, so the list always shows the
                    // card's current containers.
                    ReloadCardContainers();
                }
            }
            else
            {
                MessageBoxInfo("No container selected.");
            }
        }

        private void ShowNotImplemented()
        {
            MessageBox.Show("Not implemented.", this.Text);
        }

        private void tsbInfo_Click(object sender, EventArgs e)
        {
            Solbetec.frmAbout about = new Solbetec.frmAbout();
            about.ShowDialog(this);
        }

        /// <summary>
        /// On right-click, builds a classic ContextMenu mirroring the Container drop-down.
        /// PointToClient turns the screen cursor position into form coordinates for Show.
        /// </summary>
        private void lvContainers_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu cm = new ContextMenu();
                cm.MenuItems.AddRange(ConvertMenu(tsbContainer.DropDownItems));
                cm.Show(this, PointToClient(Cursor.Position));
            }
        }

        /// <summary>
        /// Runs on every select and deselect in the container list, so the per-container items
        /// follow the selection.
        /// </summary>
        private void lvContainers_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            RefreshContainerMenu();
        }
        
        private void RefreshContainerMenu()
        {
            // Items that need a particular container are enabled only when exactly one list item
            // is selected.
            bool containerSelected = (lvContainers.SelectedItems.Count == 1);

            zertifikatAnzeigenToolStripMenuItem.Enabled = containerSelected;
            zertifikatPropagierenToolStripMenuItem.Enabled = containerSelected;
            // GetSelectedSolbetecCardWithMDI returns null, and shows a message, when no supported
            // card is selected or it has no usable MDI. The card's items are then left as they are.
            SCardHelper.SCard card = GetSelectedSolbetecCardWithMDI();
            if (card == null)
                return;
            // Delete, import into the selected container and set-default need both a selection and
            // the applet; import into a new container and the PKCS #12 submenu need only the
            // applet.
            bool mdi = card.mdiWrapper.SolbetecAppletInstalled;
            containerLöschenToolStripMenuItem.Enabled = (containerSelected==false?false:mdi);
            inAusgewähltenContainerToolStripMenuItem.Enabled = (containerSelected == false ? false : mdi);
            inNeuenContainerToolStripMenuItem.Enabled = mdi;
            pKCS12DateiImportierenToolStripMenuItem.Enabled = mdi;
            containerAlsStandardSetzenToolStripMenuItem.Enabled = (containerSelected == false ? false : mdi);

            // Initialise and Global Platform Manager depend only on the card's GlobalPlatform
            // support, not on the container selection.
            bool supportGlobalPlatform = card.supportsGlobalPlatform;
            globalPlatformManagerToolStripMenuItem.Enabled = supportGlobalPlatform;
            initCardToolStripMenuItem.Enabled = supportGlobalPlatform;

            // When the selected container has a certificate and is already the default,
            // set-default is disabled again. Containers without a certificate keep the value set
            // above.
            if (lvContainers.SelectedItems.Count == 1)
            {
                ListViewItem _lvi = lvContainers.SelectedItems[0];
                MDIWrapper.CertificateMap cm = (MDIWrapper.CertificateMap)_lvi.Tag;
                if (cm != null && cm.cert != null)
                {
                    containerAlsStandardSetzenToolStripMenuItem.Enabled = (cm.isDefault == true ? false : mdi);
                }
            }
        }
        /// <summary>
        /// Builds MenuItems recursively from the tool-strip items, copying text, enabled state and
        /// submenus; each MenuItem keeps its source item in Tag.
        /// </summary>
        private MenuItem[] ConvertMenu(ToolStripItemCollection tsic)
        {
            List<MenuItem> mi = new List<MenuItem>();
            // Every item is cast to ToolStripMenuItem, so the collections passed in may contain
            // menu items only.
            foreach (ToolStripMenuItem ddi in tsic)
            {
                // The click forwards to PerformClick on the original tool-strip item, so the
                // context menu and the toolbar run the same handler. Enabled is copied once, when
                // the menu is built.
                MenuItem i = new MenuItem(ddi.Text, (object sendere, EventArgs ee) =>
                {
                    ((ToolStripItem)((MenuItem)sendere).Tag).PerformClick();
                });
                
                i.Tag = ddi;
                i.Enabled = ddi.Enabled;
                i.MenuItems.AddRange(ConvertMenu(ddi.DropDownItems));
                mi.Add(i);
            }

            return mi.ToArray();
        }

        /// <summary>
        /// Returns the selected supported card only if its MDI wrapper can be read and named;
        /// otherwise it shows an error box and returns null. Callers can then use card.mdiWrapper.
        /// </summary>
        private SCardHelper.SCard GetSelectedSolbetecCardWithMDI()
        {
            SCardHelper.SCard sc = null;
            MDIWrapper m = null;
            sc = GetSelectedSolbetecCard();
            if (sc == null)
                return null;
            try
            {
                m = sc.mdiWrapper;
                Global.log.send("Return selected card: " + m.GetCardName(sc.cardName));
                return sc;
            }
            catch (SCARDException sce)
            {
                Global.log.send("mdiError: " + sce.ToString());
                ShowMDIError(sce);
            }
            return null;
        }
        /// <summary>
        /// returns selected card or shows an alert
        /// </summary>
        private SCardHelper.SCard GetSelectedSolbetecCard()
        {
            // check for solbetec card>
            bool supportedCard = false;
            bool supportedContainer = false;
            if (tvTree.SelectedNode != null && tvTree.SelectedNode.ImageIndex == (int)tvImageIndexes.SolbetecCard)
                supportedCard = true;

            if (supportedCard == true && tvTree.SelectedNode.Text == "Container")
                supportedContainer = true;
            // Updates the Container button as a side effect, using the same image-and-text test as
            // tvTree_AfterSelect.
            tsbContainer.Enabled = supportedContainer;

            SCardHelper.SCard sc = null;
            if (supportedCard == true)
            {
                sc = (SCardHelper.SCard)tvTree.SelectedNode.Tag;

                return sc;
            }
            else
            {
                // Shown for every other selection, reader and status nodes included, so callers
                // need no message of their own on null.
                MessageBox.Show("Unsupported card.");
                return null;
            }
        }

        /// <summary>
        /// Only delegates to ReloadCardContainers; the card dialogs call it after they close.
        /// </summary>
        private void ReloadCard()
        {
            ReloadCardContainers();
        }
        /// <summary>
        /// Resets the card's container list and redisplays the node. If the selection is not a
        /// supported card or the MDI fails, the whole tree is rebuilt instead.
        /// </summary>
        private void ReloadCardContainers()
        {
            // check for solbetec card>
            bool supportedCard = false;
            bool supportedContainer = false;
            if (tvTree.SelectedNode != null && tvTree.SelectedNode.ImageIndex == (int)tvImageIndexes.SolbetecCard)
                supportedCard = true;

            if (supportedCard == true && tvTree.SelectedNode.Text == "Container")
                supportedContainer = true;
            tsbContainer.Enabled = supportedContainer;

            SCardHelper.SCard sc = null;
            if (supportedCard == true)
            {
                sc = (SCardHelper.SCard)tvTree.SelectedNode.Tag;
                try
                {
                    MDIWrapper m = sc.mdiWrapper;
                    // resetContainers is called on the wrapper before the node is redisplayed, so
                    // AfterSelect reads m.containers after the reset.
                    m.resetContainers();

                    TreeNode tn = tvTree.SelectedNode;
                    // Clearing the selection first makes assigning the same node a real change, so
                    // AfterSelect runs again and refills the pane.
                    tvTree.SelectedNode = null;
                    tvTree.SelectedNode = tn;
                }
                catch (SCARDException sce)
                {
                    Global.log.send("mdiError: " + sce.ToString());
                    RefreshTree();
                }
            }
            else
            {
                RefreshTree();
            }
        }

        /// <summary>
        /// Opens the GlobalPlatform manager for the selected card; unlike the container actions, it
        /// needs no working MDI.
        /// </summary>
        private void globalPlatformManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SCardHelper.SCard card = GetSelectedSolbetecCard();
            if (card != null)
            {
                if (card.supportsGlobalPlatform == false)
                {
                    MessageBoxError("This card does not support the GlobalPlatform infrastructure.");
                    return;
                }
                // Reconnects the card in exclusive mode before the dialog receives the card.
                card.ReconnectExclusive();

                GlobalPlatformManager gpm = new GlobalPlatformManager(card);
                System.Windows.Forms.Cursor backupCursor = this.Cursor;
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                // Holds back the handler thread while the dialog runs; a rebuild would call clear
                // and destruct the SCard the dialog is using.
                preventRefresh++;

                gpm.ShowDialog(this);

                preventRefresh--;

                this.Cursor = backupCursor;

                // reload container
                ReloadCard();
            }
        }

        private void inAusgewähltenContainerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportPKCS12(true);
        }
        private void inNeuenContainerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportPKCS12(false);
        }
        /// <summary>
        /// With selectedContainer true the PKCS #12 data goes into the selected container, which
        /// then must be the only selection; otherwise a new container is used and no selection is
        /// needed.
        /// </summary>
        private void ImportPKCS12(bool selectedContainer)
        {
            SCardHelper.SCard card = GetSelectedSolbetecCardWithMDI();
            if (card != null)
            {
                // The PIN is asked for before the selection check, so an unauthenticated card
                // prompts even when no container is selected.
                if (card.mdiWrapper.IsAuthenticated() == false && false == authenticatePIN(authType.authenticate))
                    return;
                if (selectedContainer == false || lvContainers.SelectedItems.Count == 1)
                {
                    frmImportPKCS12 ip;
                    if (selectedContainer == true)
                    {
                        ListViewItem _lvi = lvContainers.SelectedItems[0];
                        MDIWrapper.CertificateMap cm = (MDIWrapper.CertificateMap)_lvi.Tag;
                        ip = new frmImportPKCS12(card, cm);
                    }
                    else
                    {
                        ip = new frmImportPKCS12(card);
                    }

                    // Containers are reloaded only when the import dialog returns OK.
                    if (ip.ShowDialog() == DialogResult.OK)
                    {
                        ReloadCardContainers();
                    }
                }
                else
                {
                    MessageBoxInfo("No container selected.");
                }
            }
        }


        /// <summary>
        /// Same preconditions as deleting, but without a confirmation prompt; it reloads the
        /// containers after success or failure.
        /// </summary>
        private void containerAlsStandardSetzenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SCardHelper.SCard card = GetSelectedSolbetecCardWithMDI();
            if (card == null)
                return;
            if (lvContainers.SelectedItems.Count == 1)
            {
                if (card.mdiWrapper.IsAuthenticated() == false && false == authenticatePIN(authType.authenticate))
                    return;
                StringBuilder sb = new StringBuilder();
                ListViewItem _lvi = lvContainers.SelectedItems[0];
                MDIWrapper.CertificateMap cm = (MDIWrapper.CertificateMap)_lvi.Tag;

                // The default is changed by index, cast to byte, like DeleteContainer.
                SCardHelper.SCARD_RC rc = card.mdiWrapper.SetDefaultContainer((byte)cm.idx);
                if (rc != SCardHelper.SCARD_RC.OK)
                {
                    MessageBox.Show(this, "When modifying the container, the following error occurred: " + Environment.NewLine +
                        new SCARDException("Error modifying the container " + cm.idx, (int)rc).ToString(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(this, "The container has been set as the default container.", this.Text);
                }
                ReloadCardContainers();
            }
            else
            {
                MessageBoxInfo("No container selected.");
            }
        }

        /// <summary>
        /// Signals the native event handler to stop so the handler thread can leave its wait.
        /// Dispose signals it again and, if the thread is still alive, aborts it.
        /// </summary>
        private void frmDranolinSCardManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                MDIWrapper.MDITerminateSCardEventHandler();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the key settings dialog without checking the tree selection, so it works with any
        /// node selected.
        /// </summary>
        private void globalPlatformKeysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmSetGlobalPlatformKeys sgpk = new frmSetGlobalPlatformKeys();
            sgpk.ShowDialog();
        }

        /// <summary>
        /// Same pattern as the GlobalPlatform manager: GlobalPlatform check, exclusive reconnect,
        /// refresh hold during the modal dialog, then a container reload.
        /// </summary>
        private void initCardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SCardHelper.SCard card = GetSelectedSolbetecCard();
            if (card != null)
            {
                if (card.supportsGlobalPlatform == false)
                {
                    MessageBoxError("This card does not support the GlobalPlatform infrastructure.");
                    return;
                }
                card.ReconnectExclusive();

                preventRefresh++;

                frmInitialiseToken frm = new frmInitialiseToken(card);
                frm.ShowDialog();

                preventRefresh--;

                ReloadCard();
            }
        }

        /// <summary>
        /// Handler of the menu item hidden in the designer; it reports whether the selected card's
        /// MDI session is authenticated.
        /// </summary>
        private void testToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            SCardHelper.SCard card = GetSelectedSolbetecCardWithMDI();
            if (card != null)
            {
                Global.MessageBoxInfo(this, "Authenticated: " + card.mdiWrapper.IsAuthenticated());
            }
        }
    }
}
