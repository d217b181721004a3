using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;

namespace Solbetec.Data
{
	/// <summary>
	/// Base for sources that load a tree of DataNodes and write changes back. dnSeperator joins
	/// relative names into a full name, and subclasses set it in their constructors.
	/// </summary>
	public abstract class DataProvider
	{
		public enum SearchScope
		{
			Base = 1, // the searchBase serves as the root node, takes no children into account
			OneLevel = 2, // the searchBase serves as the parent node, dp takes only direct children into account
			TwoLevel = 3, // the searchBase serves as the parent node, dp takes only direct children into account, but also their direct children
			SubTree = 4 // the searchBase serves as the parent node, dp takes all childs into account
		}

		public string getURL()
		{
			return "dummy://devhost.example/";
		}

		public string dnSeperator = "";
		public bool dnHighPartRight = true;

		public abstract DataNode search(string searchBase, SearchScope searchScope, DataNode dnRoot);
		public abstract void update(DataNode dn, bool recursive);
	}

	public class DataProviderTextFile : DataProvider
	{
		private string fileName;
		private string[] fileLines;
		private int linePointer;

		// dnHighPartRight = false !
		// dnSeperator = "\" !

		public DataProviderTextFile(string fileName)
		{
			this.fileName = fileName;

			// The whole file is read once as ASCII. linePointer survives across the recursive
			// search calls, so each line is consumed exactly once.
			fileLines = File.ReadAllLines(this.fileName, Encoding.ASCII);

			linePointer = 0;
			dnHighPartRight = false;
			dnSeperator = @"\";
		}


		/// <summary>
		/// Format: "[path]" opens a section, a line starting with "[\" closes the current one,
		/// blank and "#" lines are skipped, and every other line must be name=value. With base "A",
		/// the header "[A\B\C]" adds or reuses B under the root, then C under B, and the lines that
		/// follow are parsed into C.
		/// </summary>
		public override DataNode search(string searchBase, SearchScope searchScope, DataNode dnRoot)
		{
			// A fresh search restarts at the first line. Recursive calls pass their node and
			// continue from the current line.
			bool freshSearch = dnRoot == null;
			if (dnRoot == null) {
				dnRoot = new DataNode(searchBase, this);
				linePointer = 0;

				dnRoot.dp = this;
			}

			// parse the searchBase! 
			string matchFDN = dnRoot.getFdn();

			// remove leading separators
			while (matchFDN.StartsWith(dnSeperator)) matchFDN = matchFDN.Substring(dnSeperator.Length);

			StringBuilder curLineBuilder = new StringBuilder(256);

			////////////////////// LOOP /////////////////////////
			while (linePointer < fileLines.Length)
			{

				curLineBuilder.Length = 0;
				curLineBuilder.Append(fileLines[linePointer].Trim());

				if (curLineBuilder.Length == 0)
				{
					linePointer++;
					continue;
				}
				if (curLineBuilder[0] == '#')
				{
					linePointer++;
					continue;
				}
				if (curLineBuilder[0] == '[' && curLineBuilder[1] == '\\')
				{
					// end of the current section
					linePointer++;
					return dnRoot;
				}
				if (curLineBuilder[0] == '[')
				{
					// Drops the leading '[' and the last character, which the format expects to be
					// ']'.
					curLineBuilder.Remove(0, 1);
					curLineBuilder.Length--;

					// this is a new subsection!
					DataNode dnChild = null;

					// process+finish this line *before* calling recursive search!

					linePointer++;

					// Case-insensitive prefix match that includes the separator: base "A" matches
					// "[A\B]" but not "[AB]". An empty base matches every section.
					if (matchFDN == "" || curLineBuilder.ToString().ToLower().StartsWith(matchFDN.ToLower() + dnSeperator))
					{
						// this child node's fully distinguished name matches our search base -> add it!
						string childRelativeFdn = curLineBuilder.ToString().Substring(matchFDN.Length);
						while (childRelativeFdn.StartsWith(dnSeperator)) childRelativeFdn = childRelativeFdn.Substring(dnSeperator.Length);

						// add new child nodes along the way - create new DataNodes if necessary.
						string[] newChildFDNs = childRelativeFdn.Split(new string[] { dnSeperator }, StringSplitOptions.RemoveEmptyEntries);

						if (!dnRoot.childs.TryGetValue(newChildFDNs[0], out dnChild))
						{
							// create a new child node:
							dnChild = new DataNode(dnRoot, newChildFDNs[0]);
						}

						for (int i = 1; i < newChildFDNs.Length; i++)
						{
							DataNode dnParent = dnChild;
							if (!dnChild.childs.TryGetValue(newChildFDNs[i], out dnChild))
							{
								// create a new child node:
								dnChild = new DataNode(dnParent, newChildFDNs[i]);
							}
						}
					}
					else if (freshSearch)
					{
						// a section outside the search base: its lines go into a node of its own,
						// which is dropped, and the search goes on with the next section.
						search(null, searchScope, new DataNode(curLineBuilder.ToString(), this));
						continue;
					}
					else
					{
						// finish this rencursion step and wait for our path to be found:
						linePointer--;
						return dnChild;
					}

					// recursively search the new subtree!
					search(dnChild.getFdn(), searchScope, dnChild);
				}
				else
				{
					//// this is an *attribute* of our current node!

					int equalsIndex = -1;
					// Only the first '=' splits, so values may contain '='. "a=b=c" gives name "a"
					// and value "b=c".
					for (int i = 0; i < curLineBuilder.Length; i++) {
						if (curLineBuilder[i] == '=') {
							equalsIndex = i;
							break;
						}
					}

					if (equalsIndex == -1) {
						throw new Exception("Invalid line in file. " + fileName + ":" + (linePointer + 1) + " \n" + curLineBuilder);
					}

					string attributeName = curLineBuilder.ToString().Substring(0, equalsIndex);
					equalsIndex++;

					string attributeValueString = curLineBuilder.ToString().Substring(equalsIndex, curLineBuilder.Length - equalsIndex);

					////////////// if this line defines an attribute we already possess, create a MultiConfigDataAttribute //////////////////
					DataAttribute da = dnRoot.getEntryByName(attributeName);

					// A repeated name in one section turns the value into a string[] in file
					// order. "x=1" then "x=2" gives {"1","2"}, and a third line appends. oldValue
					// and state are set so the loaded array counts as unchanged.
					if (da != null) {
						// create the new MultiConfigDataAttribute value:
						string[] newValue;
						if (da.value is string[]) {
							newValue = new string[((string[])da.value).Length + 1];
							Array.Copy((string[])da.value, newValue, newValue.Length - 1);
							newValue[newValue.Length - 1] = attributeValueString;
						} else {
							newValue = new string[] { (string)da.value, attributeValueString };
						}

						da.value = newValue;
						da.oldValue = newValue; // nm!
						da.state = DataAttribute.State._UNMODIFIED; // fooling the  ( below ) 'da == null' !!
					} else {
						//// create and add a NEW dataAttribute
						da = new DataAttribute(dnRoot, attributeName, attributeValueString, DataAttribute.State._UNMODIFIED);
						dnRoot.addEntry(da);
					}

					linePointer++;
				}

			}
			/////////////////// LOOP //////////////////////

			return dnRoot;
		}

		/// <summary>
		/// A file is written whole, whatever the node and recursive: the tree dn belongs to goes
		/// back in the format search reads, the root's values first, then a "[path]" section for
		/// every node below it, a string[] as repeated lines. Deleted values and nodes are left
		/// out, and everything written counts as unchanged afterwards.
		/// </summary>
		public override void update(DataNode dn, bool recursive) {
			while (dn.parent != null) dn = dn.parent;
			StringBuilder sb = new StringBuilder();
			writeNode(dn, sb, true);
			File.WriteAllText(fileName, sb.ToString(), Encoding.ASCII);
			fileLines = File.ReadAllLines(fileName, Encoding.ASCII);
		}

		private void writeNode(DataNode dn, StringBuilder sb, bool isRoot) {
			if (!isRoot) {
				string fdn = dn.getFdn();
				while (fdn.StartsWith(dnSeperator)) fdn = fdn.Substring(dnSeperator.Length);
				sb.Append('[').Append(fdn).Append(']').AppendLine();
			}
			dn.entries.RemoveAll(da => da.state == DataAttribute.State._DELETE);
			foreach (DataAttribute da in dn.entries) {
				foreach (object value in (da.value as string[]) ?? new object[] { da.value })
					sb.Append(da.name).Append('=').Append(value).AppendLine();
				da.oldValue = da.value;
				da.state = DataAttribute.State._UNMODIFIED;
			}
			dn.deleteChilds.Clear();
			dn.state = DataNode.State._UNMODIFIED;
			dn._old_rDN = dn._rDN;
			foreach (DataNode child in dn.childs.Values)
				writeNode(child, sb, false);
		}
	}

	public class DataProviderRegistry : DataProvider
	{
		/// <summary>
		/// Hive root chosen by the last search. All update methods resolve key paths relative to
		/// it.
		/// </summary>
		private RegistryKey rk;
		private string host = ".";

		// SETTINGS:
		// dnHighPartRight = false !
		// dnSeperator = "\" !

		public DataProviderRegistry()
		{
			host = ".";
			
			// DEFAULT SETTINGS:
			dnSeperator = @"\";
			dnHighPartRight = false;
		}

		public DataProviderRegistry(string host)
		{
			this.host = host;

			// DEFAULT SETTINGS:
			dnSeperator = @"\";
			dnHighPartRight = false;
		}

		#region search and update

		/// <summary>
		/// Copies the key with all its values and subkeys to the new name, then deletes the old
		/// tree. Both names lose their first five characters, the hive tag and separator. Names
		/// equal ignoring case are left alone, because the registry compares key names
		/// case-insensitively.
		/// </summary>
		private void moveRK(string oldFdn, string newFdn)
		{
			if (oldFdn.ToLower() == newFdn.ToLower()) { return; }
			RegistryKey rkSource = rk.OpenSubKey(oldFdn.Substring(5), true);
			RegistryKey rkDestination = rk.CreateSubKey(newFdn.Substring(5)); // creates a new rk if neccesary!
			recurseCopyKeys(rkSource, rkDestination);
			rkDestination.Close();
			rkSource.Close();
			rk.DeleteSubKeyTree(oldFdn.Substring(5));
		}

		/// <summary>
		/// Values are copied unexpanded, with their kind.
		/// </summary>
		private void recurseCopyKeys(RegistryKey rkSource, RegistryKey rkDestination)
		{
			// VALUES
			foreach (string valueName in rkSource.GetValueNames())
			{
				rkDestination.SetValue(valueName, rkSource.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames), rkSource.GetValueKind(valueName));
			}

			// KEY
			foreach (string subKeyName in rkSource.GetSubKeyNames())
			{
				rkDestination.CreateSubKey(subKeyName);
				recurseCopyKeys(rkSource.OpenSubKey(subKeyName), rkDestination.OpenSubKey(subKeyName, true));
			}
		}
		
		public override DataNode search(string searchBase, SearchScope searchScope, DataNode dnRoot)
		{
			RegistryHive hive = RegistryHive.CurrentUser;
			string realSearchbase = "";

			// Names start with a four-letter hive tag and a separator: "HKLM\Software\X" gives
			// LocalMachine and "Software\X", "HKCU\Software\X" CurrentUser and "Software\X". Any
			// other prefix uses CurrentUser with an empty relative path.
			if (searchBase.StartsWith("HKLM"))
			{
				hive = RegistryHive.LocalMachine;
				realSearchbase = searchBase.Substring("HKLM".Length + 1);
			}
			else if (searchBase.StartsWith("HKCR"))
			{
				hive = RegistryHive.ClassesRoot;
				realSearchbase = searchBase.Substring("HKCR".Length + 1);
			}
			else if (searchBase.StartsWith("HKCU"))
			{
				realSearchbase = searchBase.Substring("HKCU".Length + 1);
			}

			// Host "." uses the local static hive keys. Any other host opens that machine's hive
			// remotely.
			if (host == ".")
			{
				if (searchBase.StartsWith("HKLM")) {
					rk = Registry.LocalMachine;
				} else if (searchBase.StartsWith("HKCR")) {
					rk = Registry.ClassesRoot;
				} else {
					rk = Registry.CurrentUser;
				}
			}
			else
			{
				rk = RegistryKey.OpenRemoteBaseKey(hive, this.host);
			}

			RegistryKey rkNode = rk.OpenSubKey(realSearchbase);
			if (rkNode == null)
			{
				throw new NullReferenceException("Couldn't open registry key \"" + rk.Name + @"\" + realSearchbase + "\"");
			}

			// Only a new root reads its own values. A node passed in keeps its entries and only
			// has its children rebuilt.
			if (dnRoot == null)
			{
				dnRoot = new DataNode(searchBase, this);
				dnRoot.dp = this;

				foreach (string valueName in rkNode.GetValueNames())
				{
					object value = rkNode.GetValue(valueName);
					DataAttribute dataAttribute = new DataAttribute(dnRoot, valueName, value, DataAttribute.State._UNMODIFIED);
					dnRoot.entries.Add(dataAttribute);
				}
				dnRoot.subChildsFetched = true;
			}
			// Children are replaced on every call, so earlier child nodes and any pending changes
			// on them are dropped.
			// Key names are case-insensitive, as in the Windows registry (Mono's keeps them in
			// lower case).
			dnRoot.childs = new Dictionary<string, DataNode>(StringComparer.OrdinalIgnoreCase);

			foreach (string keyName in searchScope == SearchScope.Base ? new string[0] : rkNode.GetSubKeyNames())
			{
				// A subkey that fails to open or read is skipped without error.
				try
				{
					RegistryKey subKey = rkNode.OpenSubKey(keyName);
					DataNode dataNode = new DataNode(keyName, dnRoot);
					dataNode.entries = new List<DataAttribute>();
					dataNode.subChildsFetched = false;
					foreach (string valueName in subKey.GetValueNames())
					{
						object value = subKey.GetValue(valueName);
						DataAttribute dataAttribute = new DataAttribute(dataNode, valueName, value, DataAttribute.State._UNMODIFIED);
						dataNode.entries.Add(dataAttribute);
					}
					subKey.Close();

					// TwoLevel searches each child with OneLevel, which loads grandchildren but
					// goes no deeper. SubTree recurses fully. OneLevel stops at direct children,
					// and Base reads none.
					if (searchScope == SearchScope.TwoLevel)
					{
						DataProvider.SearchScope newScope = DataProvider.SearchScope.OneLevel;
						search(dataNode.getFdn(), newScope, dataNode);
					}
					else if (searchScope == SearchScope.SubTree)
					{
						search(dataNode.getFdn(), searchScope, dataNode);
					}
				}
				catch { }
			}
			rkNode.Close();


			return dnRoot;
		}


		private void updateDump(DataNode dn, bool recursive)
		{
			if (dn.entries != null)
			{
				foreach (DataAttribute da in dn.entries)
				{
					//  nothing
				}
			}

			if (recursive)
				if (dn.childs != null)
					foreach (DataNode childDN in dn.childs.Values)
						updateDump(childDN, true);
		}


		/// <summary>
		/// A deleted node removes its whole key tree by its old name, and its children are not
		/// visited. Deleted values and children are collected and removed only after each loop,
		/// because a collection cannot change during foreach.
		/// </summary>
		private void updateDelete(DataNode dn, bool recursive)
		{
			if (dn.state == DataNode.State._DELETE)
			{
				try
				{
					// delete this node!
					rk.DeleteSubKeyTree(dn.getOldFdn().Substring("HKLM".Length + 1));
				}
				catch (Exception e)
				{
					throw new Exception(e.Message + " DN: " + dn.getFdn(), e);
				}
				return;
			}

			if (dn.entries != null)
			{
				List<DataAttribute> removeList = new List<DataAttribute>();
				foreach (DataAttribute da in dn.entries)
				{
					if (da.state == DataAttribute.State._DELETE)
					{
						RegistryKey curKey = rk.OpenSubKey(dn.getOldFdn().Substring("HKLM".Length + 1), true);
						curKey.DeleteValue(da.name);
						removeList.Add(da);
						curKey.Close();
					}
				}
				foreach (DataAttribute da in removeList)
					dn.entries.Remove(da);
			}

			if (recursive)
				if (dn.deleteChilds != null)
				{
					foreach (DataNode childDN in dn.deleteChilds)
						updateDelete(childDN, true);

					dn.deleteChilds.Clear();
				}

			if (recursive)
				if (dn.childs != null)
				{
					foreach (DataNode childDN in dn.childs.Values)
						updateDelete(childDN, true);

					List<string> removeList = new List<string>();
					foreach (string childDNname in dn.childs.Keys)
					{
						if (dn.childs[childDNname].state == DataNode.State._DELETE)
						{
							removeList.Add(childDNname);
						}
					}
					foreach (string childDNname in removeList)
						dn.childs.Remove(childDNname);
				}
		}

		private void updateModified(DataNode dn, bool recursive)
		{
			// update tempered values:
			if (dn.state == DataNode.State._MODIFIED) {

				// insert a random name into the node:
				RegistryKey testRegKey = rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1));
				// The target name is taken, for example when siblings A and B swap names. The key
				// first moves to a free random name and stays _MODIFIED, and the second
				// updateModified pass moves it to the real name once that name is free.
				if (testRegKey != null) {
					Random rand = new Random();
					string realNodeName = dn._rDN;
					string randNodeName = "___" + rand.Next() + "___";
					dn._rDN = randNodeName;

					// Draw again until the random name is unused under the same parent.
					while (rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1)) != null) {
						randNodeName = "___" + rand.Next() + "___";
						dn._rDN = randNodeName;
					}

					// copy values to the new temporarily node name:
					moveRK(dn.getOldFdn(), dn.getFdn());

					// plummet with the real name...
					dn._old_rDN = randNodeName;
					dn._rDN = realNodeName;
					dn.state = DataNode.State._MODIFIED;
				} else {
					// move existing values to the new place:
					moveRK(dn.getOldFdn(), dn.getFdn());

					dn._old_rDN = dn._rDN;
					dn.state = DataNode.State._UNMODIFIED;
				}
			}

			if (dn.entries != null)
			{
				foreach (DataAttribute da in dn.entries)
				{
					if (da.state == DataAttribute.State._MODIFIED)
					{
						// The old name always points to the key's current location here, either
						// the temporary name or the already-moved final name.
						RegistryKey curKey = rk.OpenSubKey(dn.getOldFdn().Substring("HKLM".Length + 1), true);
						curKey.SetValue(da.name, da.value);
						da.oldValue = da.value;
						da.state = DataAttribute.State._UNMODIFIED;
						curKey.Close();
					}
				}
			}

			if (recursive)
				if (dn.childs != null)
					foreach (DataNode childDN in dn.childs.Values)
						updateModified(childDN, true);
		}

		/// <summary>
		/// Returns true if the node holds a new value, or has a new descendant reachable through
		/// _TEMP nodes. _TEMP nodes on that path are promoted to _NEW. Expects entries and childs
		/// to be non-null.
		/// </summary>
		private bool hasDataNodeSetChildren(DataNode dn)
		{
			// if we have a set attribute return true
			foreach (DataAttribute attr in dn.entries)
			{
				if (attr.state == DataAttribute.State._NEW)
				{
					if (dn.state == DataNode.State._TEMP) {
						dn.state = DataNode.State._NEW;
					}
					return true;
				}
			}
			// if we have a set childs return true
			foreach (DataNode childDn in dn.childs.Values)
			{
				if (childDn.state == DataNode.State._NEW) {
					return true;
				} else if(childDn.state == DataNode.State._TEMP){
					if(hasDataNodeSetChildren(childDn)){
						childDn.state = DataNode.State._NEW;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Creates keys for new nodes, and for placeholder nodes only when something beneath them
		/// is new. New values are written afterwards, so the node's key must already exist.
		/// </summary>
		private void updateAdd(DataNode dn, bool recursive)
		{
			// create nonexisting nodes with all their values:
			if (dn.state == DataNode.State._NEW) {
				RegistryKey newRK = rk.CreateSubKey(dn.getFdn().Substring("HKLM".Length + 1));
				dn.state = DataNode.State._UNMODIFIED;
				dn._old_rDN = dn._rDN;
				newRK.Close();
			} else if(dn.state == DataNode.State._TEMP) {
				if (hasDataNodeSetChildren(dn)) {
					RegistryKey newRK = rk.CreateSubKey(dn.getFdn().Substring("HKLM".Length + 1));
					dn.state = DataNode.State._UNMODIFIED;
					dn._old_rDN = dn._rDN;
					newRK.Close();
				}
			}

			// add new attributes:
			if (dn.entries != null) {
				foreach (DataAttribute da in dn.entries) {
					if (da.state == DataAttribute.State._NEW) {
						RegistryKey curKey = rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1), true);
						curKey.SetValue(da.name, da.value);
						da.state = DataAttribute.State._UNMODIFIED;
						da.oldValue = da.value;
						curKey.Close();
					}
				}
			}

			if (recursive)
				if (dn.childs != null)
					foreach (DataNode childDN in dn.childs.Values)
						updateAdd(childDN, true);
		}


		/// <summary>
		/// Deletes run first so freed names can be reused by renames and adds. Renames run before
		/// adds so new keys land under their parents' final names. updateModified runs twice to
		/// finish the two-step renames through temporary names.
		/// </summary>
		public override void update(DataNode dn, bool recursive)
		{
			updateDump(dn, recursive);

			// delete entrys:
			updateDelete(dn, recursive);

			// handle modified nodes:
			updateModified(dn, recursive);

			// handle modified entrys:
			updateModified(dn, recursive);

			// add new nodes:
			updateAdd(dn, recursive);
		}

		private void updateModifiedDNs(DataNode dn, bool recursive)
		{
			// update new DN's first:
			if (dn.state == DataNode.State._MODIFIED)
			{
				// insert a random name into the node:
				RegistryKey testRegKey = rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1));
				if (testRegKey != null)
				{
					Random rand = new Random();
					string realNodeName = dn._rDN;
					string randNodeName = "___" + rand.Next() + "___";
					dn._rDN = randNodeName;

					while (rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1)) != null)
					{
						randNodeName = "___" + rand.Next() + "___";
						dn._rDN = randNodeName;
					}

					// copy values to the new temporarily node name:
					moveRK(dn.getOldFdn(), dn.getFdn());

					// plummet with the real name...
					dn._old_rDN = randNodeName;
					dn._rDN = realNodeName;
					dn.state = DataNode.State._MODIFIED;
				}
				else
				{
					// move existing values to the new place:
					moveRK(dn.getOldFdn(), dn.getFdn());

					dn._old_rDN = dn._rDN;
					dn.state = DataNode.State._UNMODIFIED;
				}
			}

			if (recursive)
				if (dn.childs != null)
					foreach (DataNode childDN in dn.childs.Values)
						updateModifiedDNs(childDN, true);
		}

		private void old_update(DataNode dn, bool recursive)
		{
			// create nonexisting nodes with all their values:
			if (dn.state == DataNode.State._NEW)
			{
				RegistryKey newRK = rk.CreateSubKey(dn.getFdn().Substring("HKLM".Length + 1));
				dn.state = DataNode.State._UNMODIFIED;
				newRK.Close();
			}
			else if (dn.state == DataNode.State._DELETE)
			{
				throw new NotImplementedException("Deletion of Keys must be implemented");
			}
			else if (dn.state == DataNode.State._MODIFIED)
			{
				moveRK(dn.getOldFdn(), dn.getFdn());
				dn._old_rDN = dn._rDN;
				dn.state = DataNode.State._UNMODIFIED;
			}

			if (dn.entries != null)
			{
				List<string> removeList = new List<string>();

				foreach (DataAttribute da in dn.entries)
				{
					// do modify old stuff as well:
					if (da.state == DataAttribute.State._MODIFIED)
					{
						RegistryKey curKey = rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1), true);
						curKey.SetValue(da.name, da.value);
						da.state = DataAttribute.State._UNMODIFIED;
						curKey.Close();
					}
					else if (da.state == DataAttribute.State._DELETE)
					{
						RegistryKey curKey = rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1), true);
						curKey.DeleteValue(da.name);
						removeList.Add(da.name);

						curKey.Close();
					}
					else if (da.state == DataAttribute.State._NEW)
					{
						RegistryKey curKey = rk.OpenSubKey(dn.getFdn().Substring("HKLM".Length + 1), true);
						curKey.SetValue(da.name, da.value);
						da.state = DataAttribute.State._UNMODIFIED;
						curKey.Close();
					}
				}
			}
			if (recursive && dn.childs != null)
				foreach (DataNode childDN in dn.childs.Values)
					update(childDN, true);
		}

		#endregion

	}
}
