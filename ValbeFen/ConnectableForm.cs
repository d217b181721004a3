/*
 * Windows Forms base window whose overridable hooks default to reporting disconnected and doing
 * nothing.
 */
using System.Windows.Forms;

namespace Solbetec.ValbeFen {
    public class ConnectableForm : Form {
        public virtual bool GetConnected()
        { return false; }
        public virtual void EnableApply()
        {}
    }
}
