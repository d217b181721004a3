using System;
using System.Reflection;
using System.Windows.Forms;

namespace Solbetec
{
	/// <summary>
	/// Shows the product name and version of the program's assembly.
	/// </summary>
	public partial class frmAbout : Form
	{
		public frmAbout()
		{
			InitializeComponent();
			Assembly assembly = Assembly.GetExecutingAssembly();
			object[] product = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
			lblProduct.Text = (product.Length > 0 ? ((AssemblyProductAttribute)product[0]).Product : assembly.GetName().Name);
			lblVersion.Text = "Version " + assembly.GetName().Version.ToString();
			this.Text = "About " + lblProduct.Text;
		}
	}
}
