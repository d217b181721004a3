// Compile-only placeholders for the four windows the main window opens, which another issue
// (ObleZo's windows) adds: each shows that it is not there yet. ObleZo.csproj defines PENDING_<form>
// for each form whose file (src\ObleZo\<form>.cs, src\Solbetec\frmAbout.cs) does not exist yet;
// delete this file and those lines when the windows are all added.
using System.Windows.Forms;

namespace ObleZo
{
#if PENDING_frmPinDialog
    public class frmPinDialog : Form
    {
        public frmPinDialog(frmDranolinSCardManager.authType authType, GlobalPlatformLib.MDIWrapper mdiWrapper) { Text = "PIN (not available yet)"; }
    }

#endif
#if PENDING_frmInitialiseToken
    public class frmInitialiseToken : Form
    {
        public frmInitialiseToken(GlobalPlatformLib.PCSC.SCardHelper.SCard card) { Text = "Initialise (not available yet)"; }
    }

#endif
#if PENDING_frmSetGlobalPlatformKeys
    public class frmSetGlobalPlatformKeys : Form
    {
        public frmSetGlobalPlatformKeys() { Text = "GlobalPlatform keys (not available yet)"; }
    }
#endif
}

namespace Solbetec
{
#if PENDING_frmAbout
    public class frmAbout : Form
    {
        public frmAbout() { Text = "About (not available yet)"; }
    }
#endif
}
