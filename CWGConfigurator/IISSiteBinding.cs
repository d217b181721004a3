/*
 * Holds one site binding as a protocol plus a binding-information string and turns it into a base
 * URL. toURL splits the binding information on colons and takes the IP and port from it. It drops
 * the port when it is the default for http or https, and replaces a wildcard IP with the caller's
 * host name.
 */
using System;

namespace Solbetec.LDRConfigurator
{
    public class IISSiteBinding : IIISSiteBinding
    {
        #region IIISSiteBinding

        private string protocol;
        private string bindingInformation;

        public IISSiteBinding(string protocol, string bindingInformation)
        {
            this.protocol = protocol;
            this.bindingInformation = bindingInformation;
        }

        public string Protocol
        {
            get { return protocol; }
        }

        public string BindingInformation
        {
            get { return bindingInformation; }
        }

        #endregion

        #region IIISSiteBinding Members


        public string toURL(string serverhost)
        {
            string ip, port;
            // Three parts are read as ip:port:header, two as port plus one more field with the ip
            // taken as "*", anything else as ip only with no port.
            string[] parts = bindingInformation.Split(':');
            if (parts.Length == 3)
            {
                ip = parts[0];
                port = parts[1];
            }
            else if (parts.Length == 2)
            {
                ip = "*";
                port = parts[0];
            }
            else
            {
                ip = parts[0];
                port = "";
            }
            if(protocol == "http"&&port=="80")
                port="";
            if(protocol == "https"&&port=="443")
                port="";
            if(ip=="*")
                ip = serverhost;
            return protocol + "://" + ip + (port.Length > 0 ? ":" + port : "") + "/";
        }

        public bool isWebBinding()
        {
            // Case-insensitive prefix test, so "http", "https" and "HTTPS" all count as web
            // bindings.
            return protocol.ToLower().StartsWith("http");
        }
        #endregion
    }
}
