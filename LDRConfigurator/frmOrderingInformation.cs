/*
 * Shows a fixed, read-only rich text box filled from the form's resources, with one Close button
 * set as both accept and cancel button, so Enter and Escape also close it. Clicking a link passes
 * the link text to Process.Start.
 */
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Solbetec.LDRConfigurator
{
	public class frmOrderingInformation : Form
	{
		public frmOrderingInformation()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form-Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmOrderingInformation));
			this.rtbOrderingInformations = new System.Windows.Forms.RichTextBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// rtbOrderingInformations
			// 
			this.rtbOrderingInformations.Location = new System.Drawing.Point(12, 12);
			this.rtbOrderingInformations.Name = "rtbOrderingInformations";
			this.rtbOrderingInformations.ReadOnly = true;
			this.rtbOrderingInformations.Size = new System.Drawing.Size(268, 172);
			this.rtbOrderingInformations.TabIndex = 4;
			this.rtbOrderingInformations.Text = resources.GetString("rtbOrderingInformations.Text");
			this.rtbOrderingInformations.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtbOrderingInformations_LinkClicked);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(222, 190);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(58, 23);
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// frmOrderingInformation
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(292, 225);
			this.ControlBox = false;
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.rtbOrderingInformations);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmOrderingInformation";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Ordering Informations";
			this.ResumeLayout(false);

		}

		#endregion

		private IContainer components;
		private RichTextBox rtbOrderingInformations;
		private Button btnClose;

		private void rtbOrderingInformations_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			// Any exception from starting the link is discarded, and the dialog stays open.
			try
			{
				Process.Start(e.LinkText);
			}
			catch { }
		}

	}
}
