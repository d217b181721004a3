/*
 * Provides the abstract base for log sinks: each subclass implements __send to write a line,
 * usually prefixed with the header that buildLogHeader assembles from the bits set in logDetails.
 * A sink's logLevel is the most verbose level it accepts, and smaller numbers mean more severe
 * messages; LogDispatcher does the actual filtering. hexDump formats byte buffers for inclusion in
 * messages.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;


namespace Solbetec
{
    public abstract class Log
    {
        /// <summary>
        /// Several names share each value, so a level written by the LOGLEVEL flag may appear under
        /// either of its names.
        /// </summary>
        public enum LogLevel
        {
            ERROR = 1,
            LOG_ERROR = 1,
            EXCEPTION = 1,
            WARNING = 3,
            LOG_WARNING = 3,
            INFO = 4,
            LOG_INFO = 4,
            DEBUG = 5,
            LOG_DEBUG = 5,
            VERBOSE = 7,
            LOG_VERBOSE = 7
        }
    
        /// <summary>
        /// LogDispatcher drops messages whose number is above this; the default 5 drops VERBOSE
        /// (7).
        /// </summary>
        public LogLevel logLevel = LogLevel.DEBUG;
        
        /// <summary>
        /// Bit flags combined into logDetails to choose which header fields are written.
        /// </summary>
        public enum LogDetails
        {
            DATE = 1 << 0,
            TIME = 1 << 1,
            PID = 1 << 2,
            TID = 1 << 3,
            CLASS = 1 << 4,
            METHOD = 1 << 5,
            LOGLEVEL = 1 << 6,
            LOGLEVEL_INT = 1 << 7
        }

        /// <summary>
        /// The default includes every field except the level name, so the level shows as its
        /// number, e.g. :5 for DEBUG.
        /// </summary>
        protected uint logDetails = (uint)(LogDetails.DATE | LogDetails.TIME | LogDetails.PID | LogDetails.TID | LogDetails.CLASS | LogDetails.METHOD | LogDetails.LOGLEVEL_INT);

        /// <summary>
        /// Headers shorter than this plus relativeIndent are padded with spaces so message text
        /// lines up; longer headers are kept whole.
        /// </summary>
        private int defaultPadLen = 73;

        public int relativeIndent = 0;


        #region native windows methods. Not Portable!
        [DllImport("kernel32.dll")]
        private static extern  UInt32 GetCurrentThreadId();
        #endregion

        /// <summary>
        /// relativeStackPosition moves the frame reported as Class.Method further up the stack,
        /// where 0 is the code that called LogDispatcher.
        /// </summary>
        public abstract void __send(Log.LogLevel logLevel, int relativeStackPosition, string s);

        private bool useHRDateTime = true;

        public bool UseHRDateTime
        {
            get { return useHRDateTime; }
            set { useHRDateTime = value; }
        }

        // Determines when we should stop searching for our internal methods
        // in the call stack.  It is initialized to -1 to indicate
        // that we haven't checked for them yet.  Once we determine where
        // the call stack really starts, it'll be set to a constant value.
        int internalMethodsToSkip = -1;

        /// <summary>
        /// The skip count is found once per Log instance by scanning from the outermost frame
        /// inward to the first LogDispatcher frame, then taking the frame just outside it. Example:
        /// 0 buildLogHeader, 1 __send, 2 LogDispatcher._send, 3 LogDispatcher.send, 4 caller; the
        /// scan stops at 3, so 4 is cached and the caller's name is logged. The cached value
        /// assumes every later call arrives here through the same depth.
        /// </summary>
        protected string buildLogHeader(int relativeStackPosition, LogLevel logLevel)
        {
            StackTrace st = new StackTrace(true);

            StringBuilder logheader = new StringBuilder(256);


            if (internalMethodsToSkip < 0)
            {
                StackFrame[] frames = st.GetFrames();
                int curStackPos = frames.Length;

                while (--curStackPos >= 0)
                {
                    MethodBase mb = frames[curStackPos].GetMethod();
                    if (mb.ReflectedType.FullName == "Solbetec.LogDispatcher")
                    {
                        curStackPos++;
                        break;
                    }
                }

                // With no LogDispatcher frame the loop ends at -1, and frame 1, the direct caller
                // of this method, is used instead.
                if (curStackPos <= 0)
                {
                    curStackPos = 1;
                }
                internalMethodsToSkip = curStackPos;
            }

            StackFrame sf = st.GetFrame(internalMethodsToSkip + relativeStackPosition);
            // Create date and time stamp
            if (((logDetails & (uint)LogDetails.DATE) > 0) || ((logDetails & (uint)LogDetails.TIME) > 0))
            {
                DateTime dateTime;
                if (useHRDateTime)
                    dateTime = HighResClock.Now;
                else
                    dateTime = DateTime.Now;

                if ((logDetails & (uint)LogDetails.DATE) > 0)
                    logheader.AppendFormat("{0:#0000}.{1:#00}.{2:#00} ", dateTime.Year, dateTime.Month, dateTime.Day);
                if ((logDetails & (uint)LogDetails.TIME) > 0)
                    logheader.AppendFormat("{0:#00}:{1:#00}:{2:#00}.{3:#000} ", dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
            }
            // Create process-, thread id and Class:Method info
            bool addAngleBrackets = false;
            // Angle brackets are written only when at least one bracketed field is on.
            if (((logDetails & (uint)LogDetails.PID) > 0) || ((logDetails & (uint)LogDetails.TID) > 0) || ((logDetails & (uint)LogDetails.CLASS) > 0) || ((logDetails & (uint)LogDetails.METHOD) > 0)
                || ((logDetails & (uint)LogDetails.LOGLEVEL) > 0) || ((logDetails & (uint)LogDetails.LOGLEVEL_INT) > 0))
                addAngleBrackets = true;
            if (addAngleBrackets)
                logheader.Append("<");

            // Only PID has no leading colon, so with PID off the bracket opens as "<:".
            if ((logDetails & (uint)LogDetails.PID) > 0)
                logheader.AppendFormat("{0:X4}", Process.GetCurrentProcess().Id);

            // The id comes from the native call, so it is the operating-system thread id, written
            // as at least four hex digits.
            if ((logDetails & (uint)LogDetails.TID) > 0)
                logheader.AppendFormat(":{0:X4}", GetCurrentThreadId());

            if ((logDetails & (uint)LogDetails.CLASS) > 0)
                logheader.Append(":" + sf.GetMethod().ReflectedType.Name);
            
            // Trimming leading dots turns a constructor's .ctor into ctor.
            if ((logDetails & (uint)LogDetails.METHOD) > 0)
                logheader.Append("." + sf.GetMethod().Name.TrimStart(".".ToCharArray()));

            if ((logDetails & (uint)LogDetails.LOGLEVEL) > 0)
                logheader.Append(":" + logLevel.ToString());

            if ((logDetails & (uint)LogDetails.LOGLEVEL_INT) > 0)
                logheader.Append(":" + ((uint)logLevel).ToString());
            
            if (addAngleBrackets)
                logheader.Append(">");
            // padd it accordingly
            int padLen = this.defaultPadLen + this.relativeIndent;
            if (logheader.Length < padLen)
                logheader.Append(new string(' ', padLen - logheader.Length));
            
            logheader.Replace("\n", "");

            return logheader.ToString();
        }

        /// <summary>
        /// Printable means ASCII codes 32 to 126.
        /// </summary>
        private static bool IsPrintableCharacter(char candidate)
        {
            return (((candidate >= 32) && (candidate < 127)));
        }

        public static string hexDump(byte[] buf, int len)
        {
            return hexDump(buf, 0, len);
        }

        /// <summary>
        /// Writes each byte as two hex digits and a space, then the bytes as text between bars,
        /// e.g. {0x41, 0x0A} gives "41 0A |A.|". Bytes above 127 decode through Encoding.ASCII as
        /// '?', which counts as printable and so shows as '?'. A zero length gives "||".
        /// </summary>
        public static string hexDump(byte[] buf, int offset, int len)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = offset; i < (offset + len); i++)
            {
                sb.Append(string.Format("{0:X2} ", buf[i]));
            }
            sb.Append("|");

            string s = Encoding.ASCII.GetString(buf, offset, len);
            foreach (char c in s)
            {
                if (Log.IsPrintableCharacter(c))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append('.');
                }
            }

            sb.Append("|");

            return sb.ToString().TrimEnd(' ');
        }


    }
}
