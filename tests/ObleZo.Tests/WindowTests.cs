/*
 * Drives the main window in-process on the virtual card, as a user would. The constructor inserts
 * the card, clears Global.CLI and waits until the tree shows a container. Each test then selects
 * tree nodes and clicks tool-bar menu paths through Click or Do. Meanwhile a WinForms timer
 * answers each window that opens with the next step in order: Fill for typed dialogs, Pin for the
 * PIN dialog, Box for message boxes. Box keeps every message box text in said for the test to
 * compare, and Do fails a test when an unexpected window had to be closed or a step was never
 * used. Dispose releases the card handles held by the tree so that the next test's window can open
 * the card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GlobalPlatformLib;
using GlobalPlatformLib.PCSC;
using Xunit;

namespace ObleZo.Tests
{
    /// <summary>
    /// The windows as the user works them: the main window on the virtual card (fresh, PIN 123456,
    /// label "Team-Token"), its menus, and the dialogs they open, answered by a timer that types
    /// into their boxes and presses their buttons as a user would.
    /// </summary>
    [Collection("card")]
    public class WindowTests : IDisposable
    {
        readonly CardFixture f;
        readonly frmDranolinSCardManager main;
        /// <summary>
        /// Texts of the message boxes Box answered, in order, plus "unexpected: ..." entries that
        /// Do adds for windows it had to close.
        /// </summary>
        readonly List<string> said = new List<string>();

        public WindowTests(CardFixture f)
        {
            this.f = f;
            f.InsertCard("--label", "Team-Token");
            // Cleared before the window is built; Run clears it the same way after every command.
            Global.CLI = false;
            main = new frmDranolinSCardManager();
            main.Show();
            // Until pumps messages until the tree lists a node named Container under the reader.
            Until(() => Node("Container") != null);
        }

        public void Dispose()
        {
            // the card handles of the tree are let go (as a refresh or the program's end does), so
            // that the next test's window can take the card exclusively
            foreach (TreeNode n in Get<TreeView>(main, "tvTree").Nodes.Cast<TreeNode>().SelectMany(r => r.Nodes.Cast<TreeNode>()))
                if (n.Tag is SCardHelper.SCard)
                    ((SCardHelper.SCard)n.Tag).Destruct();
            main.Close();
            // the window's Dispose ends with Application.Exit: its quit is taken here, not by the next test's dialogs
            Application.DoEvents();
        }

        static void Until(Func<bool> done)
        {
            // Up to 300 rounds of a 50 ms sleep (about 15 s plus the time DoEvents takes).
            // Messages are pumped every round so the window can update. done is checked once more
            // afterwards, so the assert reports the final state.
            for (int i = 0; i < 300 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(done(), "the window did not get there in 15 s");
        }

        static T Get<T>(Control form, string name) where T : Control
        {
            // Find with searchAllChildren true also looks into nested controls; indexing [0]
            // throws when no control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        TreeNode Node(string text)
        {
            TreeView tv = Get<TreeView>(main, "tvTree");
            // Searches the children of the first root and, for each child, the nodes directly
            // under it, depth first. It returns null while the tree has no root, and the first
            // match when texts repeat.
            return tv.Nodes.Count == 0 ? null : tv.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).FirstOrDefault(n => n.Text == text);
        }

        void Select(TreeNode node)
        {
            // Goes through Do with no steps, so a window that the selection opens is closed after
            // about 10 s and fails the test.
            Do(() => Get<TreeView>(main, "tvTree").SelectedNode = node);
        }

        /// <summary>A command of the program (its CLI, as CardFixture.Run), then back to the windows.</summary>
        string Run(params string[] args)
        {
            string output = f.Run(args);
            Global.CLI = false;
            return output;
        }

        void Import(string who)
        {
            // Imports through the command line, with -create, into a new container named after
            // who, using the fixture's PKCS #12 file for that name.
            Run("importpkcs12", "-reader", "0", "-pkcs12file", f.P12(who), "-pkcs12pwd", "secret", "-create", "-containername", who, "-pin", "123456");
        }

        List<string[]> Rows(string listView)
        {
            return Rows(main, listView);
        }

        /// <summary>Clicks the menu item at this path of the tool bar (e.g. "Smartcard", "PIN",
        /// "Authenticate") while the steps answer, one each, the windows it opens.</summary>
        void Click(string[] path, params Func<Form, bool>[] steps)
        {
            ToolStripItemCollection items = Get<ToolStrip>(main, "toolStrip1").Items;
            ToolStripItem item = null;
            foreach (string text in path)
            {
                // "&" is stripped so mnemonic markers in menu texts don't stop a match; First
                // throws if a level has no such item. Only drop-down items move the search one
                // level down, and the last item found is the one clicked.
                item = items.Cast<ToolStripItem>().First(i => i.Text.Replace("&", "") == text);
                if (item is ToolStripDropDownItem)
                    items = ((ToolStripDropDownItem)item).DropDownItems;
            }
            Do(item.PerformClick, steps);
        }

        /// <summary>Does act while the steps answer, one each, the windows it opens. A step runs
        /// posted to its window, not in the timer's tick, so that the timer also answers the windows
        /// the step itself opens.</summary>
        void Do(Action act, params Func<Form, bool>[] steps)
        {
            // A copy, so that steps can be taken out and put back without touching the caller's
            // array.
            List<Func<Form, bool>> todo = new List<Func<Form, bool>>(steps);
            // A Forms timer ticks on the UI thread, including inside the modal loop of a dialog
            // that act opened; that is how dialogs get answered while act is still blocked.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            int idle = 0;
            bool posted = false;
            timer.Tick += delegate
            {
                // The last visible open form other than main is taken as the window on top.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(w => w.Visible && w != main);
                // posted allows one pending step at a time, so ticks every 200 ms do not queue
                // more work for a window a step is still handling.
                if (top == null || posted)
                    return;
                posted = true;
                // BeginInvoke returns at once, so the tick ends and the timer keeps running;
                // posted is cleared first so later ticks can answer windows the step itself opens.
                top.BeginInvoke((MethodInvoker)delegate
                {
                    posted = false;
                    // The step is taken out before it runs, so a window opened during it receives
                    // the next step rather than this one again.
                    Func<Form, bool> step = todo.FirstOrDefault();
                    if (step != null)
                        todo.RemoveAt(0);
                    if (step != null && step(top))
                    {
                        idle = 0;
                        return;
                    }
                    // A step that refused the window goes back to the front and waits for the next
                    // window; when no steps are left, the tick only counts.
                    if (step != null)
                        todo.Insert(0, step);
                    // a window no step expects is closed after 10 s, so that the test ends and says so
                    if (++idle == 50)
                    {
                        // msgbox_text is a private field read by reflection; forms without it
                        // record only their title and labels.
                        FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        said.Add("unexpected: " + top.Text + " " + (text == null ? "" : text.GetValue(top)) + string.Join(" ", top.Controls.OfType<Label>().Select(l => l.Text)));
                        top.Close();
                        idle = 0;
                    }
                });
            };
            timer.Start();
            // act runs on the test's thread and returns only once the windows it opened modally
            // are closed.
            act();
            timer.Stop();
            // Fails if any window had to be closed, listing everything in said; after that, every
            // step must have been used.
            Assert.False(said.Any(s => s.StartsWith("unexpected")), string.Join(" / ", said));
            Assert.Empty(todo);
        }

        /// <summary>A message box: its text is kept in said, the button is pressed.</summary>
        Func<Form, bool> Box(string button)
        {
            return w =>
            {
                FieldInfo text = w.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Button press = w.Controls.Cast<Control>().OfType<Button>().FirstOrDefault(b => b.Text == button);
                // Any form without msgbox_text, or without a button of exactly this text, is
                // refused, so the step waits for a matching box.
                if (text == null || press == null)
                    return false;
                said.Add((string)text.GetValue(w));
                press.PerformClick();
                return true;
            };
        }

        /// <summary>A dialog of type T: the boxes get the texts (name, text, ...), then OK is pressed.</summary>
        static Func<Form, bool> Fill<T>(params string[] boxes) where T : Form
        {
            return w =>
            {
                if (!(w is T))
                    return false;
                // boxes holds pairs of control name and text, so i moves in steps of two.
                for (int i = 0; i < boxes.Length; i += 2)
                    Get<TextBox>(w, boxes[i]).Text = boxes[i + 1];
                Get<Button>(w, "btOK").PerformClick();
                return true;
            };
        }

        static Func<Form, bool> Pin(string pin)
        {
            return Fill<frmPinDialog>("tbPin", pin);
        }

        [Fact]
        public void TheTreeShowsReaderCardAndContainersAndFollowsTheCard()
        {
            Assert.Equal("Virtual PCD 00 00", Get<TreeView>(main, "tvTree").Nodes[0].Text);
            Assert.NotNull(Node("Virtual PKI Card"));
            Assert.NotNull(Node("Container"));
            f.RemoveCard();
            Until(() => Node("No Card") != null);
            f.InsertCard("--label", "Team-Token");
            Until(() => Node("Container") != null);
        }

        [Fact]
        public void SelectingTheCardShowsItsDataAndTheContainersTheirTable()
        {
            Import("alice");
            // The parent of the container node is the card node, which fills lvInfo.
            Select(Node("Container").Parent);
            Dictionary<string, string> info = Rows("lvInfo").ToDictionary(r => r[0], r => r[1]);
            Assert.Equal("Team-Token", info["Token label"]);
            // One container used out of eight after a single import.
            Assert.Equal("1/8", info["Containers used/total"]);
            Assert.Matches("^3B8A8001", info["ATR"]);
            Assert.Contains("Serial number", info.Keys);
            Assert.Contains("Available bytes", info.Keys);

            Select(Node("Container"));
            string[] row = Rows("lvContainers").Single();
            // The first three columns are index 0, the "*" that marks the default, and the
            // container name; column 5 holds the certificate subject.
            Assert.Equal(new[] { "0", "*", "alice" }, row.Take(3));
            Assert.Equal("O=Test, CN=alice", row[5]);
        }

        [Fact]
        public void AContainerSelectionChangeWhileTheReaderIsSelectedOnlySaysSo()
        {
            Select(Node("Container"));
            // Selecting the reader clears the container list before the handler is called by
            // reflection with null sender and arguments; the only effect expected is the
            // "Unsupported card." box.
            Select(Get<TreeView>(main, "tvTree").Nodes[0]);
            // the list's ItemSelectionChanged, as for a row that goes with the cleared list
            MethodInfo changed = typeof(frmDranolinSCardManager).GetMethod("lvContainers_ItemSelectionChanged", BindingFlags.NonPublic | BindingFlags.Instance);
            Do(() => changed.Invoke(main, new object[] { null, null }), Box("OK"));
            Assert.Equal(new[] { "Unsupported card." }, said);
        }

        [Fact]
        public void ThePinDialogSaysTheTriesLeftAndEndsOkOnlyWithTheRightPin()
        {
            Select(Node("Container"));
            string message = null;
            // The first step enters a wrong PIN and reads the dialog's message after pressing OK.
            // The && makes that step succeed only if the dialog was a PIN dialog. The right PIN
            // then answers the next prompt, and a box reports success.
            Click(new[] { "Smartcard", "PIN", "Authenticate" },
                w => Pin("111111")(w) && (message = Get<Label>(w, "lblMessage").Text) != null,
                Pin("123456"), Box("OK"));
            Assert.Equal("Authenticate failed: 0x8010006B SCARD_W_WRONG_CHV" + Environment.NewLine + "Remaining attempts: 2", message);
            Assert.Equal(new[] { "PIN authenticate: OK" }, said);
        }

        [Fact]
        public void ThePinChangeNeedsTheNewPinTwiceAndTheOldOne()
        {
            Select(Node("Container"));
            Click(new[] { "Smartcard", "PIN", "Change" },
                Fill<frmPinDialog>("tbPin", "123456", "tbNewPin", "4321", "tbNewPinRepeat", "4322"),
                Fill<frmPinDialog>("tbNewPinRepeat", "4321"), Box("OK"));
            Assert.Equal(new[] { "PIN change: OK" }, said);
            int remaining;
            MDIWrapper m = ((SCardHelper.SCard)Node("Container").Tag).mdiWrapper;
            // The new PIN is checked on the card itself, through the MDIWrapper of the container
            // node's card.
            Assert.Equal(SCardHelper.SCARD_RC.OK, m.AuthenticatePin(MDIWrapper.CardUserID.user, "4321", out remaining));
        }

        [Fact]
        public void ImportGoesIntoANewAndIntoTheSelectedContainer()
        {
            Select(Node("Container"));
            Click(new[] { "Container", "Import PKCS #12 File", "In neuen Container" }, Pin("123456"),
                Fill<frmImportPKCS12>("tbFileName", f.P12("alice"), "tbPassword", "secret"));
            // Still one row after each import: the second one goes into the selected container
            // instead of adding one.
            Assert.Equal("O=Test, CN=alice", Rows("lvContainers").Single()[5]);

            Click(new[] { "Container", "Import PKCS #12 File", "In ausgewählten Container" }, Pin("123456"),
                Fill<frmImportPKCS12>("tbFileName", f.P12("bob"), "tbPassword", "secret"));
            Assert.Equal("O=Test, CN=bob", Rows("lvContainers").Single()[5]);
        }

        [Fact]
        public void SetDefaultAndDeleteAskForThePinFirst()
        {
            Import("alice");
            Import("bob");
            Select(Node("Container"));
            // Row 1 holds bob, the second import; setting it as default moves the "*" to that row.
            Get<ListView>(main, "lvContainers").Items[1].Selected = true;
            Click(new[] { "Container", "Set Container as Default" }, Pin("123456"), Box("OK"));
            Assert.Equal("*", Rows("lvContainers")[1][1]);

            Get<ListView>(main, "lvContainers").Items[0].Selected = true;
            Click(new[] { "Container", "Delete Container" }, Pin("123456"), Box("Yes"), Box("OK"));
            // said[1] is compared with itself because the question's ending is not fixed; its
            // start is checked below.
            Assert.Equal(new[] { "The container has been set as the default container.", said[1], "The container has been deleted." }, said);
            Assert.StartsWith("Do you really want to delete the container 0:", said[1]);
            Assert.Equal("O=Test, CN=bob", Rows("lvContainers").Single()[5]);
        }

        [Fact]
        public void TheGlobalPlatformManagerListsTheCardAndDeletes()
        {
            Select(Node("Container").Parent);
            List<string[]> attributes = null, before = null, after = null;
            // All the work happens inside this step, because the DELETE confirmation is a further
            // window that Box("Yes") answers while PerformClick waits. The row is found by its
            // column 1 value. After the delete, only the Issuer Security Domain row is left.
            Click(new[] { "Smartcard", "Global Platform Manager" }, w =>
            {
                if (!(w is GlobalPlatformManager))
                    return false;
                attributes = Rows(w, "listView1");
                before = Rows(w, "listViewAID");
                Get<ListView>(w, "listViewAID").Items[before.FindIndex(r => r[1] == "C00000000000000001")].Selected = true;
                ToolStripItem delete = Get<ToolStrip>(w, "toolStrip1").Items.Cast<ToolStripItem>().First(i => i.Text == "DELETE");
                delete.PerformClick();
                after = Rows(w, "listViewAID");
                w.Close();
                return true;
            }, Box("Yes"));
            Assert.Equal(new[] { "ATR", "Card name", "Serial" }, attributes.Select(r => r[0]));
            Assert.Equal(new[] { "Issuer Security Domain", "Applications or Security Domain", "Executable Load File" }, before.Select(r => r[0]));
            Assert.Equal(new[] { "Issuer Security Domain" }, after.Select(r => r[0]));
        }

        static List<string[]> Rows(Form w, string listView)
        {
            // Each row becomes an array of its subitem texts, first column first.
            return Get<ListView>(w, listView).Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
        }

        [Fact]
        public void InitialiseLoadsTheAppletWithLabelAndPin()
        {
            // the program loads the CAP file beside its executable: here, the test runner's
            string cap = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "DranolinPKIApplet.cap");
            // The CAP file is copied only when missing and deleted in finally only if copied here,
            // so an existing file stays.
            bool copied = !System.IO.File.Exists(cap);
            if (copied)
                System.IO.File.Copy(System.IO.Path.Combine(f.Bin, "DranolinPKIApplet.cap"), cap);
            try
            {
                Select(Node("Container").Parent);
                Click(new[] { "Smartcard", "Initialise" },
                    Fill<frmInitialiseToken>("tbLabel", "Fresh", "tbPin", "2468", "tbPinRepeat", "2468"), Box("Yes"), Box("OK"));
            }
            finally
            {
                if (copied)
                    System.IO.File.Delete(cap);
            }
            // said[0] is the text of the confirmation question.
            Assert.StartsWith("LOAD and INSTALL package 'C00000000000000001'", said[0]);
            Assert.Equal("Token initialized.", said[1]);
            // Selected again so that lvInfo is rebuilt before the new label is read.
            Select(Node("Container").Parent);
            Assert.Equal("Fresh", Rows("lvInfo").Single(r => r[0] == "Token label")[1]);
            int remaining;
            MDIWrapper m = ((SCardHelper.SCard)Node("Container").Tag).mdiWrapper;
            Assert.Equal(SCardHelper.SCARD_RC.OK, m.AuthenticatePin(MDIWrapper.CardUserID.user, "2468", out remaining));
        }

        [Fact]
        public void TheKeysDialogRefusesA31DigitKeyAndSavesThreeGoodOnes()
        {
            try
            {
                Click(new[] { "Smartcard", "Global Platform Keys" },
                    Fill<frmSetGlobalPlatformKeys>("tbEncKey", "404142434445464748494A4B4C4D4E4"), Box("OK"),
                    Fill<frmSetGlobalPlatformKeys>("tbEncKey", "404142434445464748494A4B4C4D4E4F"));
                Assert.StartsWith("Wrong key: '404142434445464748494A4B4C4D4E4'.", said.Single());
                // The last byte of the stored key comes from the last two digits typed, 4F.
                Assert.Equal(0x4F, GlobalPlatformManager.regEncKey[15]);
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GlobalPlatformManager.RegKeyPath);
                Assert.Equal(GlobalPlatformManager.regEncKey, rk.GetValue("EncKey"));
                Assert.Equal(new byte[16], rk.GetValue("KekKey"));
            }
            finally
            {
                // In finally all three keys are set to null and saved, whatever the asserts did.
                GlobalPlatformManager.regEncKey = GlobalPlatformManager.regMacKey = GlobalPlatformManager.regKekKey = null;
                GlobalPlatformManager.SaveRegKeys();
            }
        }

        [Fact]
        public void AboutShowsProductAndVersion()
        {
            string product = null, version = null;
            // "Info" is a top-level item, so the path has one step and the item is clicked
            // directly.
            Click(new[] { "Info" }, w =>
            {
                if (!(w is Solbetec.frmAbout))
                    return false;
                product = Get<Label>(w, "lblProduct").Text;
                version = Get<Label>(w, "lblVersion").Text;
                Get<Button>(w, "btOK").PerformClick();
                return true;
            });
            Assembly exe = typeof(frmDranolinSCardManager).Assembly;
            Assert.Equal(exe.GetCustomAttribute<AssemblyProductAttribute>().Product, product);
            // The version label is "Version " followed by the executable's assembly version.
            Assert.Equal("Version " + exe.GetName().Version, version);
        }
    }
}
