using System.Diagnostics;
using System.Reflection;
using System.Text;
using System;
using System.Runtime.InteropServices;

namespace Solbetec
{
  public abstract class Log
  {
    [DllImport("kernel32.dll")]
    static extern uint GetCurrentThreadId();

    /// <summary>
    /// The available log levels are equal to the generic ones used in UNIX / POSIX
    /// </summary>
    public enum LogLevel : int
    {
      /// <summary>
      /// Used for runtime messages that indicate a terribly wrong state of system.
      /// </summary>
      ERROR = 1,
      /// <summary>
      /// Used for runtime messages that indicate a terribly wrong state of system.
      /// </summary>
      LOG_ERROR = 1,
      /// <summary>
      /// Used for runtime messages that indicate an unhandled exception occurred.
      /// </summary>
      EXCEPTION = 1,
      /// <summary>
      /// Used for runtime messages that indicate a runtime misbehavior which might
      /// have side-effects for the system.
      /// </summary>
      WARNING = 3,
      /// <summary>
      /// Used for runtime messages that indicate a runtime misbehavior which might
      /// have side-effects for the system.
      /// </summary>
      LOG_WARNING = 3,
      /// <summary>
      /// Messages with this priority indicate a general hint on system's behavior and can be
      /// used for debugging purposes.
      /// </summary>
      INFO = 4,
      /// <summary>
      /// Messages with this priority indicate a general hint on system's behavior and can be
      /// used for debugging purposes.
      /// </summary>
      LOG_INFO = 4,
      /// <summary>
      /// Mainly used for debugging and development tests. No log messages with priority DEBUG
      /// shoud never be in a release version of a program!
      /// </summary>
      DEBUG = 5,
      /// <summary>
      /// Mainly used for debugging and development tests. No log messages with priority DEBUG
      /// shoud never be in a release version of a program!
      /// </summary>
      LOG_DEBUG = 5,
      /// <summary>
      /// Messages with this priority hold very verbose that aren't important for finding bugs or
      /// checking for misbehavior.
      /// Can be used for trace level debugging, but should be used with care as this impacts
      /// performance and memory consumption!
      /// </summary>
      VERBOSE = 7,
      /// <summary>
      /// Messages with this priority hold very verbose that aren't important for finding bugs or
      /// checking for misbehavior.
      /// Can be used for trace level debugging, but should be used with care as this impacts
      /// performance and memory consumption!
      /// </summary>
      LOG_VERBOSE = 7
    }

    /// <summary>
    /// This enum defines which details should be used in the log output.
    /// </summary>
    public enum LogDetails : int
    {
      DATE = 1,

      TIME = 2,

      PID = 4,

      TID = 8,

      CLASS = 16,

      METHOD = 32,

      LOGLEVEL = 64,

      LOGLEVEL_INT = 128
    }

    /// <summary>
    /// A message is sent only when its level is at most this value. Lower numbers are more severe,
    /// so DEBUG (5) passes everything except VERBOSE.
    /// </summary>
    public LogLevel logLevel = LogLevel.DEBUG;

    public abstract void __send(Log.LogLevel logLevel, int relativeStackPosition, string s);

    protected uint logDetails = (uint) (LogDetails.DATE | LogDetails.TIME | LogDetails.PID | LogDetails.TID |
                                        LogDetails.CLASS | LogDetails.METHOD | LogDetails.LOGLEVEL_INT);

    private int defaultPadLen = 73;
    public int relativeIndent = 0;
    private bool useHRDateTime = true;
    /// <summary>
    /// A value of -1 means not yet computed. The first buildLogHeader call caches the frame depth
    /// and reuses it afterwards, so the call depth through LogDispatcher must stay constant.
    /// </summary>
    private int internalMethodsToSkip = -1;

    protected Log()
    {
    }

    public bool UseHRDateTime
    {
      get { return useHRDateTime; }
      set { useHRDateTime = value; }
    }

    protected string buildLogHeader(int relativeStackPosition, LogLevel logLevel)
    {
      StackTrace stackTrace = new StackTrace(true);
      StringBuilder logLine = new StringBuilder(256);

      if (internalMethodsToSkip < 0)
      {
        // skip all frames prior to the LogDispatcher.send method to get the correct stackframe
        StackFrame[] frames = stackTrace.GetFrames();
        int startStackPosition = frames.Length;
        // Scans from the outermost frame inward and stops at the outermost LogDispatcher frame;
        // the frame just outside it is the caller.
        while (startStackPosition-- > 0)
        {
          MethodBase method = frames[startStackPosition].GetMethod();
          if (method.ReflectedType.FullName == "Solbetec.LogDispatcher")
          {
            startStackPosition += 1;
            break;
          }
        }
        // If no LogDispatcher frame is found, the loop ends at -1, so at least frame 0 (this
        // method) is skipped.
        if (startStackPosition <= 0)
        {
          startStackPosition = 1; // skip at least frame 0 - hopefully
        }
        internalMethodsToSkip = startStackPosition;
      }

      // relativeStackPosition lets wrappers point at their own caller. Each extra wrapper level
      // needs a value one higher.
      StackFrame stackFrame = stackTrace.GetFrame(internalMethodsToSkip + relativeStackPosition);
      DateTime dateTime;
      if ((logDetails & (uint) LogDetails.DATE) > 0 || (logDetails & (uint) LogDetails.TIME) > 0)
      {
        if (useHRDateTime)
        {
          dateTime = HighResClock.Now;
        }
        else
        {
          dateTime = DateTime.Now;
        }
        if ((logDetails & (uint) LogDetails.DATE) > 0)
        {
          // Example: 2012.03.07 14:05:09.042 followed by <PID:TID:Class.Method:4>.
          logLine.AppendFormat("{0:#0000}.{1:#00}.{2:#00} ", dateTime.Year, dateTime.Month, dateTime.Day);
        }
        if ((logDetails & (uint) LogDetails.TIME) > 0)
        {
          logLine.AppendFormat("{0:#00}:{1:#00}:{2:#00}.{3:#000} ", dateTime.Hour, dateTime.Minute, dateTime.Second,
                               dateTime.Millisecond);
        }
      }

      bool addAngleBrackets = false;
      if ((logDetails & (uint) LogDetails.PID) > 0 ||
          (logDetails & (uint) LogDetails.TID) > 0 ||
          (logDetails & (uint) LogDetails.CLASS) > 0 ||
          (logDetails & (uint) LogDetails.METHOD) > 0 ||
          (logDetails & (uint) LogDetails.LOGLEVEL) > 0 ||
          (logDetails & (uint) LogDetails.LOGLEVEL_INT) > 0)
      {
        addAngleBrackets = true;
      }
      if (addAngleBrackets)
      {
        logLine.Append("<");
      }

      if ((logDetails & (uint) LogDetails.PID) > 0)
      {
        logLine.AppendFormat("{0:X4}", Process.GetCurrentProcess().Id);
      }
      if ((logDetails & (uint) LogDetails.TID) > 0)
      {
        logLine.AppendFormat(":{0:X4}", GetCurrentThreadId());
      }
      if ((logDetails & (uint) LogDetails.CLASS) > 0)
      {
        logLine.Append(":" + stackFrame.GetMethod().ReflectedType.Name);
      }
      if ((logDetails & (uint) LogDetails.METHOD) > 0)
      {
        // Trims the leading dot so that .ctor and .cctor print as ctor and cctor.
        logLine.Append("." + stackFrame.GetMethod().Name.TrimStart(".".ToCharArray()));
      }
      if ((logDetails & (uint) LogDetails.LOGLEVEL) > 0)
      {
        logLine.Append(":" + logLevel.ToString());
      }
      if ((logDetails & (uint) LogDetails.LOGLEVEL_INT) > 0)
      {
        logLine.Append(":" + ((uint) logLevel).ToString());
      }

      if (addAngleBrackets)
      {
        logLine.Append(">");
      }

      // Pads the header to 73 characters plus relativeIndent, so message text lines up in a
      // column. Headers that are already longer are left as they are.
      int padLen = defaultPadLen + this.relativeIndent;
      if (logLine.Length < padLen)
      {
        logLine.Append(new string(' ', padLen - logLine.Length));
      }

      // Newlines are removed only from the header, not from the message text.
      logLine.Replace("\n", "");

      return logLine.ToString();
    }

    /// <summary>
    /// Check if a character is printable in ASCII charset
    /// </summary>
    private static bool IsPrintableCharacter(char candidate)
    {
      // The range leaves out 127 (DEL). Bytes above 127 decode to '?' through ASCII and so print as
      // '?'.
      return ((candidate >= 32) && (candidate < 127));
    }

    /// <summary>
    /// Dumps a byte array to a formatted hex string
    /// </summary>
    public static string hexDump(byte[] buf, int len)
    {
      return hexDump(buf, 0, len);
    }

    /// <summary>
    /// Dumps a byte array to a formatted hex string
    /// </summary>
    public static string hexDump(byte[] buf, int offset, int len)
    {
      StringBuilder sb = new StringBuilder();

      // There is no bounds check: offset + len must not exceed buf.Length.
      for (int i = offset; i < offset + len; i++)
      {
        sb.Append(string.Format("{0:X2} ", buf[i]));
      }
      sb.Append("|");
      string s = Encoding.ASCII.GetString(buf, offset, len);
      foreach (char c in s)
      {
        if (IsPrintableCharacter(c))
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
