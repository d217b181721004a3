using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bootstrapper
{
    /// <summary>
    /// One product's row: a check box with the product's name, its version and update texts, the
    /// state of its installation, and a button showing the product's info picture.
    /// </summary>
    public partial class ProductComponent : UserControl
    {
        public enum ComponentState : int
        {
            Waiting = 1,
            Running = 2,
            Done = 3,
            Failed = 4
        }

        private SOSProduct product;

        /// <summary>
        /// A row of the install list: the product chosen, with its state.
        /// </summary>
        public ProductComponent(string name)
        {
            InitializeComponent();
            checkBox.Text = name;
            checkBox.Checked = true;
            checkBox.AutoCheck = false;
            labelVersion.Visible = false;
            labelUpdate.Visible = false;
            State = ComponentState.Waiting;
        }

        /// <summary>
        /// A row of the add or remove list: the product and the version offered.
        /// </summary>
        public ProductComponent(string name, string version, SOSProduct product, bool update, bool enabled, bool check)
        {
            InitializeComponent();
            this.product = product;
            checkBox.Text = name;
            checkBox.Checked = check;
            checkBox.Enabled = enabled;
            labelVersion.Text = version;
            labelUpdate.Text = update ? "installed " + product.installedVersion : "";
            labelState.Visible = false;
            progressBar.Visible = false;
        }

        public bool Checked
        {
            get { return checkBox.Checked; }
        }

        public bool CheckBoxEnabled
        {
            set { checkBox.Enabled = value; }
        }

        public ComponentState State
        {
            set
            {
                labelState.Text = value.ToString();
                progressBar.Style = value == ComponentState.Running ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
                progressBar.Value = value == ComponentState.Waiting || value == ComponentState.Running ? 0 : 100;
            }
        }

        public new bool Update
        {
            set { labelUpdate.Visible = value; }
        }

        public void setUpdateText(string text)
        {
            labelUpdate.Text = text;
        }

        public void setInfoVisibility(bool visible)
        {
            buttonInfo.Visible = visible;
        }

        private void buttonInfo_Click(object sender, EventArgs e)
        {
            Form info = new Form();
            info.Text = checkBox.Text;
            info.ClientSize = new Size(706, 564);
            PictureBox picture = new PictureBox();
            picture.Dock = DockStyle.Fill;
            picture.Image = (Image)global::Bootstrapper.Properties.Resources.ResourceManager.GetObject(string.Format("SOS2012_INFO_{0}_706_564", product.shortName));
            info.Controls.Add(picture);
            info.ShowDialog(this);
        }
    }
}
