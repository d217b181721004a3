using System;

namespace GlobalPlatformLib.PCSC
{
    /// <summary>A smart-card error with its PC/SC (or card module) return code.</summary>
    public class SCARDException : Exception
    {
        public int rc;

        public SCARDException(string message, int rc)
            : base(message + ": 0x" + rc.ToString("X8") + " " + ((SCardHelper.SCARD_RC)(uint)rc).ToString())
        {
            this.rc = rc;
        }

        /// <summary>The reader has no card, or it was removed.</summary>
        public bool NoCardInReader
        {
            get
            {
                return rc == unchecked((int)SCardHelper.SCARD_RC.SCARD_E_NO_SMARTCARD)
                    || rc == unchecked((int)SCardHelper.SCARD_RC.SCARD_W_REMOVED_CARD);
            }
        }
    }
}
