/*
 * Builds the list of web sites for one host by reading the IIS 6 metabase through
 * DirectoryServices. The constructor stores the host and immediately calls readConfig. readConfig
 * opens the W3SVC root entry and searches one level below it for entries whose KeyType is
 * IIsWebServer. It wraps each match in an IIS6Site that holds a reference back to this object,
 * then closes the root entry. When Program.debugging is set, message boxes trace each step.
 */
using System;
using System.Collections.Generic;
using Solbetec.Configurator.IIS6.MetaBase;
using System.DirectoryServices;

namespace Solbetec.LDRConfigurator
{
    public class IIS6Config : IIISConfig
    {
        public IIS6Config(string host)
        {
            this.host = host;
            readConfig();
        }
        private string host;
        private List<IIISSite> iisSites = new List<IIISSite>();


        private void readConfig()
        {
            DirectoryEntry metabaseRootEntry = IISGetMetabaseRootEntry();
            // SearchDepth.One limits the search to direct children of W3SVC, which is where the
            // web-server entries sit; deeper keys are not visited.
            Solbetec.Configurator.IIS6.MetaBase.Searcher searcher = new Searcher(metabaseRootEntry, "KeyType", "IIsWebServer", Searcher.SearchDepth.One);
            searcher.Search();
            foreach (DirectoryEntry webServerEntry in searcher.foundEntries)
            {
                if (Program.debugging)
                    System.Windows.Forms.MessageBox.Show("Site(i): " + (string)webServerEntry.Properties["ServerComment"].Value);
                iisSites.Add(new IIS6Site(webServerEntry, this));
                if (Program.debugging)
                    System.Windows.Forms.MessageBox.Show("AfterAdd");
            }
            if (Program.debugging)
                System.Windows.Forms.MessageBox.Show("After foreach");
            metabaseRootEntry.Close();
        }

        private DirectoryEntry IISGetMetabaseRootEntry()
        {
            string metabaseRootPath = IISGetMetabaseRootPath();
            return new DirectoryEntry(metabaseRootPath);
        }

        private string IISGetMetabaseRootPath()
        {
            if (host == ".")
                return "IIS://localhost/W3SVC";
            return "IIS://" + host + "/W3SVC";
        }

        public string Host
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public List<IIISSite> IisSites
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void ReadSites()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
