/*
 * Models one node of a hierarchical configuration store: child nodes in a dictionary keyed by
 * relative name, a list of DataAttribute entries, and a change state recording whether the node is
 * new, modified, deleted, temporary or default. Full names are built on demand by following parent
 * links to the root and joining relative names with the DataProvider's separator, in the direction
 * the provider sets. A second set of old names lets getOldFdn give the path the node had before a
 * rename. The parent-linking constructors, setParent, rename, unlinkFromParent and delete keep the
 * parent's childs dictionary in step with each node's current name. mapData copies typed entry
 * values into caller variables and logs each one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Solbetec.Data
{
	public class DataNode : ICloneable
	{
        /// <summary>
        /// Keyed by each child's current rDN; adding a second child under a name already present
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<String, DataNode> childs;
        /// <summary>
        /// Holds children that deleteChild took out of childs after they were marked _DELETE; they
        /// are kept here rather than dropped.
        /// </summary>
        public List<DataNode> deleteChilds;
        /// <summary>
        /// Names need not be unique; the single-result lookups return the first match.
        /// </summary>
        public List<DataAttribute> entries;
        
        public bool subChildsFetched;

        public enum State
        {
            _UNMODIFIED,
            _MODIFIED,
            _NEW,
            _DELETE,
            _TEMP,
            _DEFAULT
        };
        /// <summary>
        /// Null for a root, whose path comes from _baseDN instead.
        /// </summary>
        public DataNode parent;
        /// <summary>
        /// Copied from the parent when the node is linked. getFdn and getOldFdn read its separator
        /// and direction at every level, so it must be set on each node in a chain.
        /// </summary>
        public DataProvider dp;
        public DataNode.State state;
        /// <summary>
        /// Read as CDataHelpers.ConfigFlags by ConfigAssignDefaultValues.
        /// </summary>
        public UInt32 flags;

        /// <summary>
        /// Static and shared by all nodes. On each miss, getEntryByName stores here the node's full
        /// name and the name it failed to find, overwriting the previous miss.
        /// </summary>
        public static String lastNullAccessFDN = "";
        public static String lastNullAccessName = "";

        /// <summary>
        /// No constructor assigns it. mapData calls log.send, so it must be set before any mapData
        /// call.
        /// </summary>
        public LogDispatcher log;

        /// <summary>
        /// Read by getFdn only when this node is the root.
        /// </summary>
        private String _baseDN;
        public String _rDN;

        /// <summary>
        /// The names at construction or unlinking. getOldFdn reads these, so a renamed node can
        /// still report its former path.
        /// </summary>
        private String _old_baseDN;
        public String _old_rDN;

        public override string ToString()
        {
            return this.getFdn();
        }

        public DataNode(String baseDN, String rDN)
            : this(baseDN, rDN, 0)
        {
        }
        
        /// <summary>
        /// Current and old names start equal, the collections start empty, the state is
        /// _UNMODIFIED, and there is no parent or provider.
        /// </summary>
        public DataNode(String baseDN, String rDN, UInt32 flags)
        {
            this.flags = flags;
            this._baseDN = baseDN;
            this._old_baseDN = baseDN;
            this._rDN = rDN;
            this._old_rDN = rDN;
            this.childs = new Dictionary<String, DataNode>();
            this.entries = new List<DataAttribute>();
            this.parent = null;
            this.dp = null;
            this.state = DataNode.State._UNMODIFIED;
            this.deleteChilds = new List<DataNode>();
        }

        /// <summary>
        /// Splits fullDN on every character of the separator. Example with separator "/": "a/b/c"
        /// gives rDN "c" and base "a/b" when the high part is left, or rDN "a" and base "b/c" when
        /// dnHighPartRight is set. The chained constructor first stores fullDN as the base, and
        /// this constructor then replaces it.
        /// </summary>
        public DataNode(String fullDN, DataProvider dp)
            : this(fullDN, "")
        {
            this.dp = dp;
            String[] dns = fullDN.Split(dp.dnSeperator.ToCharArray());
            String baseDNtext = "";

            if (dp.dnHighPartRight)
            {
                this._rDN = dns[0];

                for (int i = 1; i < dns.Length; i++)
                {
                    if (baseDNtext.Length > 0)
                    {
                        baseDNtext = baseDNtext + dp.dnSeperator + dns[i];
                    }
                    else
                    {
                        baseDNtext = dns[i];
                    }
                }
            }
            else
            {
                this._rDN = dns[dns.Length - 1];

                for (int i = 0; i < dns.Length-1; i++)
                {
                    if (baseDNtext.Length > 0)
                    {
                        baseDNtext = baseDNtext + dp.dnSeperator + dns[i];
                    }
                    else
                    {
                        baseDNtext = dns[i];
                    }
                }

            }
            this._baseDN = baseDNtext;
            this._old_baseDN = baseDNtext;
            this._old_rDN = this._rDN;
        }
        
        
        /// <summary>
        /// Takes its arguments in the opposite order from DataNode(DataNode, String) and forwards
        /// to it.
        /// </summary>
        public DataNode(String rDN, DataNode parent)
            : this(parent, rDN) 
        {
        }
        
        /// <summary>
        /// A non-null parent supplies its provider and receives this node in its childs under rDN;
        /// a duplicate rDN makes the constructor throw. The base name stays null, so getFdn relies
        /// on the parent.
        /// </summary>
        public DataNode(DataNode parent, String rDN, UInt32 flags)
            : this((String)null, rDN)
        {
            this.parent = parent;
            this.flags = flags;
            if (parent != null)
            {
                this.dp = parent.dp;
                parent.childs.Add(rDN, this);
            }
        }
        public DataNode(DataNode parent, String rDN)
            : this(parent, rDN, 0)
        {
        }

        public void mapData(String attributeName, ref String target)
        {
            this.mapData(attributeName, ref target, "", false);
        }
        public void mapData(String attributeName, ref String target, String defaultValue)
        {
            this.mapData(attributeName, ref target, defaultValue, true);
        }
        /// <summary>
        /// Reads the first entry named attributeName and casts its value to String, so a non-string
        /// value throws InvalidCastException. A missing entry takes defaultValue when allowDefault
        /// is set and throws otherwise; the two-argument overload never allows a default. Every
        /// result is logged at VERBOSE, marked "DEFAULT:" when the default was used.
        /// </summary>
        public void mapData(String attributeName, ref String target,String defaultValue,bool allowDefault)
        {
            DataAttribute da = getEntryByName(attributeName);
            bool isDefault = false;
            if (da != null)
            {
                target = (String)da.value;
            }
            else
            {
                if (allowDefault)
                {
                    target = defaultValue;
                    isDefault = true;
                }
                else
                {
                    throw (new Exception("attribute not found"));
                }
            }
            log.send(Log.LogLevel.VERBOSE, "'{0}\\{1}' = {2}'{3}'", new Object[] {
                this.getFdn(),
                attributeName,
                isDefault ? "DEFAULT:" : "",
                target });
        }


        
        public void mapData(String attributeName,ref String [] target)
        {
            this.mapData(attributeName, ref target, new String[0], false);
        }
        public void mapData(String attributeName, ref String[] target,String[] defaultValue)
        {
            this.mapData(attributeName, ref target, defaultValue, true);
        }

        /// <summary>
        /// A single string value is wrapped in a one-element array; it is detected by comparing its
        /// type with the type of attributeName, which is String. Any other value is cast to
        /// String[].
        /// </summary>
        public void mapData(String attributeName, ref String[] target, String[] defaultValue, bool allowDefault)
        {
            DataAttribute da = getEntryByName(attributeName);
            bool isDefault = false;
            if (da != null)
            {
                if (da.value.GetType() == attributeName.GetType())
                {
                    String[] tmp = new String[1];
                    tmp[0] = (String)da.value;
                    target = tmp;
                }
                else
                {
                    target = (String[])da.value;
                }
            }
            else
            {
                if (allowDefault)
                {
                    target = defaultValue;
                    isDefault = true;
                }
                else
                {
                    throw (new Exception("attribute not found"));
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (String str in target)
            {
                sb.AppendFormat("{0}, ", new Object[] { str });
            }
            // The values are joined with ", " and then trailing commas and spaces are trimmed, so
            // {"a","b"} gives "a, b". The trim also drops any trailing commas or spaces of the
            // last value itself.
            String valuesText = sb.ToString().TrimEnd(", ".ToCharArray()); 
            log.send(Log.LogLevel.VERBOSE, "'{0}\\{1}' = {2}'{3}'", new Object[] {
                this.getFdn(),
                attributeName,
                isDefault ? "DEFAULT:" : "",
                valuesText });
        }
      
        public void mapData(String attributeName, ref UInt32 target)
        {
            this.mapData(attributeName, ref target, 0, false);
        }
        public void mapData(String attributeName, ref UInt32 target, UInt32 defaultValue)
        {
            this.mapData(attributeName, ref target, defaultValue, true);
        }
        /// <summary>
        /// The stored value must be a boxed Int32, which is unboxed and reinterpreted, so -1 maps
        /// to 4294967295 in an unchecked context. A boxed UInt32 throws InvalidCastException. The
        /// log shows the value in decimal and in hex.
        /// </summary>
        public void mapData(String attributeName, ref UInt32 target,UInt32 defaultValue,bool allowDefault)
        {
            DataAttribute da = getEntryByName(attributeName);
            bool isDefault = false;
            if (da != null)
            {
                target = (UInt32)((Int32)da.value);
            }
            else
            {
                if (allowDefault)
                {
                    target = defaultValue;
                    isDefault = true;
                }
                else
                {
                    throw (new Exception("attribute not found"));
                }
            }
            log.send(Log.LogLevel.VERBOSE, "'{0}\\{1}' = {2}{3} (0x{3:X})", new Object[] {
                this.getFdn(),
                attributeName,
                isDefault ? "DEFAULT:" : "",
                target });
        }

        /// <summary>
        /// Links this node under parentDN by its current rDN, without removing it from any earlier
        /// parent's childs.
        /// </summary>
        public void setParent(DataNode parentDN)
        {
            dp = parentDN.dp;
            parent = parentDN;
            parentDN.childs.Add(this._rDN, this);
        }

        /// <summary>
        /// Stores the parent's current full name as this node's base, both current and old, so
        /// getFdn still returns the same path after detaching. parent must be non-null.
        /// </summary>
        public void unlinkFromParent()
        {
            this._baseDN = parent.getFdn();
            this._old_baseDN = this._baseDN;
            this.parent.childs.Remove(this._rDN);
            this.parent = null;
        }
        
        /// <summary>
        /// Follows parent links up to the root and returns the root's rDN.
        /// </summary>
        public String getRootRDN()
        {
            if (parent != null)
            {
                return parent.getRootRDN();
            }
            return this._rDN;
        }

        /// <summary>
        /// Built recursively from the root, for example "base" + sep + "a" + sep + "b", or
        /// "b" + sep + "a" + sep + "base" when the provider's high part is right. The root uses its
        /// own _baseDN, and every node needs dp set.
        /// </summary>
        public String getFdn()
        {
            if (parent != null)
            {
                return dp.dnHighPartRight ? _rDN + dp.dnSeperator + parent.getFdn() : parent.getFdn() + dp.dnSeperator + _rDN;
            }
            return dp.dnHighPartRight ? _rDN + dp.dnSeperator + this._baseDN : this._baseDN + dp.dnSeperator + _rDN;
        }

        public void move(DataNode newParent)
        {
            throw new NotImplementedException("move among different parents not supported yet.");
        }

        public void rename(String newRDN)
        {
            // if name hasn't changed just return;
            if (_rDN.Equals(newRDN))
            {
                return;
            }

            // A sibling already using the new name refuses the rename before anything changes.
            DataNode sibling;
            if (parent != null && parent.childs.TryGetValue(newRDN, out sibling) && sibling != this)
            {
                throw new ArgumentException("Another child is already named \"" + newRDN + "\".");
            }

            // else do it
            String old_rdn = _rDN;
            _rDN = newRDN;
            

            // A persisted node becomes _MODIFIED and keeps its old rDN for getOldFdn. A _NEW node
            // moves its old rDN too, so both paths show the new name.
            if (this.state != DataNode.State._NEW)
            {
                this.state = DataNode.State._MODIFIED;
            }
            else
            {
                this._old_rDN = _rDN;
            }
            
            // Re-keys the node in the parent's map.
            if (parent != null)
            {
                parent.childs.Remove(old_rdn);
                parent.childs.Add(_rDN, this);
            }
        }

        /// <summary>
        /// A _NEW node turns _TEMP and is simply dropped from the parent's childs, and a _TEMP node
        /// is just dropped. Any other node becomes _DELETE and is passed to parent.deleteChild,
        /// which moves it into deleteChilds. Without a parent only the state changes.
        /// </summary>
        public void delete()
        {
            if (this.state == DataNode.State._NEW)
            {
                this.state = DataNode.State._TEMP;
                if (parent != null)
                {
                    parent.childs.Remove(_rDN);
                }
            }
            else if (this.state == DataNode.State._TEMP)
            {
                if (parent != null)
                {
                    parent.childs.Remove(_rDN);
                }
            }
            else
            {
                this.state = DataNode.State._DELETE;
                if (parent != null)
                {
                    parent.deleteChild(this);
                }
            }
        }

        /// <summary>
        /// For a child not yet _DELETE, this defers to child.delete. For a persisted child, that
        /// marks it _DELETE and calls back here, and the second pass removes it from childs by its
        /// current rDN and records it in deleteChilds.
        /// </summary>
        public void deleteChild(DataNode child)
        {
            if (child.state != DataNode.State._DELETE)
            {
                child.delete(); // let the child delete itself
            }
            else
            {
                childs.Remove(child.getRdn());
                if (deleteChilds == null)
                {
                    deleteChilds = new List<DataNode>();
                }
                deleteChilds.Add(child);
            }
        }

        /// <summary>
        /// Same recursion as getFdn, but over the old names and the old base.
        /// </summary>
        public String getOldFdn()
        {
            if (parent != null)
            {
                return dp.dnHighPartRight ? _old_rDN + dp.dnSeperator + parent.getOldFdn() : parent.getOldFdn() + dp.dnSeperator + _old_rDN;
            }
            return dp.dnHighPartRight ? _old_rDN + dp.dnSeperator + this._old_baseDN : this._old_baseDN + dp.dnSeperator + _old_rDN;
        }

        public String getRdn()
        {
            return _rDN;
        }

        public String getOldRdn()
        {
            return this._old_rDN;
        }

        #region Support

        public Object Clone()
        {
            // Shallow copy: the clone shares the childs dictionary, entries list, deleteChilds
            // list, parent and provider with the original.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// An existing container reference is kept, and names are not checked for duplicates.
        /// </summary>
        public DataAttribute addEntry(DataAttribute da)
        {
            if (da.containingDataNode == null)
            {
                da.containingDataNode = this;
            }
            entries.Add(da);
            return da;
        }
        /// <summary>
        /// Exact, case-sensitive name match; returns every match in list order.
        /// </summary>
        public DataAttribute[] getEntriesByName(String name)
        {
            List<DataAttribute> das = new List<DataAttribute>();
            foreach (DataAttribute d in entries)
            {
                if (d.name == name)
                    das.Add(d);
            }
            return das.ToArray();
        }

        /// <summary>
        /// Prefix match on the name; an empty prefix returns every entry.
        /// </summary>
        public DataAttribute[] getEntriesStartingWithName(String name)
        {
            List<DataAttribute> das = new List<DataAttribute>();
            foreach (DataAttribute d in entries)
            {
                if (d.name.StartsWith(name))
                    das.Add(d);
            }
            return das.ToArray();
        }
        
        /// <summary>
        /// Returns the first entry with exactly this name. On a miss it records the node's full
        /// name and the searched name in the static fields, which needs dp to build the path.
        /// </summary>
        public DataAttribute getEntryByName(String name)
        {
            foreach (DataAttribute daTmp in entries)
            {
                if (daTmp.name == name)
                {
                    return daTmp;
                }
            }
            lastNullAccessFDN = this.getFdn();
            lastNullAccessName = name;
            return null;
        }

        /// <summary>
        /// With ignoreCase set, names are compared case-insensitively and the first match wins; a
        /// miss is recorded the same way.
        /// </summary>
        public DataAttribute getEntryByName(String name,bool ignoreCase)
        {
            if (!ignoreCase)
            {
                return this.getEntryByName(name);
            }
            foreach (DataAttribute daTmp in entries)
            {
                if (String.Compare(daTmp.name, name, true) == 0)
                {
                    return daTmp;
                }
            }
            lastNullAccessFDN = this.getFdn();
            lastNullAccessName = name;
            return null;
        }

        /// <summary>
        /// Wraps getEntryByName and returns false on a miss or on any exception raised during the
        /// lookup, such as one from building the path for the miss record.
        /// </summary>
        internal bool tryGetEntryByName(String name, out IDataAttribute da)
        {
            try
            {
                da = getEntryByName(name);
                if (da == null)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                da = null;
                return false;
            }
        }

        /// <summary>
        /// Same as the IDataAttribute overload, typed as DataAttribute.
        /// </summary>
        internal bool tryGetEntryByName(String name, out DataAttribute da)
        {
            try
            {
                da = getEntryByName(name);
                if (da == null)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                da = null;
                return false;
            }
        }
        
        #endregion Support
    }
}
