/*
 * Reads and changes the IIS 6 metabase through System.DirectoryServices entries. Searcher walks an
 * entry's children to collect matches, IISDirectory wraps an entry and enumerates its children,
 * and the ScriptMaps and WebSvcExtRestrictionList properties are parsed into entry lists that
 * write the whole property back and commit after every change. The nested MetaBase class in
 * Solbetec.LDRConfigurator makes two of these types reachable by a class name and creates virtual
 * directories.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;

namespace Solbetec.Configurator.IIS6.MetaBase
{
    /// <summary>
    /// Key types of metabase entries (their KeyType property).
    /// </summary>
    public enum KeyTypeEnum
    {
        Unknown,
        IIsWebService,
        IIsWebServer,
        IIsWebVirtualDir,
        IIsWebDirectory,
        IIsWebFile,
        IIsFilters,
        IIsFilter
    }

    public enum ScriptMapsFlag
    {
        MD_SCRIPTMAPFLAG_NONE = 0,
        MD_SCRIPTMAPFLAG_SCRIPT = 1,
        MD_SCRIPTMAPFLAG_CHECK_PATH_INFO = 4
    }

    /// <summary>
    /// Finds the entries below a start entry whose property has a value (ignoring case).
    /// </summary>
    public class Searcher
    {
        public enum SearchDepth
        {
            One,
            SubTree
        }

        private DirectoryEntry start;
        private string property;
        private string value;
        private SearchDepth depth;
        public List<DirectoryEntry> foundEntries = new List<DirectoryEntry>();

        public Searcher(DirectoryEntry start, string property, string value, SearchDepth depth)
        {
            this.start = start;
            this.property = property;
            this.value = value;
            this.depth = depth;
        }

        public void Search()
        {
            // Clearing first keeps a second Search call from appending to the results of the
            // previous one.
            foundEntries.Clear();
            Search(start);
        }

        private void Search(DirectoryEntry parent)
        {
            foreach (DirectoryEntry child in parent.Children)
            {
                // Entries without the property give null and are skipped; the match ignores case,
                // so "IIsWebVirtualDir" matches "iiswebvirtualdir".
                object v = child.Properties[property].Value;
                if (v != null && string.Compare(v.ToString(), value, true) == 0)
                    foundEntries.Add(child);
                // With SubTree every child is searched further, including one that already
                // matched; with One only the direct children of start are checked.
                if (depth == SearchDepth.SubTree)
                    Search(child);
            }
        }
    }

    /// <summary>
    /// A metabase entry of a site's tree; enumerating it gives its child entries, as objects of
    /// the same class.
    /// </summary>
    public class IISDirectory : IEnumerable
    {
        public DirectoryEntry directoryEntry;

        public IISDirectory(DirectoryEntry directoryEntry)
        {
            this.directoryEntry = directoryEntry;
        }

        public KeyTypeEnum keyType
        {
            get
            {
                object v = directoryEntry.Properties["KeyType"].Value;
                // Enum.IsDefined with a string is case-sensitive, so a KeyType that differs from a
                // member name only in case also gives Unknown.
                if (v != null && Enum.IsDefined(typeof(KeyTypeEnum), v.ToString()))
                    return (KeyTypeEnum)Enum.Parse(typeof(KeyTypeEnum), v.ToString());
                return KeyTypeEnum.Unknown;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Each child is created with the runtime type of this object, so enumerating a derived
            // class yields objects of that derived class; that type needs a public constructor
            // taking a DirectoryEntry.
            foreach (DirectoryEntry child in directoryEntry.Children)
                yield return Activator.CreateInstance(GetType(), child);
        }
    }

    /// <summary>
    /// One ScriptMaps value: "extension,scriptProcessor,flags[,verbs]"; no verbs means all.
    /// </summary>
    public class ScriptMapsEntry
    {
        public string Extension;
        public string ScriptProcessor;
        public ScriptMapsFlag Flags;
        public string Verbs;

        public ScriptMapsEntry(string extension, string scriptProcessor, ScriptMapsFlag flags, string verbs)
        {
            Extension = extension;
            ScriptProcessor = scriptProcessor;
            Flags = flags;
            Verbs = verbs;
        }

        public static ScriptMapsEntry Parse(string value)
        {
            // At most four pieces, so verbs keep their commas: ".aspx,c:\x.dll,5,GET,POST" gives
            // extension ".aspx", processor "c:\x.dll", flags 5 and verbs "GET,POST".
            string[] parts = value.Split(new char[] { ',' }, 4);
            int flags = 0;
            // Missing or non-numeric flags leave 0, which is MD_SCRIPTMAPFLAG_NONE.
            if (parts.Length > 2)
                int.TryParse(parts[2], out flags);
            return new ScriptMapsEntry(parts[0], parts.Length > 1 ? parts[1] : "", (ScriptMapsFlag)flags, parts.Length > 3 ? parts[3] : "All");
        }

        public override string ToString()
        {
            string s = Extension + "," + ScriptProcessor + "," + (int)Flags;
            // No verbs, an empty string and "All" all write three fields, so a value parsed
            // without verbs is written back unchanged.
            return (Verbs == null || Verbs == "" || Verbs == "All") ? s : s + "," + Verbs;
        }

        public bool Equals(ScriptMapsEntry other)
        {
            // Only extension and script processor are compared, ignoring case and surrounding
            // quotes; flags and verbs do not take part, and this overload does not replace
            // object.Equals.
            return string.Compare(Extension, other.Extension, true) == 0 && string.Compare(ScriptProcessor.Trim('"'), other.ScriptProcessor.Trim('"'), true) == 0;
        }
    }

    /// <summary>
    /// The ScriptMaps property of an entry. Adding and removing write it back at once.
    /// </summary>
    public class ScriptMapsEntries
    {
        public DirectoryEntry directoryEntry;
        private List<ScriptMapsEntry> entries = new List<ScriptMapsEntry>();

        public ScriptMapsEntries(DirectoryEntry directoryEntry)
        {
            this.directoryEntry = directoryEntry;
            // A missing ScriptMaps property gives an empty list rather than an error.
            foreach (string s in Conversion.ObjectMultiSZToStringArray(directoryEntry.Properties["ScriptMaps"].Value))
                entries.Add(ScriptMapsEntry.Parse(s));
        }

        public int Count
        {
            get { return entries.Count; }
        }

        public ScriptMapsEntry this[int index]
        {
            get { return entries[index]; }
        }

        public void AddEntry(ScriptMapsEntry entry)
        {
            entries.Add(entry);
            Write();
        }

        public void RemoveEntry(ScriptMapsEntry entry)
        {
            // Every entry equal by extension and processor is removed, and the property is written
            // even when none matched.
            entries.RemoveAll(delegate (ScriptMapsEntry e) { return e.Equals(entry); });
            Write();
        }

        private void Write()
        {
            string[] values = new string[entries.Count];
            for (int i = 0; i < entries.Count; i++)
                values[i] = entries[i].ToString();
            // The whole list replaces the property's value, so entries are stored in list order,
            // with any added entry at the end.
            directoryEntry.Properties["ScriptMaps"].Value = values;
            directoryEntry.CommitChanges();
        }
    }

    /// <summary>
    /// One WebSvcExtRestrictionList value: "allow,path,uiDeletable,groupId,description", flags
    /// as 0 or 1. A value type: changing a copy stores nothing until it is set back.
    /// </summary>
    public struct RestrictionListEntry
    {
        public bool AllowDenyFlag;
        public string ExtensionPath;
        public bool UIDeletableFlag;
        public string GroupID;
        public string Description;

        public RestrictionListEntry(bool allowDenyFlag, string extensionPath, bool uiDeletableFlag, string groupID, string description)
        {
            AllowDenyFlag = allowDenyFlag;
            ExtensionPath = extensionPath;
            UIDeletableFlag = uiDeletableFlag;
            GroupID = groupID;
            Description = description;
        }

        public static RestrictionListEntry Parse(string value)
        {
            // At most five pieces, so a description may contain commas; "1,C:\a.dll,0,G1,A, B"
            // gives allow true, path "C:\a.dll", deletable false, group "G1" and description "A,
            // B".
            string[] p = value.Split(new char[] { ',' }, 5);
            // A flag is true only for "1" after trimming; any other text, "true" included, reads
            // as false.
            return new RestrictionListEntry(p[0].Trim() == "1", p.Length > 1 ? p[1] : "", p.Length > 2 && p[2].Trim() == "1", p.Length > 3 ? p[3] : "", p.Length > 4 ? p[4] : "");
        }

        public override string ToString()
        {
            // All five fields are always written, empty ones as empty text, so the value written
            // back may gain commas the value read lacked.
            return (AllowDenyFlag ? "1" : "0") + "," + ExtensionPath + "," + (UIDeletableFlag ? "1" : "0") + "," + GroupID + "," + Description;
        }

        public bool ExtensionPathEquals(RestrictionListEntry other)
        {
            // Compares only the paths, ignoring case and surrounding quotes; the flags, group and
            // description do not take part.
            return string.Compare(ExtensionPath.Trim('"'), other.ExtensionPath.Trim('"'), true) == 0;
        }
    }

    /// <summary>
    /// The WebSvcExtRestrictionList property of the W3SVC entry. Every change is written back.
    /// </summary>
    public class RestrictionListEntries
    {
        public DirectoryEntry directoryEntry;
        private List<RestrictionListEntry> entries = new List<RestrictionListEntry>();

        public RestrictionListEntries(DirectoryEntry directoryEntry)
        {
            this.directoryEntry = directoryEntry;
            foreach (string s in Conversion.ObjectMultiSZToStringArray(directoryEntry.Properties["WebSvcExtRestrictionList"].Value))
                entries.Add(RestrictionListEntry.Parse(s));
        }

        public int Count
        {
            get { return entries.Count; }
        }

        public RestrictionListEntry this[int index]
        {
            get { return entries[index]; }
            // Because entries are values, the getter returns a copy, and a changed entry is stored
            // only by assigning it back through this setter, which also writes the property.
            set
            {
                entries[index] = value;
                Write();
            }
        }

        public void AddEntry(RestrictionListEntry entry)
        {
            entries.Add(entry);
            Write();
        }

        public void RemoveEntry(RestrictionListEntry entry)
        {
            // Removes every entry with the same extension path, whatever its flags or description.
            entries.RemoveAll(delegate (RestrictionListEntry e) { return e.ExtensionPathEquals(entry); });
            Write();
        }

        private void Write()
        {
            string[] values = new string[entries.Count];
            for (int i = 0; i < entries.Count; i++)
                values[i] = entries[i].ToString();
            directoryEntry.Properties["WebSvcExtRestrictionList"].Value = values;
            directoryEntry.CommitChanges();
        }
    }

    public static class Conversion
    {
        /// <summary>
        /// A metabase MULTISZ value as ADSI gives it: null, one string, or an object array.
        /// </summary>
        public static string[] ObjectMultiSZToStringArray(object value)
        {
            if (value == null)
                return new string[0];
            if (value is string)
                return new string[] { (string)value };
            // Any value other than null, a string or an object array makes this cast throw
            // InvalidCastException.
            object[] values = (object[])value;
            string[] result = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                result[i] = values[i].ToString();
            return result;
        }
    }
}

namespace Solbetec.LDRConfigurator
{
    using System.DirectoryServices;

    /// <summary>
    /// WGConfigurator.Init.cs names the metabase library as a class (MetaBase.IISDirectory with only
    /// the Solbetec.Configurator.IIS6 namespace imported), its other files as the namespace
    /// Solbetec.Configurator.IIS6.MetaBase. This class joins both: it holds the two types under
    /// the class name and the creation of virtual directories.
    /// </summary>
    public static class MetaBase
    {
        /// <summary>
        /// Adds nothing but the constructor, which IISDirectory's enumeration needs to create
        /// children of this type.
        /// </summary>
        public class IISDirectory : Solbetec.Configurator.IIS6.MetaBase.IISDirectory
        {
            public IISDirectory(DirectoryEntry directoryEntry) : base(directoryEntry) { }
        }

        public class ScriptMapsEntries : Solbetec.Configurator.IIS6.MetaBase.ScriptMapsEntries
        {
            public ScriptMapsEntries(DirectoryEntry directoryEntry) : base(directoryEntry) { }
        }

        [Flags]
        public enum AccessFlags
        {
            MD_ACCESS_READ = 0x1,
            MD_ACCESS_WRITE = 0x2,
            MD_ACCESS_EXECUTE = 0x4,
            MD_ACCESS_SOURCE = 0x10,
            MD_ACCESS_SCRIPT = 0x200
        }

        /// <summary>
        /// Adds an IIsWebVirtualDir entry below parent, pointing at the physical path; throws when
        /// the name exists.
        /// </summary>
        public static DirectoryEntry CreateVirtualDirectory(DirectoryEntry parent, string name, string path, AccessFlags accessFlags)
        {
            // The entry is stored only by CommitChanges; flags combine bitwise, so MD_ACCESS_READ
            // | MD_ACCESS_SCRIPT writes 0x201, that is 513.
            DirectoryEntry de = parent.Children.Add(name, "IIsWebVirtualDir");
            de.Properties["Path"].Value = path;
            de.Properties["AccessFlags"].Value = (int)accessFlags;
            de.CommitChanges();
            return de;
        }
    }
}
