using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Solbetec
{
	/// <summary>
	/// Abstract basis for logger implementations
	/// </summary>
    public abstract class Log
    {
		[DllImport("kernel32.dll")]
		private static extern uint GetCurrentThreadId();

        /// <summary>
        /// Bit flags selecting header parts; combine them with | and pass the result as the uint
        /// logDetails constructor argument.
        /// </summary>
        public enum LogDetails { DATE=1, TIME=2, PID=4, TID=8, CLASS=16, METHOD=32, LOGLEVEL=64, LOGLEVEL_INT=128}

        /// <summary>
        /// 1 ERROR
        /// 3 WARNING
        /// 4 INFO
        /// 5 DEBUG
        /// 7 VERBOSE
        /// </summary>
        public enum LogLevel { ERROR=1, LOG_ERROR=1, EXCEPTION=1, WARNING=3, LOG_WARNING=3, INFO=4, LOG_INFO=4, DEBUG=5, LOG_DEBUG=5, VERBOSE=7, LOG_VERBOSE=7 };

        /// <summary>
        /// messages above this level are discarded
        /// </summary>
        public LogLevel logLevel = LogLevel.DEBUG;
        /// <summary>
        /// bitmask of which log detail flags are to be logged
        /// </summary>
        protected uint logDetails = (uint)( LogDetails.DATE | LogDetails.TIME | LogDetails.PID | LogDetails.TID ^ LogDetails.PID | LogDetails.CLASS | LogDetails.METHOD | LogDetails.LOGLEVEL_INT);

        /// <summary>
        /// Number of additional characters added to log output beyond the log details line
        /// </summary>
        public int relativeIndent;
        /// <summary>
        /// The header is space-padded to this width plus relativeIndent so message text starts in
        /// the same column.
        /// </summary>
        private int defaultPadLen = 73;

        /// <summary>
        /// Only read when DATE or TIME is set in logDetails.
        /// </summary>
        private bool useHRDateTime = true;
        public bool UseHRDateTime
        {
            get { return useHRDateTime; }
            set { useHRDateTime = value; }
        }

        /// <summary>
        /// Abstract implementation to be defined by the actual log implementation class.
        /// </summary>
        /// <param name="relativeStackPosition">The relative stack position to determine the calling class and method (usually zero)</param>
        /// <param name="logLevel">The loglevel of the message</param>
        /// <param name="s">The message</param>

        public abstract void __send(LogLevel logLevel, int relativeStackPosition, string s);

        /// <summary>
        /// constructs the default log message for implementations from the logDetails value.
        /// </summary>
        /// <param name="relativeStackPosition">The relative stack position for log method (usually zero)</param>
        /// <param name="logLevel">The loglevel of the message</param>
        /// <returns>The log detail string</returns>

        private int internalMethodsToSkip = -1;
        /// <summary>
        /// Builds "date time &lt;pid:tid:Class.Method:level&gt;" from the set flags, e.g.
        /// "&lt;04D2:1A2C:Form1.Load:5&gt;" for PID 1234 with the default mask.
        /// </summary>
        protected string buildLogHeader(int relativeStackPosition, LogLevel logLevel)
        {
            // The stack is captured on every call, so each logged message pays for a full stack
            // walk.
            StackTrace stackTrace = new StackTrace(true);
            StringBuilder sb = new StringBuilder(256);

            // The skip count is cached per Log instance on first use, so every later call must
            // reach here through the same nesting.
            if (internalMethodsToSkip < 0) // assume this call stack never changes during app runtime
            {
                StackFrame[] frames = stackTrace.GetFrames();
                int stackDepth = frames.Length;
                // Scans from the outermost frame inward and stops at the first LogDispatcher frame
                // found; one step further out is the code that called send.
                while(--stackDepth >= 0)
                {
                    MethodBase method = frames[stackDepth].GetMethod();
                    if(method.ReflectedType.FullName == "Solbetec.LogDispatcher") {
                        stackDepth++;
                        break;
                    }
                }
                // With no LogDispatcher frame on the stack the loop ends at -1; 1 then points at
                // this method's direct caller.
                if (stackDepth <= 0) stackDepth = 1;
                internalMethodsToSkip = stackDepth;
            }

            // relativeStackPosition moves further outward from the dispatcher's caller, e.g. 1
            // names the caller's caller.
            StackFrame stackFrame = stackTrace.GetFrame(internalMethodsToSkip + relativeStackPosition);

            DateTime dt; 
            if ((((logDetails & (uint)LogDetails.DATE) > 0u) || ((logDetails & (uint)LogDetails.TIME) > 0u)))
            {
                if (useHRDateTime)
                    dt = HighResClock.Now;
                else
                   dt = DateTime.Now;

                // Date prints as zero-padded year.month.day and time as
                // hour:minute:second.milliseconds, each followed by a space.
                if ((logDetails & (uint)LogDetails.DATE) > 0u)
                    sb.AppendFormat("{0:#0000}.{1:#00}.{2:#00} ", dt.Year, dt.Month, dt.Day);

                if ((logDetails & (uint)LogDetails.TIME) > 0u) 
                    sb.AppendFormat("{0:#00}:{1:#00}:{2:#00}.{3:#000} ", dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
            }

            // The default mask evaluates to 191 because ^ binds tighter than |, so PID and TID are
            // both set.
            bool addAngleBrackets = false;
            if ((((((logDetails & (uint)LogDetails.PID) > 0u)
                || ((logDetails & (uint)LogDetails.TID) > 0u)
                || ((logDetails & (uint)LogDetails.CLASS) > 0u)
                || ((logDetails & (uint)LogDetails.METHOD) > 0u)
                || ((logDetails & (uint)LogDetails.LOGLEVEL) > 0u))
                || ((logDetails & (uint)LogDetails.LOGLEVEL_INT) > 0u))))
            {
                addAngleBrackets = true;
            }

            if (addAngleBrackets) sb.Append("<");
            // PID and TID print as hex with at least four digits, e.g. PID 1234 gives 04D2; TID is
            // the native thread id, not the managed one.
            if ((logDetails & (uint)LogDetails.PID) > 0u) sb.AppendFormat("{0:X4}", System.Diagnostics.Process.GetCurrentProcess().Id);
            if ((logDetails & (uint)LogDetails.TID) > 0u) sb.AppendFormat(":{0:X4}", GetCurrentThreadId());
            if ((logDetails & (uint)LogDetails.CLASS) > 0u) sb.Append(":" + stackFrame.GetMethod().ReflectedType.Name);
            // Leading dots are trimmed so constructors show as "ctor" and "cctor".
            if ((logDetails & (uint)LogDetails.METHOD) > 0u) sb.Append("." + stackFrame.GetMethod().Name.TrimStart(".".ToCharArray()));
            // Several LogLevel names share a value, so which alias ToString returns is not fixed.
            if ((logDetails & (uint)LogDetails.LOGLEVEL) > 0u) sb.Append(":" + logLevel.ToString());
            if ((logDetails & (uint)LogDetails.LOGLEVEL_INT) > 0u) sb.Append(":" + ((Int32)logLevel).ToString());
            if (addAngleBrackets) sb.Append(">");

            // E.g. 73 plus relativeIndent 4 pads to 77 characters; longer headers are kept whole,
            // never cut.
            int padLen = this.defaultPadLen + this.relativeIndent;
            if (sb.Length < padLen)
            {
                sb.Append(new string(' ', padLen - sb.Length));
            }
            // Only the header loses newlines; the message is appended unchanged by each __send.
            sb.Replace("\n", "");

            return sb.ToString();
        }

        /// <summary>
        /// wraps a buffer into a hex output.
        /// </summary>

        private static bool IsPrintableCharacter(char candidate)
        {
            // Printable means a code from 32 to 127 inclusive; everything else is shown as '.'.
            if (candidate < ' ') return false;
            if (candidate > 127) return false;
            return true;
        }
        public static string hexDump(byte [] buf, int len)
        {
            return hexDump(buf, 0, len);
        }

        /// <summary>
        /// E.g. bytes 0x41 0x0A give "41 0A |A.|". offset and len must stay inside buf or indexing
        /// throws.
        /// </summary>
        public static string hexDump(byte [] buf, int offset, int len) 
        { 
            StringBuilder sb = new StringBuilder();
            for(int i = offset; i < offset+len; i++) {
                sb.Append(String.Format("{0:X2} ",buf[i]));
            }
            sb.Append("|");
            // ASCII decoding turns bytes above 0x7F into '?', which then prints as '?' rather than
            // '.'.
            string s = System.Text.Encoding.ASCII.GetString(buf, offset, len);
            foreach (char c in s) {
                if(IsPrintableCharacter(c)) {
                    sb.Append(c);
                } else {
                    sb.Append('.');
                }
            }
            sb.Append ("|");
            return sb.ToString().TrimEnd(' ');			
        }
    }

    //
    // displatches messages to all active logs
    //
    public class LogDispatcher
    {
        /// <summary>
        /// enable or disable logs. Associate(or not) enabled logs in the constructor of classes using 
        /// this dispatcher
        /// </summary>

        public ArrayList logs = new ArrayList();

        /// <summary>
        /// Send a message to all active logs using default log settings
        /// </summary>
        /// <param name="logLevel">The loglevel of the message</param>
        /// <param name="s">The message</param>
        public void send(Log.LogLevel logLevel, string s)
        {
            _send(logLevel, 0, s);
        }
        /// <summary>
        /// Send a message to all active logs using default log settings
        /// </summary>
        /// <param name="logLevel">The loglevel of the message</param>
        /// <param name="s">The message string with optional string.Format specifiers</param>
        /// <param name="args">The arguments for the message string</param>
        public void send(Log.LogLevel logLevel, string s, params object [] args)
        {
            // String.Format throws FormatException when s has braces without matching args; use
            // the plain overload for literal text.
            _send(logLevel, 0, String.Format(s, args));
        }
        /// <summary>
        /// Send a message to all active logs using default log settings with log level DEBUG
        /// </summary>
        /// <param name="s">The message</param>
        public void send(string s)
        {
            _send(Log.LogLevel.DEBUG, 0, s);
        }

        /// <summary>
        /// Send a message to all active logs using context information from the nth calling frame
        /// </summary>
        /// <param name="logLevel">The loglevel of the message</param>
        /// <param name="relativeStackPosition">The relative stack position to determine the calling class and method</param>
        /// <param name="s">The message</param>
        public void send(Log.LogLevel logLevel, int relativeStackPosition, string s)
        {
            _send(logLevel, relativeStackPosition, s);
        }

        /// <summary>
        /// Send a message to all active logs using context information from the nth calling frame
        /// </summary>
        /// <param name="logLevel">The loglevel of the message</param>
        /// <param name="relativeStackPosition">The relative stack position to determine the calling class and method</param>
        /// <param name="s">The message string with optional string.Format specifiers</param>
        /// <param name="args">The arguments for the message string</param>
        public void send(Log.LogLevel logLevel, int relativeStackPosition, string s, params object[] args)
        {
            _send(logLevel, relativeStackPosition, String.Format(s, args));
        }
        
        /// <summary>
        /// Send a message to all active logs using context information from the nth calling frame
        /// </summary>
        /// <param name="relativeStackPosition">The relative stack position to determine the calling class and method</param>
        /// <param name="s">The message</param>
        public void send(string s, int relativeStackPosition)
        {
            _send(Log.LogLevel.DEBUG, relativeStackPosition, s);
        }

        /// <summary>
        /// Always logged at ERROR; ex.ToString() adds exception type, message and stack trace. A
        /// null ex throws.
        /// </summary>
        public void send(Exception ex, string s, params object[] args)
        {
            _send(Log.LogLevel.ERROR, 0, String.Format(s, args) + ": " + ex.ToString());
        }

        /// <summary>
        /// iterates over all enabled logs and calls s__send
        /// </summary>
        /// <param name="relativeStackPosition">The relative stack position to determine the calling class and method</param>
        /// <param name="s">The message</param>

        private void _send(Log.LogLevel logLevel, int relativeStackPosition, string s)
        {
            // Every entry in logs must be a Log or the cast throws InvalidCastException; an
            // exception from one log's __send skips the logs after it.
            foreach (Log log in logs)
            {
                // Lower numbers are more severe: a log at DEBUG (5) accepts levels 1 to 5 and
                // drops VERBOSE (7).
                if (log.logLevel >= logLevel)
                {
                    log.__send(logLevel, relativeStackPosition, s);
                }
            }
        }

        /// <summary>
        /// Lets callers skip building costly messages; an empty logs list returns false.
        /// </summary>
        public bool wouldSend(Log.LogLevel logLevel)
        {
            foreach (Log log in logs)
            {
                if (log.logLevel >= logLevel)
                {
                    return true;
                }
            }
            return false;
        }
    }

	//
	// Logger for callback output
	//
    public class LogToCallback : Log
    {
        public delegate void LogCallback(string logLine);

        private LogCallback logCallback;

        public event LogCallback callback
        {
            add
            {
                // Lock-free subscribe: the combine is retried until no other thread replaced
                // logCallback between the read and the exchange.
                LogCallback oldHandler = this.logCallback;
                LogCallback assumedOldHandler;
                do
                {
                    assumedOldHandler = oldHandler;
                    LogCallback newHandler = (LogCallback)System.Delegate.Combine(assumedOldHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref this.logCallback, newHandler, assumedOldHandler);
                }
                while ((object)oldHandler != assumedOldHandler);
            }
            remove
            {
                // Same retry scheme for unsubscribe; removing a delegate that is not subscribed
                // leaves logCallback unchanged.
                LogCallback oldHandler = this.logCallback;
                LogCallback assumedOldHandler;
                do
                {
                    assumedOldHandler = oldHandler;
                    LogCallback newHandler = (LogCallback)System.Delegate.Remove(assumedOldHandler, value);
                    oldHandler = System.Threading.Interlocked.CompareExchange(ref this.logCallback, newHandler, assumedOldHandler);
                }
                while ((object)oldHandler != assumedOldHandler);
            }
        }


        public LogToCallback() {}
        public LogToCallback(LogCallback callback) {  this.callback += callback; }

        public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
        {
            // Copied to a local so a concurrent unsubscribe cannot null it between the check and
            // the call. Callback exceptions are not caught here.
            LogCallback callbacks = logCallback;
            if(callbacks != null)
            {
                callbacks(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
            }
        }
    }
    
    /// <summary>
    /// Logger for TextWriter
    /// </summary>
    public class LogToTextWriter : Log
    {
        private TextWriter textWriter;

        public LogToTextWriter(TextWriter textWriter)
        {
            // The synchronized wrapper serializes writes from several threads; a null writer
            // throws ArgumentNullException here.
            this.textWriter = TextWriter.Synchronized(textWriter); // wrap it into a thread safe writer
        }

        public LogToTextWriter(TextWriter textWriter, Log.LogLevel logLevel)
            : this(textWriter)
        {
            this.logLevel = logLevel;
        }

        public LogToTextWriter(TextWriter textWriter, Log.LogLevel logLevel, uint logDetails)
            : this(textWriter, logLevel)
        {
            this.logDetails = logDetails;
        }

        public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
        {
            // implement here actual log output. for relativeStackPosition/logDetails see comments above
            if (textWriter != null)
            {
                // Write failures are swallowed so logging never throws into the caller.
                try
                {
                    textWriter.WriteLine(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
                }
                catch { }

            }
        }
    }

	//
	// Logger for file output
	//
    public class LogToFile : Log
    {
        private string filename;
        private int maxLogFileHistory;
        private int maxLogFileSize;
        private Object lockObject = new object();

        /// <summary>
        /// Size and history of 0 disable rotation; both must be positive for it to run.
        /// </summary>
        public LogToFile(string filename)
        {
            this.maxLogFileHistory = 0;
            this.maxLogFileSize = 0;
            this.filename = filename;
        }

        public LogToFile(string filename, int maxLogFileSize, int maxLogFileHistory)
            : this(filename)
        {
            this.maxLogFileSize = maxLogFileSize;
            this.maxLogFileHistory = maxLogFileHistory;
        }

        public LogToFile(string filename, Log.LogLevel logLevel)
            : this(filename)
        {
            this.logLevel = logLevel;
        }

        public LogToFile(string filename, Log.LogLevel logLevel, int maxLogFileSize, int maxLogFileHistory)
            : this(filename, maxLogFileSize, maxLogFileHistory)
        {
            this.logLevel = logLevel;
        }

        public LogToFile(string filename, Log.LogLevel logLevel, uint logDetails)
            : this(filename, logLevel)
        {
            this.logDetails = logDetails;
        }

        public LogToFile(string filename, Log.LogLevel logLevel, uint logDetails, int maxLogFileSize, int maxLogFileHistory)
            : this(filename, maxLogFileSize, maxLogFileHistory)
        {
            this.logLevel = logLevel;
            this.logDetails = logDetails;
        }

        /// <summary>
        /// E.g. "C:\logs\app.log" with 3 gives "C:\logs\app03.log"; numbers below 10 get two
        /// digits.
        /// </summary>
        public string GetRotateFilename(int historyEntry)
        {
            return Path.Combine(Path.GetDirectoryName(filename),
                                String.Format("{0}{1:00}{2}",
                                Path.GetFileNameWithoutExtension(filename),
                                historyEntry, Path.GetExtension(filename)));
        }

        public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
        {
            // implement here actual log output. for relativeStackPosition/logDetails see comments above
            // if there is no logDetails override then buildLogHeader constructs the maximum available log line header
			if (filename != null)
			{
				try
				{
                    FileStream fileStream;
                    StreamWriter streamWriter;
                    // The lock covers the write and the rotation for this instance only; other
                    // instances or processes on the same file are not serialized.
                    lock (lockObject)
                    {
                        // Opened and closed per message so the file is not held between messages;
                        // FileShare.Read lets viewers read during the write.
                        fileStream = File.Open(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
                        streamWriter = new StreamWriter(fileStream);
                        try
                        {
                            streamWriter.WriteLine(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
                        }
                        finally
                        {
                            streamWriter.Close();
                        }
                        // file rotating if maxLogFileHistory is set

                        if (this.maxLogFileHistory > 0 && maxLogFileSize > 0)
                        {
                            // Size is checked after writing, so the file can exceed the limit by
                            // the last line before it rotates.
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);

                            if (fileInfo.Length > maxLogFileSize)
                            {
                                string oldFile = "";
                                string oldLogFile = "";

                                // Shifted from the highest number down so no history file is
                                // overwritten: with history 3, app03 is deleted, app02 becomes
                                // app03, app01 becomes app02. A move is skipped when its target
                                // exists, and failures are ignored.
                                for (int i = this.maxLogFileHistory; i > 0; i--)
                                {
                                    oldFile = this.GetRotateFilename(i);
                                    try
                                    {
                                        if (i == this.maxLogFileHistory)
                                        {
                                            if (File.Exists(oldFile))
                                                File.Delete(oldFile);
                                        }
                                        else
                                        {
                                            oldLogFile = this.GetRotateFilename(i + 1);
                                            if (!File.Exists(oldLogFile) && File.Exists(oldFile))
                                                File.Move(oldFile, oldLogFile);
                                        }
                                    }
                                    catch { }
                                }
                                // If the live file cannot be moved it keeps growing, and rotation
                                // is tried again after the next write.
                                try // move the old log file to the first history entry 
                                {
                                    oldLogFile = this.GetRotateFilename(1); // do not delete, no file will be created
                                    if (!File.Exists(oldLogFile))
                                        File.Move(filename, oldLogFile);
                                }
                                catch { }
                            }
                        }
                    }
				}
				catch
				{
				}
			}
		}

    }

    internal static class OS
    {
        public enum PlatformInfo
        {
            Unknown = 0,
            Win95,
            Win98,
            Win98SE,
            WinME,
            WinNT351,
            WinNT40,
            Win2K,
            WinXP,
            Win2K3,
            WinVista,
            Win2K8,
            Unix,
            WinCE,
            Win32S,
            Win7,
            Win2K8R2,
            Win8,
            Win2K12
        }

        #region VER_NT Define's
        const byte VER_NT_WORKSTATION = 1;
        const byte VER_NT_DOMAIN_CONTROLLER = 2;
        const byte VER_NT_SERVER = 3;
        const Int16 VER_SUITE_SMALLBUSINESS = 1;
        const Int16 VER_SUITE_ENTERPRISE = 2;
        const Int16 VER_SUITE_TERMINAL = 16;
        const Int16 VER_SUITE_DATACENTER = 128;
        const Int16 VER_SUITE_SINGLEUSERTS = 256;
        const Int16 VER_SUITE_PERSONAL = 512;
        const Int16 VER_SUITE_BLADE = 1024;
        #endregion

        /// <summary>
        /// Default ANSI marshaling makes szCSDVersion 128 bytes and the struct 156 bytes, matching
        /// the ANSI GetVersionEx the import binds to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct OSVERSIONINFOEX
        {
            public UInt32 dwOSVersionInfoSize;
            public UInt32 dwMajorVersion;
            public UInt32 dwMinorVersion;
            public UInt32 dwBuildNumber;
            public UInt32 dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;

            public Int16 wServicePackMajor;
            public Int16 wServicePackMinor;
            public Int16 wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        private static OSVERSIONINFOEX GetOSVersionInfoEx()
        {
            OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
            // The size must be set before the call or GetVersionEx rejects the structure.
            osVersionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OSVERSIONINFOEX));

            if (!GetVersionEx(ref osVersionInfo))
                throw new Exception("GetVersionEx failed: 0x" + Marshal.GetLastWin32Error().ToString("X"));
            return osVersionInfo;
        }

        public static string GetPlatformInfoString()
        {
            OperatingSystem os = Environment.OSVersion;
            return "PlatformID: " + os.Platform +
                " MajorVersion: " + os.Version.Major +
                " MinorVersion: " + os.Version.Minor;
        }
        public static string GetOSVersionInfoExString()
        {
            OSVERSIONINFOEX osVersionInfo = GetOSVersionInfoEx();
            // Fields are joined by ';' as major;minor;build;spMajor;spMinor;productType.
            return String.Format("{0};{1};{2};{3};{4};{5}", osVersionInfo.dwMajorVersion, osVersionInfo.dwMinorVersion, osVersionInfo.dwBuildNumber, osVersionInfo.wServicePackMajor, osVersionInfo.wServicePackMinor, osVersionInfo.wProductType);
        }


        /// <summary>
        /// Any version not listed below, including NT 6.3 and later, returns Unknown.
        /// </summary>
        public static PlatformInfo GetOperatingSystem()
        {
            OperatingSystem os = Environment.OSVersion;
            // Under Mono the Windows version is the one the Windows API stand-in reports.
            if (os.Platform == PlatformID.Unix)
            {
                OSVERSIONINFOEX reported = GetOSVersionInfoEx();
                os = new OperatingSystem(PlatformID.Win32NT, new Version((int)reported.dwMajorVersion, (int)reported.dwMinorVersion));
            }
            switch (os.Platform)
            {
                case PlatformID.Win32NT:
                    switch (os.Version.Major)
                    {
                        case 3: return PlatformInfo.WinNT351;
                        case 4: return PlatformInfo.WinNT40;
                        case 5:
                            switch (os.Version.Minor)
                            {
                                case 0: return PlatformInfo.Win2K;
                                case 1: return PlatformInfo.WinXP;
                                case 2: return PlatformInfo.Win2K3;
                            }
                            break;
                        case 6:
                            if (os.Version.Minor == 0)
                            {
                                OSVERSIONINFOEX osVersionInfo = GetOSVersionInfoEx();
                                // Client and server releases share version numbers here; only the
                                // product type separates workstation from server or domain
                                // controller.
                                if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                                    return PlatformInfo.WinVista;
                                return PlatformInfo.Win2K8;
                            }
                            else if (os.Version.Minor == 1)
                            {
                                OSVERSIONINFOEX osVersionInfo = GetOSVersionInfoEx();
                                if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                                    return PlatformInfo.Win7;
                                return PlatformInfo.Win2K8R2;
                            }
                            else if (os.Version.Minor == 2)
                            {
                                OSVERSIONINFOEX osVersionInfo = GetOSVersionInfoEx();
                                if (osVersionInfo.wProductType == VER_NT_WORKSTATION)
                                    return PlatformInfo.Win8;
                                return PlatformInfo.Win2K12;
                            }
                            break;
                    }
                    break;
                case PlatformID.Win32Windows:
                    switch (os.Version.Minor)
                    {
                        case 0: return PlatformInfo.Win95;
                        // Win98 and Win98SE share minor 10 and differ only by Revision.
                        case 10:
                            if (os.Version.Revision == 139818)
                                return PlatformInfo.Win98SE;
                            return PlatformInfo.Win98;
                        case 90: return PlatformInfo.WinME;
                    }
                    break;
                case PlatformID.Win32S:
                    return PlatformInfo.Win32S;
                case PlatformID.WinCE:
                    return PlatformInfo.WinCE;
                case PlatformID.Unix:
                    return PlatformInfo.Unix;
            }
            return PlatformInfo.Unknown;
        }
    }
}
