/*
 * Manages the GlobalPlatform content of a smart card in two ways: static helpers that write their
 * results to console output, and a form that lists, loads and deletes card content. Every
 * operation builds a GlobalPlatform session from the card handle and the keys chosen by EncKey,
 * MacKey and KekKey. Static operations that change the card first reconnect exclusively, and their
 * finally blocks reset containers and reconnect shared. All loading goes through loadToCard. It
 * unzips a CAP file to a temporary folder, finds the component folder and reads the package AID
 * from Header.cap. It then refuses duplicates, asks for confirmation, and loads or installs. The
 * form keeps one session in gp and a list of AIDs that runs parallel to its list-view rows.
 */
using GlobalPlatformLib;
using GlobalPlatformLib.PCSC;
namespace ObleZo {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;
	using System.IO;

	using SCard = SCardHelper.SCard;

	using GP;

	using Ionic.Zip;


	public class GlobalPlatformManager : Form {

		/*
		 * ISD = Issuer Security Domain
		 * AID = Application Identifier
		 * GP  = GlobalPlatform
		 */

		public static byte[] defaultEncKey =
			new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
						  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

		public static byte[] defaultMacKey =
			new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
						  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

		public static byte[] defaultKekKey =
			new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
						  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};


		/// <summary>
		/// Keys read from the registry by other code. A null value means there is no registry key,
		/// so the matching property falls back to its default. SaveRegKeys writes a value for each
		/// non-null field and deletes the value for each null one.
		/// </summary>
		public static byte[] regEncKey = null;
		public static byte[] regMacKey = null;
		public static byte[] regKekKey = null;
		/// <summary>
		/// SaveRegKeys opens its own literal with the same text instead of this constant, so both
		/// must be changed together.
		/// </summary>
		public const string RegKeyPath = @"SOFTWARE\Solbetec\Smart Card Middleware\GlobalPlatform";

		/// <summary>
		/// Keys supplied from the console. When one is non-null it wins over both the registry key
		/// and the default key in the matching property.
		/// </summary>
		public static byte[] consoleEncKey = null;
		public static byte[] consoleMacKey = null;
		public static byte[] consoleKekKey = null;


		private SCard card = null;

		/// <summary>
		/// Set by reload only when a card was passed to the constructor. The toolbar handlers reuse
		/// this one session and do not open their own.
		/// </summary>
		private GlobalPlatform gp = null;

		/// <summary>
		/// Opens a session and prints three sections: issuer security domains, applications and
		/// security domains, and executable load files. Each section is bracketed by startList and
		/// endList, and each row shows the hex AID, the life-cycle text and the privileges text.
		/// </summary>
		public static void listApplets(SCard card) {

			try {

				GlobalPlatform gp = new GlobalPlatform(card.hCardHandle, EncKey, MacKey, KekKey);
				// Left-aligned columns 24, 12 and 8 characters wide. Longer values are not cut, so
				// wider values push the later columns right.
				string format = "{0,-24} {1,-12} {2,-8}";

				List<GlobalPlatform.IssuerSecurityDomain> domains = gp.listIssuerSecurityDomains();
				Global.WL("Issuer Security Domains");
				Global.startList();
				for (int i = 0; i < domains.Count; i++) {
					Global.WL(format, new object[] {byteArrayToString(domains[i].aid), domains[i].lifeCycleStateString(), GlobalPlatform.privilegesToString(domains[i].privileges)});
				}
				Global.endList();

				List<GlobalPlatform.Application> applications = gp.listApplicationsAndSecurityDomains();
				Global.WL("Applications or Security Domains");
				Global.startList();
				for (int i = 0; i < applications.Count; i++) {
					Global.WL(format, new object[] {byteArrayToString(applications[i].aid), applications[i].lifeCycleStateString(), GlobalPlatform.privilegesToString(applications[i].privileges)});
				}
				Global.endList();

				List<GlobalPlatform.ExecutableLoadFile> loadFiles = gp.listExecutableLoadFiles();
				Global.WL("Executable Load Files");
				Global.startList();
				for (int i = 0; i < loadFiles.Count; i++) {
					Global.WL(format, new object[] {byteArrayToString(loadFiles[i].aid), loadFiles[i].lifeCycleStateString(), GlobalPlatform.privilegesToString(loadFiles[i].privileges)});
				}
				Global.endList();

			} catch (Exception e) {
				throw e;
			}

		}

		public static void initialiseCard(SCard card, string tokenLabel, string pin) {
			initialiseCard(null, card, tokenLabel, pin);
		}

		/// <summary>
		/// Order matters: reconnect exclusively, read the CPLC, remove any earlier copy of the
		/// fixed applet AID, then load and install the bundled CAP file from the executable's
		/// folder. Finally the applet is initialised through the card's MDI wrapper with the token
		/// label, the CPLC serial and the PIN.
		/// </summary>
		public static void initialiseCard(QuestionDelegate question, SCard card, string tokenLabel, string pin) {

			if (question == null) {
				// With no question delegate, every confirmation inside loadToCard is answered yes,
				// so the load runs without prompting.
				question = delegate(string message) {
					return true;
				};
			}

			try {
			
				card.ReconnectExclusive();

				GlobalPlatform gp = new GlobalPlatform(card.hCardHandle, EncKey, MacKey, KekKey);

			    Global.log.send("before 'gp.getCPLC()'");                
				// Read before anything is deleted or loaded, because cplc.serial is passed to
				// InitializeApplet at the end.
				CPLC cplc = gp.getCPLC();
				
                List<GlobalPlatform.ExecutableLoadFile> files = gp.listExecutableLoadFiles();
				// Any existing load file whose AID matches solbetecAID is deleted first, so the
				// package below can be loaded fresh instead of being rejected by the duplicate
				// check in loadToCard.
				for (int i = 0; i < files.Count; i++) {
					if (equals(files[i].aid, solbetecAID)) {
						Global.WL("Solbetec applet found.");
						Global.WL("Removing existing Solbetec applet.");
						gp.deleteAID(solbetecAID, true);
					}
				}

                Global.WL("Loading Content of \"DranolinPKIApplet.cap\" to card.");
				// install is true and the message delegate is null, so loadToCard stays silent if
				// it finds a duplicate and simply returns.
				loadToCard(
					question,
					null,
					true,
					Path.GetFullPath(Path.GetDirectoryName(Application.ExecutablePath) + "\\DranolinPKIApplet.cap"),
				    gp
				);

			    Global.WL("Initialising applet.");

			    Global.log.send("before 'card.getmdiWrapper()'");                

                MDIWrapper mdiWrapper = card.mdiWrapper;

                // Any return code other than OK becomes an SCARDException that carries the numeric
                // code.
                SCardHelper.SCARD_RC rc = mdiWrapper.InitializeApplet(tokenLabel, cplc.serial, pin);
				if (rc != SCardHelper.SCARD_RC.OK)
					throw new SCARDException("Error initialising applet.", (int)rc);

			} catch (Exception e) {
				throw e;
			} finally {
				// Each cleanup step has its own empty catch, so a failing reset neither skips the
				// shared reconnect nor replaces the exception already in flight.
				try {card.mdiWrapper.resetContainers();} catch {}
				try {card.ReconnectShared();} catch {}
			}
		}
		
		/// <summary>
		/// Loads or installs one CAP file with automatic confirmation. Messages such as the
		/// duplicate notice go to console output.
		/// </summary>
		public static void loadCAPFile(SCard card, string capFileName, bool install) {

			try {
				// A missing file is only reported. The exclusive reconnect is skipped, but the
				// finally block still resets containers and reconnects shared.
				if (!File.Exists(capFileName)) {
					Global.WL("File not found: "+capFileName);
					return;
				}

				card.ReconnectExclusive();

				GlobalPlatform gp = new GlobalPlatform(card.hCardHandle, EncKey, MacKey, KekKey);
				
				loadToCard(
					null,
					delegate(string msg) {Global.WL(msg);},
					install,
					Path.GetFullPath(capFileName),
					gp
				);
			} catch (Exception e) {
				throw e;
			} finally {
				try {card.mdiWrapper.resetContainers();} catch {}
				try {card.ReconnectShared();} catch {}
			}
		}

		/// <summary>
		/// Deletes the given AID only after HasAID finds it among load files, applications or
		/// security domains. The true argument passed to deleteAID is the same one used by every
		/// other delete call here.
		/// </summary>
		public static void deleteApplet(SCard card, byte[] aid) {
			try {
				card.ReconnectExclusive();

				GlobalPlatform gp = new GlobalPlatform(card.hCardHandle, EncKey, MacKey, KekKey);

				string s = byteArrayToString(aid);

				if (HasAID(gp, aid) == false) {
					Global.WL("AID '"+s+"' not found on token.");
					return;
				 }

				 Global.WL("Removing applet: "+s);
				 gp.deleteAID(aid, true);
				 Global.WL("Deleted.");
			} catch (Exception e) {
				throw e;
			} finally {
				try {card.mdiWrapper.resetContainers();} catch {}
				try {card.ReconnectShared();} catch {}
			}
		}

		/// <summary>
		/// Searches three lists in turn: load files, then applications and security domains, then
		/// issuer security domains. It returns true at the first exact byte match and false only
		/// after all three lists are checked.
		/// </summary>
		private static bool HasAID(GlobalPlatform gp, byte [] aid) {

		 	List<GlobalPlatform.ExecutableLoadFile> loadFiles =
				gp.listExecutableLoadFiles();
				 
			foreach (GlobalPlatform.ExecutableLoadFile ex in loadFiles) {
				if (equals(ex.aid, aid))
					return true;
			}

		 	List<GlobalPlatform.Application> applications =
				gp.listApplicationsAndSecurityDomains();
				 
			foreach (GlobalPlatform.Application ap in applications) {
				if (equals(ap.aid, aid))
					return true;
			}

		 		List<GlobalPlatform.IssuerSecurityDomain> domains =
				gp.listIssuerSecurityDomains();
				 
			foreach (GlobalPlatform.IssuerSecurityDomain isd in domains) {
				if (equals(isd.aid, aid))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Precedence is console key, then registry key, then the default array. The same rule
		/// holds in MacKey and KekKey. Each getter returns the stored array itself, not a copy.
		/// </summary>
		public static byte[] EncKey {
			get{
				if (consoleEncKey != null)
					return consoleEncKey;
				if (regEncKey != null)
					return regEncKey;
				return defaultEncKey;
			}
		}

		public static byte[] MacKey {
			get {
				if (consoleMacKey != null)
					return consoleMacKey;
				if (regMacKey != null)
					return regMacKey;
				return defaultMacKey;
			}
		}

		public static byte[] KekKey {
			get {
				if (consoleKekKey != null)
					return consoleKekKey;
				if (regKekKey != null)
					return regKekKey;
				return defaultKekKey;
			}
		}


		/// <summary>
		/// True only for equal length and equal bytes at every index. Two empty arrays are equal,
		/// and a null argument throws when its Length is read.
		/// </summary>
		private static bool equals(byte[] a, byte[] b) {
			if (a.Length == b.Length) {
				for (int i = 0; i < a.Length; i++) {
					if (a[i] != b[i])
						return false;
				}
				return true;
			}
			return false;
		}

		private static byte[] solbetecAID =
			new byte[] {0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01};

		/// <summary>
		/// Two uppercase hex digits per byte with no separator. For example, {0xC0, 0x01} gives
		/// "C001", and an empty array gives "".
		/// </summary>
		private static string byteArrayToString(byte[] b) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < b.Length; i++) {
				sb.Append(b[i].ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Any failure, such as a missing component file, yields 0. Absent components therefore
		/// just add nothing to the size total.
		/// </summary>
		private static int getFileLen(string path) {
			try {
				FileInfo info = new FileInfo(path);
				return (int)info.Length;
			} catch (Exception) {
				return 0;
			}
		}

		/// <summary>
		/// Filled by reload in the same order as the rows of listViewAID, so a selected row index
		/// is also an index into this list.
		/// </summary>
		private List<byte[]> listAIDs = new List<byte[]>();

		/// <summary>
		/// Takes the card exclusively for the life of the form. Load then calls reload, which
		/// builds gp from this card.
		/// </summary>
		public GlobalPlatformManager(SCard card) {
			this.card = card;
			card.ReconnectExclusive();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Leaves card null, so reload clears the lists and returns early, and gp stays null.
		/// </summary>
		public GlobalPlatformManager() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
	
		private void GlobalPlatformManager_Load(object sender, EventArgs e) {
			reload();
		}

		private static void loadToCard(bool install, string capFile, GlobalPlatform gp) {
			loadToCard(null, null, install, capFile, gp);
		}

		/// <summary>
		/// A null question means automatic yes, and a null message is dropped. The CAP file is
		/// unzipped into a new GUID-named folder under the temp path, so parallel loads never share
		/// a folder.
		/// </summary>
		private static void loadToCard(
			QuestionDelegate question,
			MessageDelegate message,
			bool install,
			string capFile,
			GlobalPlatform gp) {

			if (question == null) {
				question = delegate(string msg) {
					return true;
				};
			}

			if (message == null) {
				message = delegate(string msg) {
				};
			}

			string destPath = System.IO.Path.GetTempPath();
			if (!destPath.EndsWith("\\")) {
				destPath += "\\";
			}

			System.Guid guid = Guid.NewGuid();
			destPath += guid.ToString();

			if (extract(capFile, destPath) == false) {
				return;
			}

			try {
			string packagePath = destPath;
			// Descends into subdirectories until it reaches one with none but META-INF; at each level
			// the last non-META-INF entry returned wins. The deepest folder reached is the one
			// expected to hold the Header.cap, Import.cap and other component files.
			while (true) {
				string[] dirs = Array.FindAll(Directory.GetDirectories(packagePath), d => !d.EndsWith("META-INF"));
				if (dirs.Length == 0)
					break;
				foreach (String dir in dirs)
					if (!dir.EndsWith("META-INF"))
						packagePath = dir;
			}
			

			if (!packagePath.EndsWith("\\")) {
				packagePath += "\\";
			}

			// The AID length is read from byte 12 of Header.cap and the AID bytes from offset 13.
			// For example, if header[12] is 9, bytes 13 to 21 become the package AID used for the
			// duplicate check and the prompt.
			byte[]  header = System.IO.File.ReadAllBytes(packagePath+"Header.cap");
			byte[] applet = new byte[header[12]];
			Array.Copy(header, 13, applet, 0, header[12]);
			

			// The total of the listed component files is used only in the confirmation text. It is
			// not passed to load or install.
			int fileSize = 0;
			fileSize += getFileLen(packagePath + "Header.cap");
			fileSize += getFileLen(packagePath + "Directory.cap");
			fileSize += getFileLen(packagePath + "Import.cap");
			fileSize += getFileLen(packagePath + "Applet.cap");
			fileSize += getFileLen(packagePath + "Class.cap");
			fileSize += getFileLen(packagePath + "Method.cap");
			fileSize += getFileLen(packagePath + "StaticField.cap");
			fileSize += getFileLen(packagePath + "Export.cap");
			fileSize += getFileLen(packagePath + "ConstantPool.cap");
			fileSize += getFileLen(packagePath + "RefLocation.cap");

				List<GlobalPlatform.ExecutableLoadFile> files = gp.listExecutableLoadFiles();
				foreach (GlobalPlatform.ExecutableLoadFile exFile in files) {
					if (equals(exFile.aid, applet)) {
						message("An applet with the AID '" + byteArrayToString(applet) + "' already exists on this token.");
						return;
					}
				}

				// If the answer is no, nothing is sent to the card and the method falls through to
				// the cleanup.
				if (question(
					string.Format(
						"{0} package '{1}' containing {2} bytes onto card?",
						install?"LOAD and INSTALL":"LOAD",
						byteArrayToString(applet),
						fileSize))) {
					if (install) {
						gp.install(packagePath);
					} else {
						gp.load(packagePath);
					}
				}
			} catch (Exception e) {
				throw e;
			} finally {
				// Runs after success, a duplicate, a refusal or an exception, and removes the
				// whole extracted tree.
				System.IO.Directory.Delete(destPath, true);
			}
		}

		/// <summary>
		/// Extracts every entry and overwrites files that exist. A bad or missing archive throws
		/// from the ZipFile constructor or ExtractAll.
		/// </summary>
		private static bool extract(string sourceFile, string destPath) {
			using (ZipFile zip = new ZipFile(sourceFile))
				zip.ExtractAll(destPath, ExtractExistingFileAction.OverwriteSilently);
			return true;
		}

		private void addItemToListView1(string attr, string value) {
			ListViewItem item = new ListViewItem(attr);
			item.SubItems.Add(value);
			listView1.Items.Add(item);
		}

		/// <summary>
		/// Clears both views and listAIDs, then refills them from card data. The top view shows
		/// ATR, card name and serial. The AID view shows domains, then applications, then load
		/// files, each row added together with its AID so the indices stay aligned.
		/// </summary>
		private void reload() {

			listView1.Items.Clear();
			listViewAID.Items.Clear();
			listAIDs.Clear();


				byte[] atr;

				if (card != null) {
					gp = new GlobalPlatform(card.hCardHandle, EncKey, MacKey, KekKey);
					atr = card.atr;
				} else {
					return;
				}

				CPLC cplc = gp.getCPLC();

				// Takes the ATR bytes from index 9 up to the byte before the last. For a 20-byte
				// ATR that is 10 bytes, indices 9 to 18, decoded as ASCII.
				byte[] aCardName = new byte[atr.Length - 10];
				Array.Copy(atr, 9, aCardName, 0, atr.Length - 10);
				ASCIIEncoding ae = new ASCIIEncoding();

				addItemToListView1("ATR", byteArrayToString(atr));
				addItemToListView1("Card name", ae.GetString(aCardName));
				addItemToListView1("Serial", byteArrayToString(cplc.serial));

				List<GlobalPlatform.IssuerSecurityDomain> domains = gp.listIssuerSecurityDomains();
				for (int i = 0; i < domains.Count; i++) {
					ListViewItem item = new ListViewItem("Issuer Security Domain");
					item.SubItems.Add(byteArrayToString(domains[i].aid));
					item.SubItems.Add(domains[i].lifeCycleStateString());
					item.SubItems.Add(GlobalPlatform.privilegesToString(domains[i].privileges));
					listViewAID.Items.Add(item);
					listAIDs.Add(domains[i].aid);
				}

				List<GlobalPlatform.Application> applications = gp.listApplicationsAndSecurityDomains();
				for (int i = 0; i < applications.Count; i++) {
					ListViewItem item = new ListViewItem("Applications or Security Domain");
					item.SubItems.Add(byteArrayToString(applications[i].aid));
					item.SubItems.Add(applications[i].lifeCycleStateString());
					item.SubItems.Add(GlobalPlatform.privilegesToString(applications[i].privileges));
					listViewAID.Items.Add(item);
					listAIDs.Add(applications[i].aid);
				}

				List<GlobalPlatform.ExecutableLoadFile> loadFiles = gp.listExecutableLoadFiles();
				for (int i = 0; i < loadFiles.Count; i++) {
					ListViewItem item = new ListViewItem("Executable Load File");
					item.SubItems.Add(byteArrayToString(loadFiles[i].aid));
					item.SubItems.Add(loadFiles[i].lifeCycleStateString());
					item.SubItems.Add(GlobalPlatform.privilegesToString(loadFiles[i].privileges));
					listViewAID.Items.Add(item);
					listAIDs.Add(loadFiles[i].aid);
				}
						
		}

		/// <summary>
		/// GUI path for loading: a file dialog, a Yes/No box for confirmation and an info box for
		/// messages. Exceptions are shown as an error box instead of being thrown to the caller.
		/// </summary>
		private void loadToCard(bool install) {
			
			OpenFileDialog openDlg = new OpenFileDialog();
			DialogResult dr = openDlg.ShowDialog();

			if (dr != DialogResult.OK)
				return;

			try {

				QuestionDelegate question = delegate(string message) {
					return Global.MessageBoxYesNo(this, message) == DialogResult.Yes;
				};

				MessageDelegate info = delegate(string message) {
					Global.MessageBoxInfo(this, message);
				};
				
				loadToCard(
					question,
					info,
					install,
					openDlg.FileName,
					gp
				);

			} catch (Exception e) {
				Global.MessageBoxError(this, e.Message);
			}
		}

		private void toolStripButtonLoad_Click(object sender, EventArgs e) {
			loadToCard(false);
			reload();
		}

		private void listViewAID_Click(object sender, EventArgs e) {
		}

		private void toolStripButton4_Click(object sender, EventArgs e) {
			reload();
		}

		private void toolStripButtonDelete_Click(object sender, EventArgs e) {

			// Only the first selected row is acted on, even if several are selected.
			ListView.SelectedIndexCollection col = listViewAID.SelectedIndices;

			if (col.Count == 0) {
				return;
			}

			// col[0] is a row index into listViewAID and is used directly as an index into
			// listAIDs, which relies on reload keeping the two in step.
			DialogResult result = MessageBox.Show("Delete AID "+byteArrayToString(this.listAIDs[col[0]]), "", MessageBoxButtons.YesNo);

			if (result == DialogResult.Yes) {
				try{
					gp.deleteAID(this.listAIDs[col[0]], true);
				} catch (Exception x) {
					Global.MessageBoxError(this, x.Message);
				}
				
			}
			
			// Runs whether the delete succeeded, failed or was declined, so the view always
			// matches the card afterwards.
			reload();
		}

		private void toolStripButtonLA_Click(object sender, EventArgs e) {
			loadToCard(true);
			reload();
		}

		private void toolStripButtonINITMUSCLE_Click(object sender, EventArgs e) {
			gp.initMUSCLEApplet();
		}

		private void toolStripButtonPKCS15Init_Click(object sender, EventArgs e) {
			gp.pkcs15Init();
		}

		/// <summary>
		/// Writes each non-null registry key as a binary value under the current user. For each
		/// null key it deletes the value and does not throw if the value is absent.
		/// </summary>
		internal static void SaveRegKeys() {

			Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Solbetec\Smart Card Middleware\GlobalPlatform");
			if (rk != null) {

			if (regEncKey == null) {
				rk.DeleteValue("EncKey", false);
			} else {
				rk.SetValue("EncKey", regEncKey, Microsoft.Win32.RegistryValueKind.Binary);
			}

			if (regMacKey == null) {
				rk.DeleteValue("MacKey", false);
			} else {
				rk.SetValue("MacKey", regMacKey, Microsoft.Win32.RegistryValueKind.Binary);
			}

			if (regKekKey == null) {
				rk.DeleteValue("KekKey", false);
			} else {
				rk.SetValue("KekKey", regKekKey, Microsoft.Win32.RegistryValueKind.Binary);
			}

			rk.Close();
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Disposes the designer container only on an explicit dispose, not when called from a
			// finalizer.
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Each row has four columns: type, AID, life-cycle state and privileges. Rows are filled
		/// by reload.
		/// </summary>
		private System.Windows.Forms.ListView listViewAID;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader ColumnHeaderAttribute;
		private System.Windows.Forms.ColumnHeader ColumnHeaderValue;
		private System.Windows.Forms.ToolStripButton toolStripButtonLoad;
		private System.Windows.Forms.ToolStripButton toolStripButtonLA;
		private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
		private System.Windows.Forms.ToolStripButton toolStripButton4;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalPlatformManager));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLoad = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonLA = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.listView1 = new System.Windows.Forms.ListView();
            this.ColumnHeaderAttribute = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeaderValue = new System.Windows.Forms.ColumnHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.listViewAID = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton4,
            this.toolStripButtonLoad,
            this.toolStripButtonLA,
            this.toolStripButtonDelete});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(680, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton4.Image")));
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton4.Text = "REFRESH";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripButtonLoad
            // 
            this.toolStripButtonLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLoad.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLoad.Image")));
            this.toolStripButtonLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLoad.Name = "toolStripButtonLoad";
            this.toolStripButtonLoad.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonLoad.Text = "LOAD";
            this.toolStripButtonLoad.Click += new System.EventHandler(this.toolStripButtonLoad_Click);
            // 
            // toolStripButtonLA
            // 
            this.toolStripButtonLA.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonLA.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLA.Image")));
            this.toolStripButtonLA.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonLA.Name = "toolStripButtonLA";
            this.toolStripButtonLA.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonLA.Text = "LOAD and INSTALL";
            this.toolStripButtonLA.Click += new System.EventHandler(this.toolStripButtonLA_Click);
            // 
            // toolStripButtonDelete
            // 
            this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDelete.Image")));
            this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonDelete.Text = "DELETE";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.listView1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(680, 100);
            this.panel1.TabIndex = 1;
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnHeaderAttribute,
            this.ColumnHeaderValue});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(680, 100);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // ColumnHeaderAttribute
            // 
            this.ColumnHeaderAttribute.Text = "Attribute";
            this.ColumnHeaderAttribute.Width = 150;
            // 
            // ColumnHeaderValue
            // 
            this.ColumnHeaderValue.Text = "Value";
            this.ColumnHeaderValue.Width = 526;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.listViewAID);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 125);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(680, 340);
            this.panel2.TabIndex = 2;
            // 
            // listViewAID
            // 
            this.listViewAID.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.listViewAID.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewAID.FullRowSelect = true;
            this.listViewAID.HideSelection = false;
            this.listViewAID.Location = new System.Drawing.Point(0, 0);
            this.listViewAID.Name = "listViewAID";
            this.listViewAID.Size = new System.Drawing.Size(680, 340);
            this.listViewAID.TabIndex = 0;
            this.listViewAID.UseCompatibleStateImageBehavior = false;
            this.listViewAID.View = System.Windows.Forms.View.Details;
            this.listViewAID.Click += new System.EventHandler(this.listViewAID_Click);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Type";
            this.columnHeader1.Width = 160;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "AID";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Life Cycle State";
            this.columnHeader3.Width = 180;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Privileges";
            this.columnHeader4.Width = 180;
            // 
            // GlobalPlatformManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(680, 465);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GlobalPlatformManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GlobalPlatformManager";
            this.Load += new System.EventHandler(this.GlobalPlatformManager_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
