using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GlobalPlatformLib.PCSC;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace GP
{
    /// <summary>
    /// GlobalPlatform card management through the card's issuer security domain (ISD). The
    /// constructor selects the ISD and opens an SCP02 secure channel with C-MAC (option i=55:
    /// the MAC covers the command with CLA 84 and Lc counting the MAC; each following command
    /// chains on the previous C-MAC, encrypted with the first half of the C-MAC session key).
    /// Every command after that is sent with a C-MAC. A status word other than 9000 is thrown as
    /// an SCARDException whose rc is the status word.
    /// </summary>
    public class GlobalPlatform
    {
        public class IssuerSecurityDomain
        {
            public byte[] aid;
            public byte lifeCycleState;
            public byte privileges;

            public string lifeCycleStateString()
            {
                switch (lifeCycleState)
                {
                    case 0x01: return "OP_READY";
                    case 0x07: return "INITIALIZED";
                    case 0x0F: return "SECURED";
                    case 0x7F: return "CARD_LOCKED";
                    case 0xFF: return "TERMINATED";
                }
                return lifeCycleState.ToString("X2");
            }
        }

        public class Application
        {
            public byte[] aid;
            public byte lifeCycleState;
            public byte privileges;

            public string lifeCycleStateString()
            {
                switch (lifeCycleState)
                {
                    case 0x03: return "INSTALLED";
                    case 0x07: return "SELECTABLE";
                    case 0x0F: return "PERSONALIZED";
                }
                return (lifeCycleState & 0x80) != 0 ? "LOCKED" : lifeCycleState.ToString("X2");
            }
        }

        public class ExecutableLoadFile
        {
            public byte[] aid;
            public byte lifeCycleState;
            public byte privileges;

            public string lifeCycleStateString()
            {
                return lifeCycleState == 0x01 ? "LOADED" : lifeCycleState.ToString("X2");
            }
        }

        // The load file components in the order they are sent (Descriptor and Debug stay off the card).
        private static readonly string[] components = {"Header", "Directory", "Import", "Applet", "Class",
            "Method", "StaticField", "Export", "ConstantPool", "RefLocation"};

        private static readonly string[] privilegeNames = {"SecurityDomain", "DAPVerification",
            "DelegatedManagement", "CardLock", "CardTerminate", "DefaultSelected", "CVMManagement",
            "MandatedDAPVerification"};

        private const int loadBlockSize = 0xEF;

        private IntPtr hCard;
        private uint protocol;
        private byte[] sessionEnc;
        private byte[] sessionMac;
        private byte[] sessionDek;
        private byte[] lastMac;

        public GlobalPlatform(IntPtr hCard, byte[] enc, byte[] mac, byte[] kek)
        {
            this.hCard = hCard;
            uint nameLen = 256, state, atrLen = 36;
            SCardHelper.Check(SCardHelper.SCardStatusA(hCard, new byte[nameLen], ref nameLen, out state, out protocol, new byte[atrLen], ref atrLen), "SCardStatus");

            send(0x00, 0xA4, 0x04, 0x00, new byte[0], true, "SELECT of the issuer security domain");

            byte[] hostChallenge = new byte[8];
            new RNGCryptoServiceProvider().GetBytes(hostChallenge);
            // key diversification data (10), key version, SCP identifier (02), sequence counter (2),
            // card challenge (6), card cryptogram (8); the card checks the host's keys at EXTERNAL AUTHENTICATE.
            byte[] r = send(0x80, 0x50, 0x00, 0x00, hostChallenge, true, "INITIALIZE UPDATE");
            byte[] sequence = sub(r, 12, 2);
            byte[] cardChallenge = sub(r, 14, 6);
            sessionEnc = deriveKey(enc, 0x01, 0x82, sequence);
            sessionMac = deriveKey(mac, 0x01, 0x01, sequence);
            sessionDek = deriveKey(kek, 0x01, 0x81, sequence); // for key transport (PUT KEY), which no job sends

            byte[] hostCryptogram = fullMac(sessionEnc, concat(sequence, cardChallenge, hostChallenge));
            lastMac = new byte[8];
            send(0x80, 0x82, 0x01, 0x00, hostCryptogram, false, "EXTERNAL AUTHENTICATE");
        }

        public CPLC getCPLC()
        {
            byte[] r = send(0x80, 0xCA, 0x9F, 0x7F, new byte[0], true, "GET DATA (CPLC)");
            // 9F 7F 2A, then the CPLC: the IC serial number is at bytes 12 to 15.
            CPLC cplc = new CPLC();
            cplc.serial = sub(r, 3 + 12, 4);
            return cplc;
        }

        public List<IssuerSecurityDomain> listIssuerSecurityDomains()
        {
            List<IssuerSecurityDomain> list = new List<IssuerSecurityDomain>();
            foreach (byte[] e in getStatus(0x80))
                list.Add(new IssuerSecurityDomain { aid = sub(e, 0, e.Length - 2), lifeCycleState = e[e.Length - 2], privileges = e[e.Length - 1] });
            return list;
        }

        public List<Application> listApplicationsAndSecurityDomains()
        {
            List<Application> list = new List<Application>();
            foreach (byte[] e in getStatus(0x40))
                list.Add(new Application { aid = sub(e, 0, e.Length - 2), lifeCycleState = e[e.Length - 2], privileges = e[e.Length - 1] });
            return list;
        }

        public List<ExecutableLoadFile> listExecutableLoadFiles()
        {
            List<ExecutableLoadFile> list = new List<ExecutableLoadFile>();
            foreach (byte[] e in getStatus(0x20))
                list.Add(new ExecutableLoadFile { aid = sub(e, 0, e.Length - 2), lifeCycleState = e[e.Length - 2], privileges = e[e.Length - 1] });
            return list;
        }

        public void deleteAID(byte[] aid, bool related)
        {
            send(0x80, 0xE4, 0x00, (byte)(related ? 0x80 : 0x00), concat(new byte[] {0x4F, (byte)aid.Length}, aid), true, "DELETE");
        }

        /// <summary>
        /// INSTALL [for load] of the package whose components are in packageDir, then its
        /// load file in LOAD blocks.
        /// </summary>
        public void load(string packageDir)
        {
            byte[] package = packageAID(packageDir);
            MemoryStream loadFile = new MemoryStream();
            foreach (string component in components)
            {
                string file = Path.Combine(packageDir, component + ".cap");
                if (File.Exists(file))
                {
                    byte[] b = File.ReadAllBytes(file);
                    loadFile.Write(b, 0, b.Length);
                }
            }
            byte[] data = concat(new byte[] {0xC4}, berLength((int)loadFile.Length), loadFile.ToArray());

            send(0x80, 0xE6, 0x02, 0x00, concat(lv(package), new byte[] {0x00, 0x00, 0x00, 0x00}), true, "INSTALL [for load]");
            for (int offset = 0, block = 0; offset < data.Length; offset += loadBlockSize, block++)
            {
                int n = Math.Min(loadBlockSize, data.Length - offset);
                bool last = offset + n == data.Length;
                send(0x80, 0xE8, (byte)(last ? 0x80 : 0x00), (byte)block, sub(data, offset, n), true, "LOAD");
            }
        }

        /// <summary>
        /// Loads the package, then installs and makes selectable each applet its Applet
        /// component names, with the applet's class AID as instance AID.
        /// </summary>
        public void install(string packageDir)
        {
            load(packageDir);
            byte[] package = packageAID(packageDir);
            string appletFile = Path.Combine(packageDir, "Applet.cap");
            if (!File.Exists(appletFile))
                return;
            // Applet component: tag, size (2), count, then per applet: AID length, AID, install method offset (2).
            byte[] applets = File.ReadAllBytes(appletFile);
            for (int i = 0, pos = 4; i < applets[3]; i++)
            {
                byte[] aid = sub(applets, pos + 1, applets[pos]);
                pos += 1 + applets[pos] + 2;
                send(0x80, 0xE6, 0x0C, 0x00, concat(lv(package), lv(aid), lv(aid), new byte[] {0x01, 0x00, 0x02, 0xC9, 0x00, 0x00}), true, "INSTALL [for install and make selectable]");
            }
        }

        public void initMUSCLEApplet()
        {
            throw new NotImplementedException("Initialising a MUSCLE applet is not implemented (no control reaches it).");
        }

        public void pkcs15Init()
        {
            throw new NotImplementedException("PKCS #15 initialisation is not implemented (no control reaches it).");
        }

        public static string privilegesToString(int privileges)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 8; i++)
            {
                if ((privileges & (0x80 >> i)) != 0)
                    sb.Append(sb.Length == 0 ? "" : ", ").Append(privilegeNames[i]);
            }
            return sb.Length == 0 ? "-" : sb.ToString();
        }

        /// <summary>
        /// GET STATUS in the GP 2.1.1 format (AID length, AID, life cycle state, privileges),
        /// asking for the next entries while the card answers 6310; 6A88 means none.
        /// </summary>
        private List<byte[]> getStatus(byte p1)
        {
            List<byte[]> entries = new List<byte[]>();
            byte p2 = 0x00;
            while (true)
            {
                int sw;
                byte[] r = transmit(0x80, 0xF2, p1, p2, new byte[] {0x4F, 0x00}, true, out sw);
                if (sw == 0x6A88)
                    break;
                if (sw != 0x9000 && sw != 0x6310)
                    throw new SCARDException("GET STATUS failed (status word " + sw.ToString("X4") + ")", sw);
                for (int pos = 0; pos < r.Length; pos += r[pos] + 3)
                    entries.Add(sub(r, pos + 1, r[pos] + 2));
                if (sw == 0x9000)
                    break;
                p2 = 0x01;
            }
            return entries;
        }

        private byte[] send(byte cla, byte ins, byte p1, byte p2, byte[] data, bool le, string what)
        {
            int sw;
            byte[] r = transmit(cla, ins, p1, p2, data, le, out sw);
            if (sw != 0x9000)
                throw new SCARDException(what + " failed (status word " + sw.ToString("X4") + ")", sw);
            return r;
        }

        /// <summary>
        /// Sends one command, with a C-MAC once the secure channel is being opened (lastMac set),
        /// and returns the response data and the status word.
        /// </summary>
        private byte[] transmit(byte cla, byte ins, byte p1, byte p2, byte[] data, bool le, out int sw)
        {
            byte[] apdu;
            if (lastMac == null)
            {
                apdu = concat(new byte[] {cla, ins, p1, p2}, data.Length > 0 ? lv(data) : new byte[0]);
            }
            else
            {
                byte[] icv = lastMac;
                if (ins != 0x82)
                {
                    DesEngine des = new DesEngine();
                    des.Init(true, new KeyParameter(sessionMac, 0, 8));
                    icv = new byte[8];
                    des.ProcessBlock(lastMac, 0, icv, 0);
                }
                byte[] macInput = concat(new byte[] {(byte)(cla | 0x04), ins, p1, p2, (byte)(data.Length + 8)}, data);
                ISO9797Alg3Mac retailMac = new ISO9797Alg3Mac(new DesEngine(), new ISO7816d4Padding());
                retailMac.Init(new ParametersWithIV(new KeyParameter(sessionMac), icv));
                retailMac.BlockUpdate(macInput, 0, macInput.Length);
                lastMac = new byte[8];
                retailMac.DoFinal(lastMac, 0);
                apdu = concat(macInput, lastMac);
            }
            if (le)
                apdu = concat(apdu, new byte[] {0x00});
            byte[] r = transmit(apdu);
            sw = (r[r.Length - 2] << 8) | r[r.Length - 1];
            return sub(r, 0, r.Length - 2);
        }

        /// <summary>One APDU through PC/SC; a 61xx answer (T=0) is fetched with GET RESPONSE.</summary>
        private byte[] transmit(byte[] apdu)
        {
            SCardHelper.SCARD_IO_REQUEST pci = new SCardHelper.SCARD_IO_REQUEST();
            pci.dwProtocol = protocol;
            pci.cbPciLength = 8;
            byte[] r = new byte[258];
            uint len = (uint)r.Length;
            SCardHelper.Check(SCardHelper.SCardTransmit(hCard, ref pci, apdu, (uint)apdu.Length, IntPtr.Zero, r, ref len), "SCardTransmit");
            if (len == 2 && r[0] == 0x61)
                return transmit(new byte[] {0x00, 0xC0, 0x00, 0x00, r[1]});
            return sub(r, 0, (int)len);
        }

        private static byte[] packageAID(string packageDir)
        {
            byte[] header = File.ReadAllBytes(Path.Combine(packageDir, "Header.cap"));
            return sub(header, 13, header[12]);
        }

        // SCP02 session key: 3DES-CBC (zero IV) of the constant, the sequence counter and 12 zero bytes.
        private static byte[] deriveKey(byte[] key, byte c1, byte c2, byte[] sequence)
        {
            byte[] data = new byte[16];
            data[0] = c1;
            data[1] = c2;
            Array.Copy(sequence, 0, data, 2, 2);
            CbcBlockCipher cbc = new CbcBlockCipher(new DesEdeEngine());
            cbc.Init(true, new KeyParameter(key));
            byte[] r = new byte[16];
            cbc.ProcessBlock(data, 0, r, 0);
            cbc.ProcessBlock(data, 8, r, 8);
            return r;
        }

        // Full 3DES CBC MAC with ISO 9797-1 method 2 padding and a zero IV (the cryptograms).
        private static byte[] fullMac(byte[] key, byte[] data)
        {
            CbcBlockCipherMac m = new CbcBlockCipherMac(new DesEdeEngine(), 64, new ISO7816d4Padding());
            m.Init(new KeyParameter(key));
            m.BlockUpdate(data, 0, data.Length);
            byte[] r = new byte[8];
            m.DoFinal(r, 0);
            return r;
        }

        private static byte[] berLength(int n)
        {
            if (n < 0x80)
                return new byte[] {(byte)n};
            if (n < 0x100)
                return new byte[] {0x81, (byte)n};
            return new byte[] {0x82, (byte)(n >> 8), (byte)n};
        }

        private static byte[] lv(byte[] b)
        {
            return concat(new byte[] {(byte)b.Length}, b);
        }

        private static byte[] sub(byte[] b, int offset, int length)
        {
            byte[] r = new byte[length];
            Array.Copy(b, offset, r, 0, length);
            return r;
        }

        private static byte[] concat(params byte[][] parts)
        {
            MemoryStream ms = new MemoryStream();
            foreach (byte[] p in parts)
                ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }
    }
}
