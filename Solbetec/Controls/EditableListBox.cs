/*
 * Abstract ListBox whose subclasses expose their items as a string array.
 */
using System.Windows.Forms;

namespace Solbetec.Controls
{
    public abstract class EditableListBox : ListBox
    {
        public abstract string[] Items { get; set; }
    }

}
