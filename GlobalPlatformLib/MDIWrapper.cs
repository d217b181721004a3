/*
 * Manages key containers and PIN checks for a card applet by building ISO 7816-4 APDUs and sending
 * them through SCardHelper.SCard. Every card operation goes through Send, which selects the applet
 * again if another module has selected something else on the same card, and through SW and RC,
 * which turn the status word into a card-module return code. ReadBytes and WriteBytes carry whole
 * files in chunks. The container operations read mscp/cmapfile, edit the 86-byte records, write
 * the file back and then call resetContainers so the cached list is read again. A separate static
 * part waits on a PC/SC context for reader and card events, and MDITerminateSCardEventHandler can
 * cancel that wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using GlobalPlatformLib.PCSC;

namespace GlobalPlatformLib
{
    /// <summary>
    /// The card module: speaks ISO 7816-4 APDUs, through SCardHelper.SCard, to the PKI applet on
    /// the card (its commands are listed at the top of stubs/VirtualCard/PkiApplet.cs). Like a
    /// Windows card minidriver it keeps the key containers in the file mscp/cmapfile (86-byte
    /// CONTAINER_MAP_RECORDs) and each container's certificate in mscp/kxcNN.
    /// </summary>
    public class MDIWrapper
    {
        /// <summary>The card module name a card is registered with in the smart-card database.</summary>
        public const string CardModuleName = "GlobalPlatformLib.dll";

        public static readonly byte[] AppletAID = { 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x01 };

        public enum CardUserID { user = 1, admin = 2, everyone = 3 }

        public enum ESCARD { CARD_INSERTED, CARD_REMOVED, READERS_CHANGED, ERROR, EXTERNAL_TERMINATE }

        public enum KeySpec { none = 0, exchange = 1, signature = 2 }

        private const string CMapFile = "mscp/cmapfile";
        private const int CMapRecordSize = 86;
        private const byte CONTAINER_MAP_VALID_CONTAINER = 1;
        private const byte CONTAINER_MAP_DEFAULT_CONTAINER = 2;

        /// <summary>One key container of the card.</summary>
        public class CertificateMap
        {
            /// <summary>
            /// Record number in cmapfile, which is also the NN in the certificate file name kxcNN
            /// (two lowercase hex digits, so idx 10 gives kxc0a).
            /// </summary>
            public int idx;
            public string containerName = "";
            public bool isDefault;
            public KeySpec keyType;
            /// <summary>
            /// Key size in bits. It holds the exchange size when one is set, otherwise the
            /// signature size.
            /// </summary>
            public int keySize;
            /// <summary>
            /// Null when the container has no kxcNN file or that file is empty.
            /// </summary>
            public X509Certificate2 cert;

            public string idxString
            {
                get { return idx.ToString(); }
            }

            public string certSubject
            {
                get { return cert == null ? "" : cert.Subject; }
            }

            public override string ToString()
            {
                if (cert == null)
                    return "(no certificate)";
                // Shows the subject's simple name, the issuer's simple name (the true argument
                // selects the issuer) and the expiry as year-month-day.
                return cert.GetNameInfo(X509NameType.SimpleName, false) + " (issued by " + cert.GetNameInfo(X509NameType.SimpleName, true) + ", valid until " + cert.NotAfter.ToString("yyyy-MM-dd") + ")";
            }
        }

        /// <summary>
        /// Shared with other modules. Its selectedBy field records which MDIWrapper last selected
        /// its applet, and Send checks that field.
        /// </summary>
        private SCardHelper.SCard card;
        private bool appletInstalled;
        /// <summary>
        /// Lazily filled cache behind containers; set to null by every method that changes the
        /// card's containers.
        /// </summary>
        private List<CertificateMap> _containers;

        public MDIWrapper(SCardHelper.SCard card)
        {
            this.card = card;
            // A failed select does not throw. It only leaves appletInstalled false, so later calls
            // fail in CheckInstalled and InitializeApplet can try again.
            appletInstalled = SelectApplet();
        }

        private bool SelectApplet()
        {
            // SELECT by AID with CLA and P2 left at zero from the new array: 00 A4 04 00 Lc AID,
            // with no Le byte.
            byte[] apdu = new byte[5 + AppletAID.Length];
            apdu[1] = 0xA4;
            apdu[2] = 0x04;
            apdu[4] = (byte)AppletAID.Length;
            Array.Copy(AppletAID, 0, apdu, 5, AppletAID.Length);
            bool selected = SW(card.Transmit(apdu)) == 0x9000;
            if (selected)
                card.selectedBy = this;
            return selected;
        }

        /// <summary>The PKI applet answers on this card.</summary>
        public bool SolbetecAppletInstalled
        {
            get { return appletInstalled; }
        }

        #region APDUs

        private static int SW(byte[] r)
        {
            // The status word is the last two bytes, big-endian, so a response ending 90 00 gives
            // 0x9000. A response shorter than two bytes gives 0, which matches no known code, so
            // Check throws and RC gives SCARD_E_UNEXPECTED.
            return r.Length < 2 ? 0 : (r[r.Length - 2] << 8) | r[r.Length - 1];
        }

        private static byte[] Body(byte[] r)
        {
            // Drops the two status bytes. A response with fewer than two bytes gives an empty
            // array instead of a negative length.
            byte[] d = new byte[Math.Max(r.Length - 2, 0)];
            Array.Copy(r, d, d.Length);
            return d;
        }

        private byte[] Send(byte cla, byte ins, byte p1, byte p2, byte[] data, int le)
        {
            // Another application (the card manager: supportsGlobalPlatform, a GlobalPlatform
            // session) may have been selected since: the applet is selected again, as a card module
            // does at each call.
            if (appletInstalled && card.selectedBy != this)
                SelectApplet();
            // Builds a short APDU, so data can be at most 255 bytes: its length goes into a single
            // Lc byte. The callers split larger data into 255-byte chunks.
            MemoryStream ms = new MemoryStream();
            ms.Write(new byte[] { cla, ins, p1, p2 }, 0, 4);
            if (data != null && data.Length > 0)
            {
                ms.WriteByte((byte)data.Length);
                ms.Write(data, 0, data.Length);
            }
            if (le > 0)
                ms.WriteByte((byte)(le >= 256 ? 0 : le));
            return card.Transmit(ms.ToArray());
        }

        /// <summary>The card module's return code for a status word of the applet.</summary>
        private static SCardHelper.SCARD_RC RC(int sw)
        {
            switch (sw)
            {
                case 0x9000: return SCardHelper.SCARD_RC.SCARD_S_SUCCESS;
                case 0x6982: return SCardHelper.SCARD_RC.SCARD_W_SECURITY_VIOLATION;
                case 0x6983: return SCardHelper.SCARD_RC.SCARD_W_CHV_BLOCKED;
                case 0x6A82: return SCardHelper.SCARD_RC.SCARD_E_FILE_NOT_FOUND;
                case 0x6A84: return SCardHelper.SCARD_RC.SCARD_E_WRITE_TOO_MANY;
                case 0x6A88: return SCardHelper.SCARD_RC.SCARD_E_NO_KEY_CONTAINER;
                case 0x6985: return SCardHelper.SCARD_RC.SCARD_E_NO_ACCESS;
                case 0x6A80: return SCardHelper.SCARD_RC.SCARD_E_INVALID_PARAMETER;
            }
            // Any 63Cx status is a wrong PIN, with x being the tries left. For example, 0x63C2
            // maps to SCARD_W_WRONG_CHV here, and the PIN methods report remaining 2.
            if ((sw & 0xFFF0) == 0x63C0)
                return SCardHelper.SCARD_RC.SCARD_W_WRONG_CHV;
            return SCardHelper.SCARD_RC.SCARD_E_UNEXPECTED;
        }

        private void CheckInstalled()
        {
            if (!appletInstalled)
                throw new SCARDException("The PKI applet is not installed on this card", unchecked((int)SCardHelper.SCARD_RC.SCARD_E_UNKNOWN_CARD));
        }

        private static void Check(int sw, string what)
        {
            if (sw != 0x9000)
                throw new SCARDException(what + " (SW " + sw.ToString("X4") + ")", unchecked((int)RC(sw)));
        }

        private static byte[] Name(string dir, string file)
        {
            return Encoding.ASCII.GetBytes(dir + "/" + file);
        }

        private byte[] ReadBytes(string dir, string file)
        {
            CheckInstalled();
            // Selects the file by its path, using a class-0x80 SELECT. The first two bytes of the
            // answer are the file size, big-endian. A file-not-found status (6A82) gives null
            // instead of an exception, which is how absent files are told apart from errors.
            byte[] r = Send(0x80, 0xA4, 0x00, 0x00, Name(dir, file), 256);
            if (SW(r) == 0x6A82)
                return null;
            Check(SW(r), "Selecting " + dir + "/" + file);
            int size = (r[0] << 8) | r[1];
            MemoryStream ms = new MemoryStream();
            // READ BINARY with the offset in P1 and P2, at most 256 bytes each time. For example,
            // a 600-byte file is read as 256, 256 and 88 bytes.
            while (ms.Length < size)
            {
                int n = Math.Min(size - (int)ms.Length, 256);
                r = Send(0x00, 0xB0, (byte)(ms.Length >> 8), (byte)ms.Length, null, n);
                Check(SW(r), "Reading " + dir + "/" + file);
                // A successful read with no data stops the loop. Without this, a size larger than
                // the data the applet returns would loop forever.
                if (r.Length == 2)
                    break;
                ms.Write(r, 0, r.Length - 2);
            }
            return ms.ToArray();
        }

        private SCardHelper.SCARD_RC WriteBytes(string dir, string file, byte[] data)
        {
            // Creates (or recreates) the file first. Each UPDATE BINARY then writes up to 255
            // bytes at the offset in P1 and P2, so 600 bytes go as 255, 255 and 90. The loop stops
            // at the first error, and the result is the code of the last status. Empty data only
            // creates the file.
            int sw = SW(Send(0x00, 0xE0, 0x00, 0x00, Name(dir, file), 0));
            for (int off = 0; sw == 0x9000 && off < data.Length; off += 255)
            {
                byte[] chunk = new byte[Math.Min(255, data.Length - off)];
                Array.Copy(data, off, chunk, 0, chunk.Length);
                sw = SW(Send(0x00, 0xD6, (byte)(off >> 8), (byte)off, chunk, 0));
            }
            return RC(sw);
        }

        #endregion

        #region card information

        /// <summary>A file of the card (CardReadFile) as text; null if it is absent.</summary>
        public string ReadFile(string dir, string file)
        {
            byte[] b = ReadBytes(dir, file);
            return b == null ? null : Encoding.UTF8.GetString(b);
        }

        /// <summary>The name the applet holds for the card, else cardName.</summary>
        public string GetCardName(string cardName)
        {
            if (!appletInstalled)
                return cardName;
            string name = ReadFile("cscm", "CardName");
            // A missing or empty name file falls back to the caller's value.
            return string.IsNullOrEmpty(name) ? cardName : name;
        }

        /// <summary>The token label the applet holds, else defaultValue.</summary>
        public string GetCardLabel(string defaultValue)
        {
            if (!appletInstalled)
                return defaultValue;
            string label = ReadFile("cscm", "TokenLabel");
            return string.IsNullOrEmpty(label) ? defaultValue : label;
        }

        public string GetCardSerialAsString()
        {
            CheckInstalled();
            // GET DATA with P1 P2 01 02. The whole response body is the serial, returned as hex.
            byte[] r = Send(0x00, 0xCA, 0x01, 0x02, null, 256);
            Check(SW(r), "Reading the serial number");
            return SCardHelper.ToHex(Body(r));
        }

        private byte[] FreeSpace()
        {
            CheckInstalled();
            // GET DATA 01 01 asks for six bytes: free bytes as a big-endian 32-bit number, then
            // the container total, then the free containers. The result still includes the status
            // word, but only bytes 0 to 5 are used.
            byte[] r = Send(0x00, 0xCA, 0x01, 0x01, null, 6);
            Check(SW(r), "Reading the free space");
            return r;
        }

        /// <summary>CARD_FREE_SPACE_INFO: free bytes, free and total key containers.</summary>
        public uint dwBytesAvailable
        {
            // Each of these three properties sends its own APDU, so reading all three costs three
            // round trips.
            get { byte[] r = FreeSpace(); return (uint)((r[0] << 24) | (r[1] << 16) | (r[2] << 8) | r[3]); }
        }

        public uint dwMaxKeyContainers
        {
            get { return FreeSpace()[4]; }
        }

        public uint dwKeyContainersAvailable
        {
            get { return FreeSpace()[5]; }
        }

        #endregion

        #region PIN

        public SCardHelper.SCARD_RC AuthenticatePin(CardUserID user, string pin, out int remaining)
        {
            remaining = -1;
            CheckInstalled();
            // The user argument is not sent: the applet is always verified with P2 0x80. A null
            // PIN is sent as an empty one.
            int sw = SW(Send(0x00, 0x20, 0x00, 0x80, Encoding.UTF8.GetBytes(pin ?? ""), 0));
            if ((sw & 0xFFF0) == 0x63C0)
                remaining = sw & 0x0F;
            else if (sw == 0x6983)
                remaining = 0;
            return RC(sw);
        }

        public SCardHelper.SCARD_RC ChangeAuthenticator(CardUserID user, string oldPin, string newPin, out int remaining)
        {
            remaining = -1;
            CheckInstalled();
            byte[] o = Encoding.UTF8.GetBytes(oldPin ?? ""), n = Encoding.UTF8.GetBytes(newPin ?? "");
            // Lengths are UTF-8 bytes, not characters. The old PIN may be empty, but the new one
            // must have 1 to 16 bytes.
            if (o.Length > 16 || n.Length == 0 || n.Length > 16)
                return SCardHelper.SCARD_RC.SCARD_E_INVALID_CHV;
            // Fixed 32-byte block: the old PIN in bytes 0 to 15 and the new PIN in bytes 16 to 31,
            // each padded with FF.
            byte[] data = new byte[32];
            for (int i = 0; i < 32; i++)
                data[i] = 0xFF;
            Array.Copy(o, 0, data, 0, o.Length);
            Array.Copy(n, 0, data, 16, n.Length);
            int sw = SW(Send(0x00, 0x24, 0x00, 0x80, data, 0));
            if ((sw & 0xFFF0) == 0x63C0)
                remaining = sw & 0x0F;
            else if (sw == 0x6983)
                remaining = 0;
            return RC(sw);
        }

        public bool IsAuthenticated()
        {
            CheckInstalled();
            // VERIFY without a PIN asks only for the state: 9000 means the PIN has already been
            // presented in this session.
            return SW(Send(0x00, 0x20, 0x00, 0x80, null, 0)) == 0x9000;
        }

        #endregion

        #region containers

        /// <summary>
        /// Read from the card at first use and then reused until resetContainers. A card changed by
        /// another program is not seen until then.
        /// </summary>
        public List<CertificateMap> containers
        {
            get
            {
                if (_containers == null)
                    _containers = ReadContainers();
                return _containers;
            }
        }

        public void resetContainers()
        {
            _containers = null;
        }

        private byte[] ReadCMap()
        {
            // A card without cmapfile behaves as one with no containers.
            return ReadBytes("mscp", "cmapfile") ?? new byte[0];
        }

        private List<CertificateMap> ReadContainers()
        {
            List<CertificateMap> list = new List<CertificateMap>();
            byte[] cmap = ReadCMap();
            // Only whole 86-byte records are read, so trailing bytes of a partial record are
            // ignored. Records without the valid flag are skipped, but they still take up an
            // index.
            for (int i = 0; (i + 1) * CMapRecordSize <= cmap.Length; i++)
            {
                int o = i * CMapRecordSize;
                byte flags = cmap[o + 80];
                if ((flags & CONTAINER_MAP_VALID_CONTAINER) == 0)
                    continue;
                CertificateMap cm = new CertificateMap();
                cm.idx = i;
                // Record layout: bytes 0 to 79 hold the name in UTF-16LE, padded with zeros; byte
                // 80 holds the flags; bytes 82 to 83 and 84 to 85 hold the signature and exchange
                // key sizes, little-endian.
                cm.containerName = Encoding.Unicode.GetString(cmap, o, 80).TrimEnd('\0');
                cm.isDefault = (flags & CONTAINER_MAP_DEFAULT_CONTAINER) != 0;
                int sig = cmap[o + 82] | (cmap[o + 83] << 8), kx = cmap[o + 84] | (cmap[o + 85] << 8);
                // An exchange key wins over a signature key. With both sizes at zero, the type is
                // none and the size is 0.
                cm.keyType = kx > 0 ? KeySpec.exchange : sig > 0 ? KeySpec.signature : KeySpec.none;
                cm.keySize = kx > 0 ? kx : sig;
                byte[] der = ReadBytes("mscp", "kxc" + i.ToString("x2"));
                if (der != null && der.Length > 0)
                    cm.cert = new X509Certificate2(der);
                list.Add(cm);
            }
            return list;
        }

        private static void SetRecord(byte[] cmap, int idx, string name, byte flags, int keySize)
        {
            int o = idx * CMapRecordSize;
            Array.Clear(cmap, o, CMapRecordSize);
            // At most 39 characters, so 78 bytes, which leaves at least one zero UTF-16 character
            // in the 80-byte name field.
            byte[] n = Encoding.Unicode.GetBytes(name.Length > 39 ? name.Substring(0, 39) : name);
            Array.Copy(n, 0, cmap, o, n.Length);
            cmap[o + 80] = flags;
            // Only the exchange size is written, little-endian (2048 becomes 00 08). The signature
            // size stays zero, so ReadContainers reports every imported container as an exchange
            // key.
            cmap[o + 84] = (byte)keySize;
            cmap[o + 85] = (byte)(keySize >> 8);
        }

        /// <summary>Writes the key and certificate of a PKCS#12 file into container idx (255: a
        /// new one), named name ("" keeps the name, or makes one for a new container).</summary>
        public SCardHelper.SCARD_RC ImportPKCS12(byte idx, string file, string pwd, string name)
        {
            CheckInstalled();
            X509Certificate2 cert;
            RSA key;
            try
            {
                cert = new X509Certificate2(file, pwd, X509KeyStorageFlags.Exportable);
                // Only RSA keys are accepted. A file that cannot be opened, or a wrong password,
                // returns SCARD_E_INVALID_VALUE instead of throwing.
                key = cert.PrivateKey as RSA;
            }
            catch (CryptographicException)
            {
                return SCardHelper.SCARD_RC.SCARD_E_INVALID_VALUE;
            }
            if (key == null)
                return SCardHelper.SCARD_RC.SCARD_E_NO_KEY_CONTAINER;
            RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
            csp.ImportParameters(key.ExportParameters(true));
            // The applet receives the private key as a CryptoAPI private key blob made by this CSP
            // copy of the key.
            byte[] blob = csp.ExportCspBlob(true);

            byte[] cmap = ReadCMap();
            int max = (int)dwMaxKeyContainers;
            // The map is extended to the applet's container count so that every slot up to max can
            // be checked and written.
            if (cmap.Length < max * CMapRecordSize)
                Array.Resize(ref cmap, max * CMapRecordSize);
            bool anyDefault = false;
            for (int i = 0; i < max; i++)
                if ((cmap[i * CMapRecordSize + 80] & CONTAINER_MAP_DEFAULT_CONTAINER) != 0)
                    anyDefault = true;
            if (idx == 255)
            {
                // Index 255 picks the first slot without the valid flag. If no slot is free, the
                // result is SCARD_E_WRITE_TOO_MANY.
                for (int i = 0; i < max && idx == 255; i++)
                    if ((cmap[i * CMapRecordSize + 80] & CONTAINER_MAP_VALID_CONTAINER) == 0)
                        idx = (byte)i;
                if (idx == 255)
                    return SCardHelper.SCARD_RC.SCARD_E_WRITE_TOO_MANY;
            }
            if (idx >= max)
                return SCardHelper.SCARD_RC.SCARD_E_INVALID_PARAMETER;
            int o = idx * CMapRecordSize;
            bool valid = (cmap[o + 80] & CONTAINER_MAP_VALID_CONTAINER) != 0;
            if (name.Length == 0)
                name = valid ? Encoding.Unicode.GetString(cmap, o, 80).TrimEnd('\0') : Guid.NewGuid().ToString("B");
            byte flags = CONTAINER_MAP_VALID_CONTAINER;
            // The container becomes the default when no container is one yet, or when this slot
            // was already the default. Otherwise the existing default stays.
            if (!anyDefault || (cmap[o + 80] & CONTAINER_MAP_DEFAULT_CONTAINER) != 0)
                flags |= CONTAINER_MAP_DEFAULT_CONTAINER;

            // the key first: the applet refuses it without the PIN, before anything is changed
            int sw = 0x9000;
            for (int off = 0; sw == 0x9000 && off < blob.Length; off += 255)
            {
                byte[] chunk = new byte[Math.Min(255, blob.Length - off)];
                Array.Copy(blob, off, chunk, 0, chunk.Length);
                bool last = off + chunk.Length >= blob.Length;
                // The key number goes in P1. CLA 0x90 sets the ISO command-chaining bit on every
                // chunk but the last, which is sent with 0x80, so the applet knows when the blob
                // is complete.
                sw = SW(Send((byte)(last ? 0x80 : 0x90), 0xE2, idx, 0x00, chunk, 0));
            }
            if (sw != 0x9000)
                return RC(sw);
            // The certificate is written before the map, so a record only becomes valid once its
            // key and certificate are on the card. If the certificate write fails, the key is
            // already stored but the map is unchanged.
            SCardHelper.SCARD_RC rc = WriteBytes("mscp", "kxc" + idx.ToString("x2"), cert.RawData);
            if (rc != SCardHelper.SCARD_RC.SCARD_S_SUCCESS)
                return rc;
            SetRecord(cmap, idx, name, flags, csp.KeySize);
            rc = WriteBytes("mscp", "cmapfile", cmap);
            resetContainers();
            return rc;
        }

        public SCardHelper.SCARD_RC DeleteContainer(byte idx)
        {
            CheckInstalled();
            byte[] cmap = ReadCMap();
            int o = idx * CMapRecordSize;
            // Checks the range before reading the flags, so an index beyond the map cannot read
            // past the array.
            if (o + CMapRecordSize > cmap.Length || (cmap[o + 80] & CONTAINER_MAP_VALID_CONTAINER) == 0)
                return SCardHelper.SCARD_RC.SCARD_E_NO_KEY_CONTAINER;
            // Deletes the key first. A missing key (6A88) or a missing certificate file (6A82)
            // does not stop the delete, so a half-written container can still be removed.
            int sw = SW(Send(0x80, 0xE4, idx, 0x00, null, 0));
            if (sw != 0x9000 && sw != 0x6A88)
                return RC(sw);
            sw = SW(Send(0x00, 0xE4, 0x00, 0x00, Name("mscp", "kxc" + idx.ToString("x2")), 0));
            if (sw != 0x9000 && sw != 0x6A82)
                return RC(sw);
            bool wasDefault = (cmap[o + 80] & CONTAINER_MAP_DEFAULT_CONTAINER) != 0;
            Array.Clear(cmap, o, CMapRecordSize);
            // The default moves to the first valid container left. When none is left, no record is
            // the default.
            if (wasDefault)
            {
                for (int i = 0; (i + 1) * CMapRecordSize <= cmap.Length; i++)
                    if ((cmap[i * CMapRecordSize + 80] & CONTAINER_MAP_VALID_CONTAINER) != 0)
                    {
                        cmap[i * CMapRecordSize + 80] |= CONTAINER_MAP_DEFAULT_CONTAINER;
                        break;
                    }
            }
            SCardHelper.SCARD_RC rc = WriteBytes("mscp", "cmapfile", cmap);
            resetContainers();
            return rc;
        }

        public SCardHelper.SCARD_RC SetDefaultContainer(byte idx)
        {
            CheckInstalled();
            byte[] cmap = ReadCMap();
            int o = idx * CMapRecordSize;
            if (o + CMapRecordSize > cmap.Length || (cmap[o + 80] & CONTAINER_MAP_VALID_CONTAINER) == 0)
                return SCardHelper.SCARD_RC.SCARD_E_NO_KEY_CONTAINER;
            // Clears the default flag on every record before setting it on idx, so there is only
            // ever one default.
            for (int i = 0; (i + 1) * CMapRecordSize <= cmap.Length; i++)
                cmap[i * CMapRecordSize + 80] &= unchecked((byte)~CONTAINER_MAP_DEFAULT_CONTAINER);
            cmap[o + 80] |= CONTAINER_MAP_DEFAULT_CONTAINER;
            SCardHelper.SCARD_RC rc = WriteBytes("mscp", "cmapfile", cmap);
            resetContainers();
            return rc;
        }

        /// <summary>Initialises a freshly installed applet: label, serial (from the CPLC), PIN.</summary>
        public SCardHelper.SCARD_RC InitializeApplet(string label, byte[] serial, string pin)
        {
            if (!appletInstalled)
                appletInstalled = SelectApplet();
            CheckInstalled();
            MemoryStream tlv = new MemoryStream();
            // Each entry is tag, one length byte, then the value, so each value must be under 256
            // bytes.
            Action<int, byte[]> add = delegate(int tag, byte[] v)
            {
                tlv.WriteByte((byte)tag);
                tlv.WriteByte((byte)v.Length);
                tlv.Write(v, 0, v.Length);
            };
            add(1, Encoding.UTF8.GetBytes(label ?? ""));
            add(2, serial ?? new byte[0]);
            add(3, Encoding.UTF8.GetBytes(pin ?? ""));
            // Tag 4 is the running program's name, or the library name when there is no entry
            // assembly. Tag 5 is the local time of the initialisation.
            add(4, Encoding.UTF8.GetBytes(System.Reflection.Assembly.GetEntryAssembly() != null ? System.Reflection.Assembly.GetEntryAssembly().GetName().Name : "GlobalPlatformLib"));
            add(5, Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            // The cache is cleared because initialisation may change the card's containers.
            resetContainers();
            return RC(SW(Send(0x80, 0x10, 0x00, 0x00, tlv.ToArray(), 0)));
        }

        #endregion

        #region card events

        /// <summary>
        /// Static and shared by all instances, so only one MDISCardEventHandler wait can run at a
        /// time. Zero means no context is open.
        /// </summary>
        private static IntPtr eventContext = IntPtr.Zero;
        /// <summary>
        /// One state per reader, followed last by the PnP notification pseudo-reader. Null means
        /// the list must be rebuilt on the next wait.
        /// </summary>
        private static SCardHelper.SCARD_READERSTATE[] eventStates;

        /// <summary>Blocks until a card is inserted or removed or the readers change; ends with
        /// EXTERNAL_TERMINATE when MDITerminateSCardEventHandler is called.</summary>
        public static ESCARD MDISCardEventHandler()
        {
            if (eventContext == IntPtr.Zero)
            {
                IntPtr ctx;
                if (SCardHelper.SCardEstablishContext(SCardHelper.SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out ctx) != 0)
                    return ESCARD.ERROR;
                eventContext = ctx;
                eventStates = null;
            }
            if (eventStates == null)
            {
                List<string> names = new List<string>();
                SCardHelper sch = null;
                uint len = 0;
                if (SCardHelper.SCardListReadersA(eventContext, null, null, ref len) == 0)
                {
                    byte[] buf = new byte[len];
                    if (SCardHelper.SCardListReadersA(eventContext, null, buf, ref len) == 0)
                        names = SCardHelper.MultiString(buf, len);
                }
                // This pseudo-reader makes the wait also return when a reader is added or removed.
                names.Add("\\\\?PnP?\\Notification");
                eventStates = new SCardHelper.SCARD_READERSTATE[names.Count];
                for (int i = 0; i < names.Count; i++)
                {
                    eventStates[i].szReader = names[i];
                    eventStates[i].rgbAtr = new byte[36];
                }
                // learn the present state first
                int rc0 = SCardHelper.SCardGetStatusChangeA(eventContext, 0, eventStates, (uint)eventStates.Length);
                if (rc0 == unchecked((int)SCardHelper.SCARD_RC.SCARD_E_CANCELLED))
                    return Terminated();
                for (int i = 0; i < eventStates.Length; i++)
                    eventStates[i].dwCurrentState = eventStates[i].dwEventState & ~SCardHelper.SCARD_STATE_CHANGED;
            }
        wait:
            int rc = SCardHelper.SCardGetStatusChangeA(eventContext, SCardHelper.INFINITE, eventStates, (uint)eventStates.Length);
            if (rc == unchecked((int)SCardHelper.SCARD_RC.SCARD_E_CANCELLED))
                return Terminated();
            if (rc != 0)
            {
                // After an error the reader list is rebuilt on the next call, but the context is
                // kept.
                eventStates = null;
                return ESCARD.ERROR;
            }
            ESCARD ev = ESCARD.READERS_CHANGED;
            // Leaves out the last entry, the PnP pseudo-reader. A reader counts as a card event
            // only when bit 0x20 of its state flips; the bit being set now gives CARD_INSERTED. If
            // several readers change, the last one decides.
            for (int i = 0; i < eventStates.Length - 1; i++)
            {
                uint now = eventStates[i].dwEventState, before = eventStates[i].dwCurrentState;
                if ((now & SCardHelper.SCARD_STATE_CHANGED) != 0 && (now & 0x20) != (before & 0x20))
                    ev = (now & 0x20) != 0 ? ESCARD.CARD_INSERTED : ESCARD.CARD_REMOVED;
                eventStates[i].dwCurrentState = now & ~SCardHelper.SCARD_STATE_CHANGED;
            }
            // A reader list change makes the next call rebuild the states. A card event found in
            // the same wait still wins over READERS_CHANGED.
            if ((eventStates[eventStates.Length - 1].dwEventState & SCardHelper.SCARD_STATE_CHANGED) != 0)
                eventStates = null;
            // only a program taking or letting go of a card (in use, exclusive): no card event, the
            // wait goes on
            else if (ev == ESCARD.READERS_CHANGED)
                goto wait;
            return ev;
        }

        private static ESCARD Terminated()
        {
            IntPtr ctx = eventContext;
            // The field is cleared before the context is released, so the next
            // MDISCardEventHandler call opens a new context and no later cancel reaches the
            // released one.
            eventContext = IntPtr.Zero;
            eventStates = null;
            if (ctx != IntPtr.Zero)
                SCardHelper.SCardReleaseContext(ctx);
            return ESCARD.EXTERNAL_TERMINATE;
        }

        /// <summary>Ends a waiting MDISCardEventHandler (SCardCancel).</summary>
        public static void MDITerminateSCardEventHandler()
        {
            // Copied to a local because the waiting thread may clear the field at any time.
            // SCardCancel makes that thread's wait return SCARD_E_CANCELLED, which ends in
            // Terminated. With no context open, nothing happens.
            IntPtr ctx = eventContext;
            if (ctx != IntPtr.Zero)
                SCardHelper.SCardCancel(ctx);
        }

        #endregion
    }
}
