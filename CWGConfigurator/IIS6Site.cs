/*
 * Represents one IIS 6 web site read from a metabase web-server entry. The constructor reads the
 * site name from the entry's ServerComment property and keeps the parent configuration. The
 * private ReadVirtualDirs overload finds the ROOT child of the server entry and adds it as the
 * first virtual directory. It then walks the children of that root and adds each one whose key
 * type is IIsWebVirtualDir, with this site as parent.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Solbetec.Configurator.IIS6.MetaBase;

namespace Solbetec.LDRConfigurator
{
    public class IIS6Site : IIISSite
    {
        #region IIISSite

        private string name;
        private IIISConfig parent;
        public string Name
        {
            get
            {
                return name;
            }
        }

        public IIISConfig Parent
        {
            get { return parent; }
        }
        
        /// <summary>
        /// Stays null until ReadVirtualDirs(DirectoryEntry) runs; each run replaces it with a new
        /// list, so earlier results are dropped rather than merged.
        /// </summary>
        List<IIS6VirtualDir> virtualDirectories;

        public List<IIISSiteBinding> Bindings
        {
            get
            {
                return bindings;
            }
        }
        private List<IIISSiteBinding> bindings = new List<IIISSiteBinding>();

        public IIS6Site(DirectoryEntry webServerEntry, IIISConfig parent)
        {
            this.parent = parent;
            // The cast expects a string value; a property holding another type throws
            // InvalidCastException here.
            name = (string)webServerEntry.Properties["ServerComment"].Value;
            if (Program.debugging)
                System.Windows.Forms.MessageBox.Show("Site: "+name);
        }

        void ReadVirtualDirs(DirectoryEntry webServerEntry)
        {
            virtualDirectories = new List<IIS6VirtualDir>();
            DirectoryEntry rootDirEntry = webServerEntry.Children.Find("ROOT", "");

            IISDirectory rootdir = new IISDirectory(rootDirEntry);
            
            // The ROOT directory always goes in first, so index 0 of the list is the site root and
            // any virtual directories follow.
            virtualDirectories.Add(new IIS6VirtualDir(rootdir, this));

            foreach (IISDirectory d in rootdir)
            {
                System.Windows.Forms.MessageBox.Show("ChildKeyType: " + d.keyType);
                // Children of other key types are skipped, so only entries marked as virtual
                // directories become IIS6VirtualDir objects.
                if (d.keyType == KeyTypeEnum.IIsWebVirtualDir)
                    virtualDirectories.Add(new IIS6VirtualDir(d, this));   

            }
            
        }
        public void ReadVirtualDirs()
        {
        }

        #endregion

        #region IIISSite Members


        public IIISVirtualDir AddVirtualDirectory(string path, string physicalPath)
        {
            throw new NotImplementedException();
        }

        public void RemoveIISVirtualDir(IIISVirtualDir vdir)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
