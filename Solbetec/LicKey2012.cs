using System;
using System.IO;

namespace Solbetec
{
    /// <summary>
    /// Licence key of a product (its id, e.g. "603"), checked against the build date and version
    /// of the installed product. No key format is known here, so no key is accepted:
    /// keyParseSuccess stays false and keyParseFailReason says why.
    /// </summary>
    public class LicKey2012
    {
        public bool keyParseSuccess;
        public string keyParseFailReason;

        private string keyFile;
        private string productId;

        public LicKey2012(string keyFile, string productId, DateTime buildDate, string buildVersion)
        {
            this.keyFile = keyFile;
            this.productId = productId;
            keyParseSuccess = false;
            if (!File.Exists(keyFile))
                keyParseFailReason = "Licence key file \"" + Path.GetFileName(keyFile) + "\" is missing.";
            else
                keyParseFailReason = "Licence key file \"" + Path.GetFileName(keyFile) + "\" is not a valid licence key for product " + productId + ".";
        }

        public string getLicKeyInfoText1()
        {
            return keyParseFailReason;
        }

        public string getLicKeyInfoText2()
        {
            return "";
        }

        /// <summary>
        /// The validity line; the flags are invalid, invalid reason and out of scope, all set
        /// while no key is accepted.
        /// </summary>
        public string getLicKeyInfoText3(out bool invalid, out bool invalidReason, out bool invalidScope)
        {
            invalid = invalidReason = invalidScope = !keyParseSuccess;
            return keyParseSuccess ? "" : "No valid licence key.";
        }

        public bool isDemoKey()
        {
            return false;
        }
    }
}
