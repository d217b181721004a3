using System;
using System.Text.RegularExpressions;

using Solbetec.Data;

namespace Solbetec.ValbeFen
{
    /// <summary>
    /// One list entry of ctlDNEntriesList: a child node shown by its name or by one of its
    /// attributes. In sortable mode the node name carries the position in front, "NNN_name", and
    /// setting posIndex renames the node, so the order is what gets saved.
    /// </summary>
    public class dnEntryDisplay : IComparable<dnEntryDisplay>
    {
        private static Regex numName = new Regex(@"^(\d+)_(.*)$");

        private DataNode dn;
        private string displayAttr;
        private bool sortable;
        private int idx;

        public dnEntryDisplay(DataNode dn, string displayAttr, bool sortable)
        {
            this.dn = dn;
            this.displayAttr = displayAttr;
            this.sortable = sortable;
            updateIdx();
        }

        public static bool tryParseNumName(string name, out int num)
        {
            num = 0;
            Match m = numName.Match(name);
            return m.Success && int.TryParse(m.Groups[1].Value, out num);
        }

        public static string formatDnName(int num, string name)
        {
            return string.Format("{0:000}_{1}", num, name);
        }

        public int posIndex
        {
            get { return idx; }
            set
            {
                idx = value;
                if (sortable)
                    dn.rename(formatDnName(value, getName()));
            }
        }

        /// <summary>
        /// The display attribute's value when one is set and present, else the bare name.
        /// </summary>
        public string displayName
        {
            get
            {
                if (displayAttr != null)
                {
                    DataAttribute da = dn.getEntryByName(displayAttr);
                    if (da != null && da.value != null)
                        return da.value.ToString();
                }
                return getName();
            }
        }

        public DataNode getDataNode()
        {
            return dn;
        }

        /// <summary>
        /// The node name without its position prefix.
        /// </summary>
        public string getName()
        {
            Match m = numName.Match(dn._rDN);
            return m.Success ? m.Groups[2].Value : dn._rDN;
        }

        /// <summary>
        /// Reads the position again from the node name (0 when it has none).
        /// </summary>
        public void updateIdx()
        {
            int n;
            idx = sortable && tryParseNumName(dn._rDN, out n) ? n : 0;
        }

        public int CompareTo(dnEntryDisplay other)
        {
            if (sortable)
                return idx.CompareTo(other.idx);
            return string.Compare(displayName, other.displayName, StringComparison.CurrentCultureIgnoreCase);
        }

        public override string ToString()
        {
            return displayName;
        }
    }
}
