/*
 * A modal WinForms dialog collects a PKCS #12 file path, a passphrase and a key container naming
 * choice, then passes them to the card's mdiWrapper.ImportPKCS12. Text changes in the file and
 * name boxes, and toggling Manual, all run CheckOKEnabled, which enables or disables the OK
 * button. btOK_Click repeats those checks before calling the import. The card and optional
 * container given to the constructor are kept in fields and read only when OK is clicked.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static GlobalPlatformLib.PCSC.SCardHelper;
using static GlobalPlatformLib.MDIWrapper;
using GlobalPlatformLib.PCSC;
using Solbetec;


namespace ObleZo
{
	/// <summary>
	/// Modal dialog that imports a PKCS #12 file onto the card. DialogResult becomes OK only after
	/// the import reports success, and any failed check leaves the dialog open.
	/// </summary>
	public class frmImportPKCS12 : Form
	{
		#region Constants

		const string msgPKCS12FileNotFound = "The PKCS #12 file was not found.";
		const string msgKeyContainerNameNotAllowedEmpty = "The key container name can not be empty.";
		const string msgErrorImportPKCS12File = "Failed to import the PKCS #12 file.";

		#endregion

		#region Attributes

		private IContainer components;
		private Button btOK;
		private Button btCancel;
		private Button btBrowse;
		private Label label1;
		private TextBox tbKeyContainerName;
		private TextBox tbPassword;
		private Label label3;
		private OpenFileDialog openFileDialog1;
		private TextBox tbFileName;
		private GroupBox gbKeyContainerName;
		private RadioButton rbKeyContainerNameManual;
		private RadioButton rbKeyContainerNameAutomatic;

		private SCard card;
		/// <summary>
		/// Null means a fresh import at index 255. Otherwise the import uses this container's idx
		/// and name.
		/// </summary>
		private CertificateMap container;

		#endregion

		/// <summary>
		/// Disposes the designer-created components, then lets the base form release its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// OK starts disabled, and nothing enables it until a file name or name-box change, or
		/// toggling Manual, runs CheckOKEnabled. Container names are capped at 40 characters.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmImportPKCS12));
			this.btOK = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.btBrowse = new System.Windows.Forms.Button();
			this.tbFileName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tbKeyContainerName = new System.Windows.Forms.TextBox();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.gbKeyContainerName = new System.Windows.Forms.GroupBox();
			this.rbKeyContainerNameManual = new System.Windows.Forms.RadioButton();
			this.rbKeyContainerNameAutomatic = new System.Windows.Forms.RadioButton();
			this.gbKeyContainerName.SuspendLayout();
			this.SuspendLayout();
			// 
			// btOK
			// 
			this.btOK.Enabled = false;
			this.btOK.Location = new System.Drawing.Point(390, 195);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 23);
			this.btOK.TabIndex = 4;
			this.btOK.Text = "OK";
			this.btOK.UseVisualStyleBackColor = true;
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(309, 195);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 5;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btBrowse
			// 
			this.btBrowse.Location = new System.Drawing.Point(437, 29);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.Size = new System.Drawing.Size(28, 23);
			this.btBrowse.TabIndex = 1;
			this.btBrowse.Text = "...";
			this.btBrowse.UseVisualStyleBackColor = true;
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			// 
			// tbFileName
			// 
			this.tbFileName.Location = new System.Drawing.Point(12, 31);
			this.tbFileName.Name = "tbFileName";
			this.tbFileName.Size = new System.Drawing.Size(419, 20);
			this.tbFileName.TabIndex = 0;
			this.tbFileName.TextChanged += new System.EventHandler(this.tbFileName_TextChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(76, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "PKCS #12 file:";
			// 
			// tbKeyContainerName
			// 
			this.tbKeyContainerName.Enabled = false;
			this.tbKeyContainerName.Location = new System.Drawing.Point(123, 41);
			this.tbKeyContainerName.MaxLength = 40;
			this.tbKeyContainerName.Name = "tbKeyContainerName";
			this.tbKeyContainerName.Size = new System.Drawing.Size(280, 20);
			this.tbKeyContainerName.TabIndex = 0;
			this.tbKeyContainerName.TextChanged += new System.EventHandler(this.tbKeyContainerName_TextChanged);
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(12, 75);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.Size = new System.Drawing.Size(196, 20);
			this.tbPassword.TabIndex = 2;
			this.tbPassword.UseSystemPasswordChar = true;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 60);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "Private key passphrase:";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "PKCS12 Dateien|*.pfx";
			this.openFileDialog1.Title = "PKCS12 Datei für Import auswählen";
			// 
			// gbKeyContainerName
			// 
			this.gbKeyContainerName.Controls.Add(this.rbKeyContainerNameManual);
			this.gbKeyContainerName.Controls.Add(this.rbKeyContainerNameAutomatic);
			this.gbKeyContainerName.Controls.Add(this.tbKeyContainerName);
			this.gbKeyContainerName.Location = new System.Drawing.Point(12, 105);
			this.gbKeyContainerName.Name = "gbKeyContainerName";
			this.gbKeyContainerName.Size = new System.Drawing.Size(453, 72);
			this.gbKeyContainerName.TabIndex = 3;
			this.gbKeyContainerName.TabStop = false;
			this.gbKeyContainerName.Text = "Key Container Name";
			// 
			// rbKeyContainerNameManual
			// 
			this.rbKeyContainerNameManual.AutoSize = true;
			this.rbKeyContainerNameManual.Location = new System.Drawing.Point(13, 42);
			this.rbKeyContainerNameManual.Name = "rbKeyContainerNameManual";
			this.rbKeyContainerNameManual.Size = new System.Drawing.Size(88, 17);
			this.rbKeyContainerNameManual.TabIndex = 8;
			this.rbKeyContainerNameManual.Text = "User defined:";
			this.rbKeyContainerNameManual.UseVisualStyleBackColor = true;
			this.rbKeyContainerNameManual.CheckedChanged += new System.EventHandler(this.rbKeyContainerNameManual_CheckedChanged);
			// 
			// rbKeyContainerNameAutomatic
			// 
			this.rbKeyContainerNameAutomatic.AutoSize = true;
			this.rbKeyContainerNameAutomatic.Checked = true;
			this.rbKeyContainerNameAutomatic.Location = new System.Drawing.Point(13, 19);
			this.rbKeyContainerNameAutomatic.Name = "rbKeyContainerNameAutomatic";
			this.rbKeyContainerNameAutomatic.Size = new System.Drawing.Size(72, 17);
			this.rbKeyContainerNameAutomatic.TabIndex = 7;
			this.rbKeyContainerNameAutomatic.TabStop = true;
			this.rbKeyContainerNameAutomatic.Text = "Automatic";
			this.rbKeyContainerNameAutomatic.UseVisualStyleBackColor = true;
			this.rbKeyContainerNameAutomatic.CheckedChanged += new System.EventHandler(this.rbKeyContainerNameAutomatic_CheckedChanged);
			// 
			// frmImportPKCS12
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(477, 230);
			this.Controls.Add(this.gbKeyContainerName);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbFileName);
			this.Controls.Add(this.btBrowse);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmImportPKCS12";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import PKCS #12 File";
			this.gbKeyContainerName.ResumeLayout(false);
			this.gbKeyContainerName.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#region Constructors

		/// <summary>
		/// Every constructor chains to the two-argument one, so InitializeComponent runs exactly
		/// once.
		/// </summary>
		public frmImportPKCS12()
			: this(null, null)
		{
		}

		public frmImportPKCS12(SCard card)
			: this(card, null)
		{
		}

		public frmImportPKCS12(SCard card, CertificateMap container)
		{
			InitializeComponent();

			this.card = card;
			this.container = container;

			// With an existing container, the name choice is locked. The box shows that
			// container's name, which is passed to the import together with the container's index.
			if( container != null )
			{
				gbKeyContainerName.Enabled = false;
				// Keep the text assignment below this line, because the Automatic handler clears
				// the name box whenever Automatic becomes checked.
				rbKeyContainerNameAutomatic.Checked = true;

				tbKeyContainerName.Text = container.containerName;
			}
		}

		#endregion
		
		#region Event Handlers

		private void btOK_Click(object sender, System.EventArgs e)
		{
			// The parameterless constructor leaves card null, so such an instance can never
			// import.
			if( card == null )
			{
				MessageBox.Show("card == null");
				return;
			}

			// Checked again here because the file can vanish after CheckOKEnabled enabled the
			// button.
			if( !File.Exists(tbFileName.Text) )
			{
				MessageBox.Show(this, msgPKCS12FileNotFound + Environment.NewLine + tbFileName.Text, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			if( rbKeyContainerNameManual.Checked && tbKeyContainerName.Text.Length == 0 )
			{
				MessageBox.Show(this, msgKeyContainerNameNotAllowedEmpty + Environment.NewLine + tbFileName.Text, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			SCARD_RC rc;

			if( container == null )
			{
				// Without a container the index is 255, and in Automatic mode the name box was
				// cleared, so an empty name is passed.
				rc = card.mdiWrapper.ImportPKCS12(255, tbFileName.Text, tbPassword.Text, tbKeyContainerName.Text);
			}
			else
			{
				rc = card.mdiWrapper.ImportPKCS12((byte)container.idx, tbFileName.Text, tbPassword.Text, tbKeyContainerName.Text);
			}

			// The exception object is only used to build message text with the return code. It is
			// shown, not thrown, and the dialog stays open.
			if( rc != SCARD_RC.SCARD_S_SUCCESS )
			{
				SCARDException ex = new SCARDException(msgErrorImportPKCS12File, (int)rc);
				MessageBox.Show(ex.Message);
				return;
			}

			// Assigning DialogResult on a modally shown form closes it and returns this value to
			// the caller.
			DialogResult = DialogResult.OK;
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			// Closes the modal dialog without touching the card.
			DialogResult = DialogResult.Cancel;
		}

		private void btBrowse_Click(object sender, System.EventArgs e)
		{
			// Writing the chosen path raises tbFileName_TextChanged, which re-evaluates the OK
			// button.
			if( DialogResult.OK == openFileDialog1.ShowDialog() )
			{
				tbFileName.Text = openFileDialog1.FileName;
			}
		}

		private void tbFileName_TextChanged(object sender, System.EventArgs e)
		{
			CheckOKEnabled();
		}

		/// <summary>
		/// Both radio buttons share the group box, so checking one unchecks the other and raises
		/// CheckedChanged on each.
		/// </summary>
		private void rbKeyContainerNameManual_CheckedChanged(object sender, System.EventArgs e)
		{
			tbKeyContainerName.Enabled = rbKeyContainerNameManual.Checked;
			CheckOKEnabled();
		}

		private void CheckOKEnabled()
		{
			// OK needs an existing file plus either Automatic or a non-empty user-defined name.
			btOK.Enabled = (rbKeyContainerNameAutomatic.Checked || tbKeyContainerName.Text.Length > 0) && File.Exists(tbFileName.Text);
		}
		#endregion

		#region UI Event Handlers

		/// <summary>
		/// Clearing a non-empty name raises tbKeyContainerName_TextChanged, which in turn re-runs
		/// CheckOKEnabled.
		/// </summary>
		private void rbKeyContainerNameAutomatic_CheckedChanged(object sender, System.EventArgs e)
		{
			if( rbKeyContainerNameAutomatic.Checked )
			{
				tbKeyContainerName.Text = "";
			}
		}

		/// <summary>
		/// Example: with Manual checked and the name box emptied, CheckOKEnabled yields false even
		/// if the file exists.
		/// </summary>
		private void tbKeyContainerName_TextChanged(object sender, System.EventArgs e)
		{
			CheckOKEnabled();
		}
		#endregion

	}
}
