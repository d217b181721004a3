using System.Collections.Generic;
using Solbetec.Configurator.IIS6.MetaBase;

namespace Solbetec.LDRConfigurator
{
    public enum IISVersion
    {
        WESNone,
        IIS6,
        IIS7,
        IIS75
    }

    /// <summary>
    /// Image indexes of the IIS tree's nodes.
    /// </summary>
    public enum IISNodeType
    {
        type_iis_Site = 0,
        type_iis_Activated = 3,
        type_iis_WGActivated_Extension_Disabled = 4,
        type_iis_VirtualDirectory,
        type_iis_VirtualDirectory_WGActiviated,
        type_iis_VirtualDirectory_NoWeb,
        type_iis_VirtualDirectory_NoWeb_WGActiviated
    }

    /// <summary>
    /// The SSL flags of a site (AccessSSLFlags in the metabase, sslFlags of IIS 7.5's access
    /// section), which share their values.
    /// </summary>
    public enum SslFlags
    {
        None = 0,
        Ssl = 8,
        SslNegotiateCert = 32,
        SslRequireCert = 64,
        SslMapCert = 128,
        Ssl128 = 256
    }

    public interface IIISConfig
    {
        string Host { get; }
        List<IIISSite> IisSites { get; }
        void ReadSites();
    }

    public interface IIISSite
    {
        string Name { get; }
        IIISConfig Parent { get; }
        List<IIISSiteBinding> Bindings { get; }
        void ReadVirtualDirs();
        IIISVirtualDir AddVirtualDirectory(string path, string physicalPath);
        void RemoveIISVirtualDir(IIISVirtualDir vdir);
    }

    public interface IIISSiteBinding
    {
        string Protocol { get; }
        string BindingInformation { get; }
        string toURL(string serverhost);
        bool isWebBinding();
    }

    public interface IIISScriptMap
    {
    }

    /// <summary>
    /// A virtual directory of an IIS 6 site as IIS6Site reads it.
    /// </summary>
    public class IIS6VirtualDir
    {
        private IISDirectory directory;
        private IIS6Site parent;

        public IIS6VirtualDir(IISDirectory directory, IIS6Site parent)
        {
            this.directory = directory;
            this.parent = parent;
        }
    }
}

// Namespaces the WGConfigurator files import; nothing of them is used.
namespace Solbetec.Crypto { }
namespace Solbetec.Logging { }
namespace Solbetec.Security { }
