// Stand-in for Microsoft.Web.Administration, IIS 7.5's configuration API, which exists only on
// Windows with IIS. It has only the members CWGConfigurator calls and works on real files: the
// applicationHost.config named by the setting IIS_APPHOST_CONFIG (default: applicationHost.config
// in the working folder) and the web.config files in the sites' physical folders. Sections are
// inherited as in IIS: the file's root, then its <location path="site[/dir]"> tags, then the
// web.config files; collections follow <add>, <remove> and <clear/>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Unlike the library's ServerManager, this stub does not implement IDisposable, so it cannot
    /// be used in a using statement.
    /// </summary>
    public class ServerManager
    {
        private string appHostFile;
        private Configuration appHost;
        private List<Configuration> webConfigs = new List<Configuration>();

        public ServerManager()
        {
            appHostFile = Environment.GetEnvironmentVariable("IIS_APPHOST_CONFIG");
            if (string.IsNullOrEmpty(appHostFile))
                appHostFile = "applicationHost.config";
        }

        /// <summary>
        /// This stand-in knows one machine, so a remote server is the same file.
        /// </summary>
        public static ServerManager OpenRemote(string serverName)
        {
            return new ServerManager();
        }

        public Configuration GetApplicationHostConfiguration()
        {
            if (appHost == null)
                appHost = new Configuration(this, appHostFile, null, null);
            return appHost;
        }

        /// <summary>
        /// This stub's collection offers only a name indexer that gives the raw site
        /// ConfigurationElement. The library's SiteCollection holds Site objects and can be
        /// enumerated, added to and removed from.
        /// </summary>
        public SiteCollection Sites
        {
            get { return new SiteCollection(this); }
        }

        /// <summary>
        /// The web.config of a virtual path, in the physical folder it maps to.
        /// </summary>
        public Configuration GetWebConfiguration(string siteName, string virtualPath)
        {
            string file = PhysicalPath(siteName, virtualPath) + "\\web.config";
            // Each site and path inherits on its own way; those of one file share its document.
            Configuration shared = null;
            foreach (Configuration c in webConfigs)
                if (c.file == file)
                {
                    if (string.Equals(c.siteName, siteName, StringComparison.OrdinalIgnoreCase) && c.virtualPath == virtualPath)
                        return c;
                    shared = c;
                }
            Configuration conf = new Configuration(this, file, siteName, virtualPath);
            if (shared != null)
            {
                conf.doc = shared.doc;
                conf.created = shared.created;
            }
            webConfigs.Add(conf);
            return conf;
        }

        /// <summary>
        /// This stub writes only the files marked dirty and can commit again. The library's
        /// ServerManager turns read-only after CommitChanges and throws on any later change until a
        /// new ServerManager is made.
        /// </summary>
        public void CommitChanges()
        {
            if (appHost != null)
                appHost.Save();
            foreach (Configuration c in webConfigs)
                c.Save();
        }

        internal string PhysicalPath(string siteName, string virtualPath)
        {
            ConfigurationElement site = Sites[siteName];
            if (site == null)
                throw new ArgumentException("Site \"" + siteName + "\" not found.");
            string best = null, bestPath = "";
            foreach (ConfigurationElement app in site.GetCollection())
                foreach (ConfigurationElement vd in app.GetCollection())
                {
                    string p = ((string)app["path"]).TrimEnd('/') + (string)vd["path"];
                    if (IsPrefix(p, virtualPath) && (best == null || p.Length > bestPath.Length))
                    {
                        best = (string)vd["physicalPath"];
                        bestPath = p;
                    }
                }
            if (best == null)
                throw new ArgumentException("No virtual directory for \"" + virtualPath + "\" in site \"" + siteName + "\".");
            string rest = virtualPath.Substring(bestPath.TrimEnd('/').Length).Trim('/');
            best = Environment.ExpandEnvironmentVariables(best).TrimEnd('\\', '/');
            return rest.Length > 0 ? best + "\\" + rest.Replace('/', '\\') : best;
        }

        /// <summary>
        /// Path prefix by whole segments, ignoring case: "/a" is one of "/a/b", not of "/ab".
        /// </summary>
        internal static bool IsPrefix(string prefix, string path)
        {
            prefix = prefix.TrimEnd('/');
            path = path.TrimEnd('/');
            return prefix.Length == 0 || string.Equals(prefix, path, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class SiteCollection
    {
        private ServerManager sm;

        internal SiteCollection(ServerManager sm)
        {
            this.sm = sm;
        }

        /// <summary>
        /// The site's element of system.applicationHost/sites, or null.
        /// </summary>
        public ConfigurationElement this[string name]
        {
            get
            {
                foreach (ConfigurationElement site in sm.GetApplicationHostConfiguration().GetSection("system.applicationHost/sites").GetCollection())
                    if (string.Equals((string)site["name"], name, StringComparison.OrdinalIgnoreCase))
                        return site;
                return null;
            }
        }
    }

    public class Configuration
    {
        private ServerManager sm;
        internal string file;
        internal XmlDocument doc = new XmlDocument();
        internal string siteName, virtualPath;
        internal bool dirty;
        internal List<XmlElement> created = new List<XmlElement>();

        internal Configuration(ServerManager sm, string file, string siteName, string virtualPath)
        {
            this.sm = sm;
            this.file = file;
            this.siteName = siteName;
            this.virtualPath = virtualPath;
            if (File.Exists(file))
                doc.Load(file);
            else if (siteName == null)
                throw new FileNotFoundException("Cannot read configuration file \"" + file + "\".", file);
            else
                doc.LoadXml("<configuration />");
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            if (siteName == null)
                return GetSection(sectionPath, null);
            // A web.config inherits from the server's file (its root and the locations on the way
            // to this path) and from the web.config of the site root.
            string fullPath = siteName + virtualPath.TrimEnd('/');
            Configuration appHost = sm.GetApplicationHostConfiguration();
            List<XmlElement> parents = appHost.SectionsAbove(sectionPath, fullPath, true);
            if (virtualPath.Trim('/').Length > 0)
            {
                XmlElement rootSection = sm.GetWebConfiguration(siteName, "/").FindSection(null, sectionPath, false);
                if (rootSection != null)
                    parents.Add(rootSection);
            }
            return new ConfigurationSection(this, null, sectionPath, parents);
        }

        /// <summary>
        /// The section as set for a location path ("Default Web Site/dir"); null or "" is the
        /// file's root.
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            List<XmlElement> parents = string.IsNullOrEmpty(locationPath) ? new List<XmlElement>() : SectionsAbove(sectionPath, locationPath, false);
            return new ConfigurationSection(this, locationPath, sectionPath, parents);
        }

        public void RemoveLocationPath(string locationPath)
        {
            foreach (XmlElement loc in Locations())
                if (string.Equals(loc.GetAttribute("path").Trim('/'), locationPath.Trim('/'), StringComparison.OrdinalIgnoreCase))
                {
                    loc.ParentNode.RemoveChild(loc);
                    dirty = true;
                }
        }

        public ConfigurationPathCollection GetLocationPaths()
        {
            ConfigurationPathCollection paths = new ConfigurationPathCollection();
            foreach (XmlElement loc in Locations())
                paths.Add(loc.GetAttribute("path"));
            return paths;
        }

        public ConfigurationSectionGroup RootSectionGroup
        {
            // This stub always returns a new, empty-named group and reads no configSections. The
            // library's root group lists the declared sections and section groups.
            get { return new ConfigurationSectionGroup(""); }
        }

        public ConfigurationSectionGroup GetEffectiveSectionGroup()
        {
            // This stub gives the same empty group as RootSectionGroup, while the library merges
            // the section declarations inherited from parent files.
            return RootSectionGroup;
        }

        private List<XmlElement> Locations()
        {
            List<XmlElement> list = new List<XmlElement>();
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
                if (n is XmlElement && n.Name == "location")
                    list.Add((XmlElement)n);
            return list;
        }

        /// <summary>
        /// The existing section elements a location inherits, from the root down.
        /// </summary>
        internal List<XmlElement> SectionsAbove(string sectionPath, string locationPath, bool withOwn)
        {
            List<XmlElement> list = new List<XmlElement>();
            XmlElement root = FindSection(null, sectionPath, false);
            if (root != null)
                list.Add(root);
            List<XmlElement> locs = Locations();
            locs.Sort(delegate (XmlElement a, XmlElement b) { return a.GetAttribute("path").Length.CompareTo(b.GetAttribute("path").Length); });
            foreach (XmlElement loc in locs)
            {
                string p = "/" + loc.GetAttribute("path").Trim('/');
                bool own = ServerManager.IsPrefix(p, "/" + locationPath.Trim('/')) && p.Length == locationPath.Trim('/').Length + 1;
                if (p.Length > 1 && ServerManager.IsPrefix(p, "/" + locationPath.Trim('/')) && (withOwn || !own))
                {
                    XmlElement s = FindIn(loc, sectionPath, false);
                    if (s != null)
                        list.Add(s);
                }
            }
            return list;
        }

        internal XmlElement FindSection(string locationPath, string sectionPath, bool create)
        {
            XmlElement top = doc.DocumentElement;
            if (!string.IsNullOrEmpty(locationPath))
            {
                top = null;
                foreach (XmlElement loc in Locations())
                    if (string.Equals(loc.GetAttribute("path").Trim('/'), locationPath.Trim('/'), StringComparison.OrdinalIgnoreCase))
                        top = loc;
                if (top == null)
                {
                    if (!create)
                        return null;
                    top = doc.CreateElement("location");
                    top.SetAttribute("path", locationPath);
                    doc.DocumentElement.AppendChild(top);
                    created.Add(top);
                }
            }
            return FindIn(top, sectionPath, create);
        }

        private XmlElement FindIn(XmlElement top, string sectionPath, bool create)
        {
            foreach (string name in sectionPath.Split('/'))
            {
                XmlElement next = null;
                foreach (XmlNode n in top.ChildNodes)
                    if (n is XmlElement && n.Name == name)
                        next = (XmlElement)n;
                if (next == null)
                {
                    if (!create)
                        return null;
                    next = doc.CreateElement(name);
                    top.AppendChild(next);
                    created.Add(next);
                }
                top = next;
            }
            return top;
        }

        internal void Save()
        {
            if (!dirty)
                return;
            // Elements made only to look at a section are dropped again when they stayed empty.
            for (int i = created.Count - 1; i >= 0; i--)
            {
                XmlElement e = created[i];
                bool empty = e.ChildNodes.Count == 0 && (e.Attributes.Count == 0 || (e.Name == "location" && e.Attributes.Count == 1));
                if (empty && e.ParentNode != null)
                    e.ParentNode.RemoveChild(e);
            }
            created.Clear();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(file, settings))
                doc.Save(w);
            dirty = false;
        }
    }

    public class ConfigurationPathCollection : List<string>
    {
    }

    public class ConfigurationSectionGroup
    {
        public string Name;

        internal ConfigurationSectionGroup(string name)
        {
            Name = name;
        }
    }

    public class ConfigurationElement
    {
        internal Configuration config;
        internal XmlElement xml;
        internal bool inherited;

        internal ConfigurationElement(Configuration config, XmlElement xml)
        {
            this.config = config;
            this.xml = xml;
        }

        /// <summary>
        /// The element in the file, made when something is written to it.
        /// </summary>
        internal virtual XmlElement Xml(bool create)
        {
            return xml;
        }

        /// <summary>
        /// Typed as IIS's schema has them: allowed is a bool, accessPolicy and sslFlags are flag
        /// sets read as int, everything else a string ("" when not set).
        /// </summary>
        public object this[string attributeName]
        {
            get
            {
                string value = Lookup(attributeName);
                switch (attributeName)
                {
                    case "allowed":
                        return value != null && bool.Parse(value);
                    case "accessPolicy":
                        return Flags(value ?? "Read", new string[] { "Read", "Write", "Execute", "", "Source", "", "", "", "", "Script", "NoRemoteWrite", "", "NoRemoteRead", "NoRemoteExecute", "NoRemoteScript" });
                    case "sslFlags":
                        return Flags(value ?? "None", new string[] { "", "", "", "Ssl", "", "SslNegotiateCert", "SslRequireCert", "SslMapCert", "Ssl128" });
                }
                return value ?? "";
            }
            set
            {
                string text = value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value);
                Xml(true).SetAttribute(attributeName, text);
                config.dirty = true;
            }
        }

        internal virtual string Lookup(string attributeName)
        {
            return xml != null && xml.HasAttribute(attributeName) ? xml.GetAttribute(attributeName) : null;
        }

        private static int Flags(string value, string[] bits)
        {
            int result = 0, n;
            foreach (string part in value.Split(','))
            {
                string name = part.Trim();
                if (int.TryParse(name, out n))
                    result |= n;
                else if (name.Length > 0 && name != "None")
                {
                    int bit = Array.IndexOf(bits, name);
                    if (bit < 0)
                        throw new FormatException("Unknown flag \"" + name + "\".");
                    result |= 1 << bit;
                }
            }
            return result;
        }

        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(this);
        }

        public ConfigurationElement GetChildElement(string elementName)
        {
            XmlElement parent = Xml(true);
            foreach (XmlNode n in parent.ChildNodes)
                if (n is XmlElement && n.Name == elementName)
                    return new ConfigurationElement(config, (XmlElement)n);
            XmlElement child = parent.OwnerDocument.CreateElement(elementName);
            parent.AppendChild(child);
            config.created.Add(child);
            return new ConfigurationElement(config, child);
        }

        internal virtual List<XmlElement> Parents()
        {
            return new List<XmlElement>();
        }

        internal string TagName
        {
            get { return xml != null ? xml.Name : ((ConfigurationSection)this).sectionPath.Substring(((ConfigurationSection)this).sectionPath.LastIndexOf('/') + 1); }
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        private string locationPath;
        internal string sectionPath;
        private List<XmlElement> parents;

        internal ConfigurationSection(Configuration config, string locationPath, string sectionPath, List<XmlElement> parents)
            : base(config, config.FindSection(locationPath, sectionPath, false))
        {
            this.locationPath = locationPath;
            this.sectionPath = sectionPath;
            this.parents = parents;
        }

        internal override XmlElement Xml(bool create)
        {
            if (xml == null && create)
                xml = config.FindSection(locationPath, sectionPath, true);
            return xml;
        }

        internal override string Lookup(string attributeName)
        {
            string value = base.Lookup(attributeName);
            for (int i = parents.Count - 1; value == null && i >= 0; i--)
                if (parents[i].HasAttribute(attributeName))
                    value = parents[i].GetAttribute(attributeName);
            return value;
        }

        internal override List<XmlElement> Parents()
        {
            return parents;
        }
    }

    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        private ConfigurationElement owner;
        private string itemName, keyName;
        private List<ConfigurationElement> items = new List<ConfigurationElement>();

        internal ConfigurationElementCollection(ConfigurationElement owner)
            : base(owner.config, owner.xml)
        {
            this.owner = owner;
            // This stub takes the item and key attribute names from a fixed table of tag names,
            // not from IIS's schema, so any other collection is treated as add items keyed by
            // name.
            switch (owner.TagName)
            {
                case "sites": itemName = "site"; keyName = "name"; break;
                case "site": itemName = "application"; keyName = "path"; break;
                case "application": itemName = "virtualDirectory"; keyName = "path"; break;
                case "bindings": itemName = "binding"; keyName = "bindingInformation"; break;
                case "isapiCgiRestriction": itemName = "add"; keyName = "path"; break;
                default: itemName = "add"; keyName = "name"; break;
            }
            foreach (XmlElement parent in owner.Parents())
                Apply(parent, true);
            if (owner.xml != null)
                Apply(owner.xml, false);
        }

        private void Apply(XmlElement level, bool inheritedLevel)
        {
            foreach (XmlNode n in level.ChildNodes)
            {
                XmlElement e = n as XmlElement;
                if (e == null)
                    continue;
                if (e.Name == "clear")
                    items.Clear();
                else if (e.Name == "remove")
                    items.RemoveAll(delegate (ConfigurationElement i) { return SameKey(i.xml, e); });
                else if (e.Name == itemName)
                {
                    ConfigurationElement item = new ConfigurationElement(config, e);
                    item.inherited = inheritedLevel;
                    items.Add(item);
                }
            }
        }

        private bool SameKey(XmlElement a, XmlElement b)
        {
            return string.Equals(a.GetAttribute(keyName), b.GetAttribute(keyName), StringComparison.OrdinalIgnoreCase);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ConfigurationElement CreateElement(string elementTagName)
        {
            return new ConfigurationElement(config, owner.Xml(true).OwnerDocument.CreateElement(elementTagName));
        }

        public ConfigurationElement Add(ConfigurationElement element)
        {
            return AddAt(items.Count, element);
        }

        /// <summary>
        /// An element put before inherited ones cannot be written as an addition, so the level is
        /// written out whole: &lt;clear/&gt; and every element in the new order, as IIS does.
        /// </summary>
        public ConfigurationElement AddAt(int index, ConfigurationElement element)
        {
            foreach (ConfigurationElement i in items)
                if (SameKey(i.xml, element.xml))
                    throw new InvalidOperationException("Cannot add duplicate collection entry of type '" + itemName + "' with unique key attribute '" + keyName + "' set to '" + element.xml.GetAttribute(keyName) + "'.");
            XmlElement level = owner.Xml(true);
            bool beforeInherited = items.FindIndex(index, delegate (ConfigurationElement i) { return i.inherited; }) >= 0;
            items.Insert(index, element);
            if (beforeInherited)
            {
                foreach (XmlNode n in new List<XmlNode>(Directives(level)))
                    level.RemoveChild(n);
                level.AppendChild(level.OwnerDocument.CreateElement("clear"));
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].inherited)
                        items[i] = new ConfigurationElement(config, (XmlElement)level.OwnerDocument.ImportNode(items[i].xml, true));
                    level.AppendChild(items[i].xml);
                }
            }
            else if (index + 1 < items.Count)
                level.InsertBefore(element.xml, items[index + 1].xml);
            else
                level.AppendChild(element.xml);
            config.dirty = true;
            return element;
        }

        public void Remove(ConfigurationElement element)
        {
            ConfigurationElement found = items.Find(delegate (ConfigurationElement i) { return i == element || SameKey(i.xml, element.xml); });
            if (found == null)
                throw new ArgumentException("The element is not in the collection.");
            items.Remove(found);
            if (found.inherited)
            {
                XmlElement remove = owner.Xml(true).OwnerDocument.CreateElement("remove");
                remove.SetAttribute(keyName, found.xml.GetAttribute(keyName));
                owner.Xml(true).AppendChild(remove);
            }
            else
                found.xml.ParentNode.RemoveChild(found.xml);
            config.dirty = true;
        }

        public void Clear()
        {
            XmlElement level = owner.Xml(true);
            foreach (XmlNode n in new List<XmlNode>(Directives(level)))
                level.RemoveChild(n);
            level.AppendChild(level.OwnerDocument.CreateElement("clear"));
            items.Clear();
            config.dirty = true;
        }

        private IEnumerable<XmlNode> Directives(XmlElement level)
        {
            foreach (XmlNode n in level.ChildNodes)
                if (n.Name == itemName || n.Name == "remove" || n.Name == "clear")
                    yield return n;
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return new List<ConfigurationElement>(items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
