namespace ObleZo
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// Shows and edits the GlobalPlatform keys kept in the registry (or the defaults while none is
    /// stored). Each key must be 32 hex digits (16 bytes); OK stores all three with
    /// GlobalPlatformManager.SaveRegKeys, and they are used from then on.
    /// </summary>
    public partial class frmSetGlobalPlatformKeys : Form
    {
        public frmSetGlobalPlatformKeys()
        {
            InitializeComponent();
            tbEncKey.Text = KeyToString(GlobalPlatformManager.regEncKey ?? GlobalPlatformManager.defaultEncKey);
            tbMacKey.Text = KeyToString(GlobalPlatformManager.regMacKey ?? GlobalPlatformManager.defaultMacKey);
            tbKekKey.Text = KeyToString(GlobalPlatformManager.regKekKey ?? GlobalPlatformManager.defaultKekKey);
        }

        private static string KeyToString(byte[] key)
        {
            return BitConverter.ToString(key).Replace("-", "");
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            foreach (TextBox tb in new TextBox[] { tbEncKey, tbMacKey, tbKekKey })
            {
                if (!Regex.IsMatch(tb.Text, "^[0-9A-Fa-f]{32}$"))
                {
                    Global.MessageBoxError(this, "Wrong key: '" + tb.Text + "'. Each key needs 32 hex digits (16 bytes).");
                    tb.Focus();
                    return;
                }
            }

            GlobalPlatformManager.regEncKey = Global.HexToByte(tbEncKey.Text);
            GlobalPlatformManager.regMacKey = Global.HexToByte(tbMacKey.Text);
            GlobalPlatformManager.regKekKey = Global.HexToByte(tbKekKey.Text);
            GlobalPlatformManager.SaveRegKeys();
            DialogResult = DialogResult.OK;
        }
    }
}
