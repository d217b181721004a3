using System;
using System.IO;
using Solbetec;

namespace RenriLix
{
    /// <summary>
    /// The log of the agent and its scripts: one file, written by the Solbetec log classes.
    /// </summary>
    public class Log : LogDispatcher
    {
        public enum LogLevel
        {
            ERROR = 1,
            WARNING = 3,
            INFO = 4,
            DEBUG = 5,
            VERBOSE = 7
        }

        public string path;

        /// <summary>
        /// The path may be written with backslashes; they become this system's separator.
        /// </summary>
        public Log(string path)
        {
            this.path = path.Replace('\\', Path.DirectorySeparatorChar);
            logs.Add(new LogToFile(this.path));
        }

        // These pass relativeStackPosition 1, so the header names their caller, not this class;
        // the text is formatted only when arguments are given.
        public void send(string s, params object[] args)
        {
            send(Solbetec.Log.LogLevel.DEBUG, 1, args.Length > 0 ? string.Format(s, args) : s);
        }

        public void send(LogLevel logLevel, string s)
        {
            send((Solbetec.Log.LogLevel)logLevel, 1, s);
        }

        public void send(LogLevel logLevel, string s, params object[] args)
        {
            send((Solbetec.Log.LogLevel)logLevel, 1, args.Length > 0 ? string.Format(s, args) : s);
        }
    }
}
