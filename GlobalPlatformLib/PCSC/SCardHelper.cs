/*
 * Wraps the Windows PC/SC API. The SCardHelper constructor opens one resource-manager context, and
 * MSCardListReaders uses it to list readers as Reader objects. Reader.GetSCard connects in shared
 * mode and builds an SCard, whose constructor reads the ATR and looks up the card's registered
 * name, which the provider-name lookups then use. SCard.Transmit exchanges APDUs over the protocol
 * negotiated at connect or reconnect, handling 61xx and 6Cxx status words itself. The context must
 * outlive every Reader and SCard built from it, since they call through its Context;
 * SCard.Destruct drops a card handle and SCardHelper.Destruct the context.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace GlobalPlatformLib.PCSC
{
    /// <summary>
    /// PC/SC (winscard) access: one resource manager context, its readers and the card in each.
    /// </summary>
    public class SCardHelper
    {
        /// <summary>
        /// Codes to compare with the int results of the imports below; callers cast with
        /// unchecked((int)...) because values from 0x80000000 up do not fit a positive int.
        /// </summary>
        public enum SCARD_RC : uint
        {
            OK = 0x00000000,
            SCARD_S_SUCCESS = 0x00000000,
            SCARD_F_INTERNAL_ERROR = 0x80100001,
            SCARD_E_CANCELLED = 0x80100002,
            SCARD_E_INVALID_HANDLE = 0x80100003,
            SCARD_E_INVALID_PARAMETER = 0x80100004,
            SCARD_E_NO_MEMORY = 0x80100006,
            SCARD_E_INSUFFICIENT_BUFFER = 0x80100008,
            SCARD_E_UNKNOWN_READER = 0x80100009,
            SCARD_E_TIMEOUT = 0x8010000A,
            SCARD_E_SHARING_VIOLATION = 0x8010000B,
            SCARD_E_NO_SMARTCARD = 0x8010000C,
            SCARD_E_UNKNOWN_CARD = 0x8010000D,
            SCARD_E_PROTO_MISMATCH = 0x8010000F,
            SCARD_E_NOT_READY = 0x80100010,
            SCARD_E_INVALID_VALUE = 0x80100011,
            SCARD_F_COMM_ERROR = 0x80100013,
            SCARD_E_READER_UNAVAILABLE = 0x80100017,
            SCARD_E_NO_SERVICE = 0x8010001D,
            SCARD_E_SERVICE_STOPPED = 0x8010001E,
            SCARD_E_UNEXPECTED = 0x8010001F,
            SCARD_E_FILE_NOT_FOUND = 0x80100024,
            SCARD_E_NO_ACCESS = 0x80100027,
            SCARD_E_WRITE_TOO_MANY = 0x80100028,
            SCARD_E_INVALID_CHV = 0x8010002A,
            SCARD_E_NO_READERS_AVAILABLE = 0x8010002E,
            SCARD_E_COMM_DATA_LOST = 0x8010002F,
            SCARD_E_NO_KEY_CONTAINER = 0x80100030,
            SCARD_W_UNSUPPORTED_CARD = 0x80100065,
            SCARD_W_UNRESPONSIVE_CARD = 0x80100066,
            SCARD_W_UNPOWERED_CARD = 0x80100067,
            SCARD_W_RESET_CARD = 0x80100068,
            SCARD_W_REMOVED_CARD = 0x80100069,
            SCARD_W_SECURITY_VIOLATION = 0x8010006A,
            SCARD_W_WRONG_CHV = 0x8010006B,
            SCARD_W_CHV_BLOCKED = 0x8010006C,
            SCARD_W_CARD_NOT_AUTHENTICATED = 0x8010006F,
            // The card module's own codes (customer bit set): its licence does not activate the
            // module for this card, or has expired.
            SOLBETEC_MODULE_NOT_ACTIVATED = 0xA0100001,
            SOLBETEC_MODULE_EXPECTED = 0xA0100002
        }

        /// <summary>
        /// Protocol control info for SCardTransmit; two uints make it 8 bytes, the value Transmit
        /// puts in cbPciLength.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct SCARD_IO_REQUEST
        {
            public uint dwProtocol;
            public uint cbPciLength;
        }

        /// <summary>
        /// Per-reader state record for SCardGetStatusChangeA; rgbAtr is marshalled as a fixed
        /// 36-byte array, the same ATR capacity the SCard constructor allocates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct SCARD_READERSTATE
        {
            public string szReader;
            public IntPtr pvUserData;
            public uint dwCurrentState;
            public uint dwEventState;
            public uint cbAtr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public byte[] rgbAtr;
        }

        internal const uint SCARD_SCOPE_USER = 0;
        internal const uint SCARD_SHARE_EXCLUSIVE = 1;
        internal const uint SCARD_SHARE_SHARED = 2;
        internal const uint SCARD_PROTOCOL_T0 = 1;
        internal const uint SCARD_PROTOCOL_T1 = 2;
        internal const uint SCARD_LEAVE_CARD = 0;
        internal const uint SCARD_STATE_CHANGED = 0x0002;
        internal const uint SCARD_PROVIDER_CSP = 2;
        internal const uint SCARD_PROVIDER_CARD_MODULE = 0x80000001;
        internal const uint INFINITE = 0xFFFFFFFF;

        [DllImport("winscard.dll")]
        internal static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);
        [DllImport("winscard.dll")]
        internal static extern int SCardReleaseContext(IntPtr hContext);
        [DllImport("winscard.dll")]
        internal static extern int SCardCancel(IntPtr hContext);
        /// <summary>
        /// MSCardListReaders calls this twice: first with a null buffer to learn the length, then
        /// with a buffer of that length that receives the names, each ended by a zero byte, with an
        /// extra zero closing the list.
        /// </summary>
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        internal static extern int SCardListReadersA(IntPtr hContext, string mszGroups, byte[] mszReaders, ref uint pcchReaders);
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        internal static extern int SCardConnectA(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);
        [DllImport("winscard.dll")]
        internal static extern int SCardReconnect(IntPtr hCard, uint dwShareMode, uint dwPreferredProtocols, uint dwInitialization, out uint pdwActiveProtocol);
        [DllImport("winscard.dll")]
        internal static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);
        [DllImport("winscard.dll")]
        internal static extern int SCardStatusA(IntPtr hCard, byte[] szReaderName, ref uint pcchReaderLen, out uint pdwState, out uint pdwProtocol, byte[] pbAtr, ref uint pcbAtrLen);
        [DllImport("winscard.dll")]
        internal static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, uint cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref uint pcbRecvLength);
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        internal static extern int SCardGetStatusChangeA(IntPtr hContext, uint dwTimeout, [In, Out] SCARD_READERSTATE[] rgReaderStates, uint cReaders);
        [DllImport("winscard.dll")]
        internal static extern int SCardListCardsA(IntPtr hContext, byte[] pbAtr, IntPtr rgquidInterfaces, uint cguidInterfaceCount, byte[] mszCards, ref uint pcchCards);
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        internal static extern int SCardGetCardTypeProviderNameA(IntPtr hContext, string szCardName, uint dwProviderId, byte[] szProvider, ref uint pcchProvider);

        [DllImport("cryptui.dll", CharSet = CharSet.Unicode)]
        internal static extern bool CryptUIDlgViewContext(uint dwContextType, IntPtr pvContext, IntPtr hwnd, string pwszTitle, uint dwFlags, IntPtr pvReserved);

        /// <summary>
        /// Zero until the constructor succeeds and again after Destruct; Reader and SCard read it
        /// through Context on every call, so they see zero once it is released.
        /// </summary>
        private IntPtr hContext = IntPtr.Zero;

        /// <summary>Opens a context to the smart-card resource manager.</summary>
        public SCardHelper()
        {
            // A non-zero result throws, so a constructed helper always holds a context, and the
            // exit hook below is registered only after that succeeds.
            Check(SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out hContext), "SCardEstablishContext");
            // The program's end releases the context and its cards before the next program connects.
            AppDomain.CurrentDomain.ProcessExit += delegate { Destruct(); };
        }

        /// <summary>
        /// Turns any non-zero PC/SC result into an SCARDException naming the failed call and
        /// carrying the code; zero returns without effect.
        /// </summary>
        internal static void Check(int rc, string call)
        {
            if (rc != 0)
                throw new SCARDException(call + " failed", rc);
        }

        /// <summary>
        /// Splits a zero-separated buffer into strings, reading no further than len or the buffer's
        /// end. Empty segments are skipped, so the closing double zero adds nothing: for bytes
        /// 'A',0,'B',0,0 with len 5 the result is A and B. Text after the last zero, with no
        /// terminator, is dropped.
        /// </summary>
        internal static List<string> MultiString(byte[] buf, uint len)
        {
            List<string> list = new List<string>();
            int start = 0;
            for (int i = 0; i < len && i < buf.Length; i++)
            {
                if (buf[i] != 0)
                    continue;
                if (i > start)
                    list.Add(Encoding.UTF8.GetString(buf, start, i - start));
                start = i + 1;
            }
            return list;
        }

        /// <summary>The readers known to the resource manager; none gives an empty list, an
        /// error null.</summary>
        public void MSCardListReaders(out List<Reader> readers)
        {
            readers = null;
            uint len = 0;
            // Sizing call: with a null buffer the API only writes the needed length into len.
            int rc = SCardListReadersA(hContext, null, null, ref len);
            if (rc == unchecked((int)SCARD_RC.SCARD_E_NO_READERS_AVAILABLE))
            {
                readers = new List<Reader>();
                return;
            }
            // Any other failure leaves readers null, which is how a caller tells an error from an
            // empty list.
            if (rc != 0)
                return;
            byte[] buf = new byte[len];
            rc = SCardListReadersA(hContext, null, buf, ref len);
            // The reader set can change between the two calls, so the no-readers code is checked
            // again here.
            if (rc == unchecked((int)SCARD_RC.SCARD_E_NO_READERS_AVAILABLE))
            {
                readers = new List<Reader>();
                return;
            }
            if (rc != 0)
                return;
            readers = new List<Reader>();
            // Each Reader keeps this helper, so its later connects use this context.
            foreach (string name in MultiString(buf, len))
                readers.Add(new Reader(this, name));
        }

        internal IntPtr Context
        {
            get { return hContext; }
        }

        public void Destruct()
        {
            // Guarded, then zeroed, so a second call, such as the ProcessExit hook after an
            // explicit Destruct, does not release the context twice.
            if (hContext != IntPtr.Zero)
                SCardReleaseContext(hContext);
            hContext = IntPtr.Zero;
        }

        /// <summary>Shows the certificate in the system's certificate dialog.</summary>
        public static void CryptUIDlgViewContext(X509Certificate2 cert, IntPtr hwnd, string title)
        {
            // CERT_STORE_CERTIFICATE_CONTEXT = 1
            CryptUIDlgViewContext(1, cert.Handle, hwnd, title, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Upper-case hex, two digits per byte, no separators; for example {0x3B, 0x0A} gives 3B0A,
        /// and null gives an empty string.
        /// </summary>
        public static string ToHex(byte[] data)
        {
            if (data == null)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        public class Reader
        {
            public string readerName;
            private SCardHelper helper;

            internal Reader(SCardHelper helper, string readerName)
            {
                this.helper = helper;
                this.readerName = readerName;
            }

            public override string ToString()
            {
                return readerName;
            }

            /// <summary>Connects to the card in this reader, shared.</summary>
            public SCard GetSCard()
            {
                // Each call opens a new handle and lets T=0 or T=1 be negotiated; the chosen
                // protocol is stored in the SCard for Transmit. A failure throws with the reader's
                // name in the message.
                IntPtr hCard;
                uint protocol;
                Check(SCardConnectA(helper.Context, readerName, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, out hCard, out protocol), "SCardConnect(" + readerName + ")");
                return new SCard(helper, this, hCard, protocol);
            }
        }

        public class SCard
        {
            public IntPtr hCardHandle;
            public byte[] atr;
            /// <summary>
            /// Empty until the constructor finds a name registered for the ATR; both provider
            /// lookups depend on it.
            /// </summary>
            public string cardName = "";
            public readonly Reader reader;
            private SCardHelper helper;
            private uint protocol;
            private MDIWrapper _mdiWrapper;
            // The card module whose applet this handle selected last; any SELECT by name clears it.
            internal object selectedBy;

            internal SCard(SCardHelper helper, Reader reader, IntPtr hCard, uint protocol)
            {
                this.helper = helper;
                this.reader = reader;
                this.hCardHandle = hCard;
                this.protocol = protocol;

                // SCardStatus fills up to 36 ATR bytes and sets atrLen to the real length, which
                // sizes atr; the reader name and state are read only because the call requires
                // them.
                uint nameLen = 256, state, proto, atrLen = 36;
                byte[] name = new byte[nameLen];
                byte[] atrBuf = new byte[atrLen];
                Check(SCardStatusA(hCard, name, ref nameLen, out state, out proto, atrBuf, ref atrLen), "SCardStatus");
                atr = new byte[atrLen];
                Array.Copy(atrBuf, atr, (int)atrLen);

                // Looks up the card names registered for this ATR with the same size-then-fill
                // pattern. Any failure or an empty result leaves cardName empty, and only the
                // first match is kept.
                uint len = 0;
                if (SCardListCardsA(helper.Context, atr, IntPtr.Zero, 0, null, ref len) == 0 && len > 0)
                {
                    byte[] buf = new byte[len];
                    if (SCardListCardsA(helper.Context, atr, IntPtr.Zero, 0, buf, ref len) == 0)
                    {
                        List<string> cards = MultiString(buf, len);
                        if (cards.Count > 0)
                            cardName = cards[0];
                    }
                }
            }

            public string atrString
            {
                get { return ToHex(atr); }
            }

            private string ProviderName(uint providerId)
            {
                // Two calls, size then fill; both throw on failure, so an unregistered card or
                // provider surfaces as an SCARDException.
                uint len = 0;
                Check(SCardGetCardTypeProviderNameA(helper.Context, cardName, providerId, null, ref len), "SCardGetCardTypeProviderName");
                byte[] buf = new byte[len];
                Check(SCardGetCardTypeProviderNameA(helper.Context, cardName, providerId, buf, ref len), "SCardGetCardTypeProviderName");
                List<string> l = MultiString(buf, len);
                return l.Count > 0 ? l[0] : "";
            }

            /// <summary>The card module registered for this card, "" if the card is not registered.</summary>
            public string cardModuleProviderName
            {
                get
                {
                    // With no registered card name there is nothing to look up, and a failed
                    // lookup also gives an empty string instead of throwing.
                    if (cardName.Length == 0)
                        return "";
                    try
                    {
                        return ProviderName(SCARD_PROVIDER_CARD_MODULE);
                    }
                    catch (SCARDException)
                    {
                        return "";
                    }
                }
            }

            /// <summary>The CSP registered for this card; throws if there is none.</summary>
            public string cspProviderName
            {
                get { return ProviderName(SCARD_PROVIDER_CSP); }
            }

            /// <summary>A card registered with this library's card module.</summary>
            public bool supportedCard
            {
                // Case-insensitive match against the module name that MDIWrapper reports.
                get { return string.Equals(cardModuleProviderName, MDIWrapper.CardModuleName, StringComparison.OrdinalIgnoreCase); }
            }

            /// <summary>The card answers a SELECT of its issuer security domain (the default application).</summary>
            public bool supportsGlobalPlatform
            {
                get
                {
                    try
                    {
                        // SELECT by name (INS A4, P1 04) with no AID and Le 00; success means the
                        // response ends in status 9000. Being a SELECT, it also clears selectedBy
                        // inside Transmit.
                        byte[] r = Transmit(new byte[] { 0x00, 0xA4, 0x04, 0x00, 0x00 });
                        return r.Length >= 2 && r[r.Length - 2] == 0x90 && r[r.Length - 1] == 0x00;
                    }
                    catch (SCARDException)
                    {
                        return false;
                    }
                }
            }

            public MDIWrapper mdiWrapper
            {
                get
                {
                    // Created on first access and reused for the life of this SCard.
                    if (_mdiWrapper == null)
                        _mdiWrapper = new MDIWrapper(this);
                    return _mdiWrapper;
                }
            }

            private void Reconnect(uint share)
            {
                // SCARD_LEAVE_CARD keeps the card from being reset across the share change; the
                // newly negotiated protocol replaces the field Transmit uses.
                Check(SCardReconnect(hCardHandle, share, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, SCARD_LEAVE_CARD, out protocol), "SCardReconnect");
            }

            public void ReconnectExclusive()
            {
                // Any failure, such as another connection still sharing the card, throws through
                // Check.
                Reconnect(SCARD_SHARE_EXCLUSIVE);
            }

            public void ReconnectShared()
            {
                Reconnect(SCARD_SHARE_SHARED);
            }

            /// <summary>Sends one command APDU and gives the response with its status word; a
            /// response of 61xx is fetched with GET RESPONSE, 6Cxx repeats the command with Le = xx.</summary>
            public byte[] Transmit(byte[] apdu)
            {
                // INS A4 with P1 04 is a SELECT by name, after which the module's applet may no
                // longer be the selected one, so the marker is dropped before sending.
                if (apdu.Length >= 4 && apdu[1] == 0xA4 && apdu[2] == 0x04)
                    selectedBy = null;
                SCARD_IO_REQUEST pci = new SCARD_IO_REQUEST();
                pci.dwProtocol = protocol;
                pci.cbPciLength = 8;
                // 65536 data bytes plus the two status-word bytes; len goes in as the capacity and
                // comes back as the length received.
                byte[] buf = new byte[65538];
                uint len = (uint)buf.Length;
                Check(SCardTransmit(hCardHandle, ref pci, apdu, (uint)apdu.Length, IntPtr.Zero, buf, ref len), "SCardTransmit");
                byte[] resp = new byte[len];
                Array.Copy(buf, resp, (int)len);
                // Wrong-length reply 6Cxx: the command is resent with its last byte, taken as Le,
                // set to xx. For example, 00 B0 00 00 00 answered by 6C 20 is resent as 00 B0 00
                // 00 20.
                if (len == 2 && resp[0] == 0x6C && apdu.Length >= 5)
                {
                    byte[] again = (byte[])apdu.Clone();
                    again[again.Length - 1] = resp[1];
                    return Transmit(again);
                }
                // 61xx means xx more bytes are waiting, so a GET RESPONSE in the command's class
                // fetches them. Its result, which may itself be chained, follows this response
                // with the 61xx removed: a reply of D1 61 10 followed by 16 bytes and 9000 gives
                // 17 data bytes and then 9000.
                if (len >= 2 && resp[len - 2] == 0x61)
                {
                    byte[] more = Transmit(new byte[] { apdu[0], 0xC0, 0x00, 0x00, resp[len - 1] });
                    byte[] all = new byte[len - 2 + more.Length];
                    Array.Copy(resp, all, (int)len - 2);
                    Array.Copy(more, 0, all, (int)len - 2, more.Length);
                    return all;
                }
                return resp;
            }

            public void Destruct()
            {
                // Disconnects without resetting the card, then zeroes the handle so later calls do
                // nothing; the helper's context is left open.
                if (hCardHandle != IntPtr.Zero)
                    SCardDisconnect(hCardHandle, SCARD_LEAVE_CARD);
                hCardHandle = IntPtr.Zero;
            }
        }
    }
}
