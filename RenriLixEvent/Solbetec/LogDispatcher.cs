/*
 * Sends each message to every Log in the logs list whose level admits it, running string.Format
 * first when arguments are passed. All overloads end in _send; those without a level use DEBUG,
 * and the Exception overload uses ERROR and appends the exception text.
 */
using System;
using System.Collections;

namespace Solbetec
{
    public class LogDispatcher
    {
        /// <summary>
        /// Enumerated on every send, and changing an ArrayList during enumeration makes the
        /// enumeration throw.
        /// </summary>
        public ArrayList logs = new ArrayList();


        public void send(Log.LogLevel logLevel, string s)
        {
            _send(logLevel, 0, s);
        }

        public void send(Log.LogLevel logLevel, string s, params object[] args)
        {
            _send(logLevel, 0, string.Format(s, args));
        }

        public void send(string s)
        {
            _send(Log.LogLevel.DEBUG, 0, s);
        }

        public void send(Log.LogLevel logLevel, int relativeStackPosition, string s)
        {
            _send(logLevel, relativeStackPosition, s);
        }

        public void send(Log.LogLevel logLevel, int relativeStackPosition, string s, params object[] args)
        {
            _send(logLevel, relativeStackPosition, string.Format(s, args));
        }

        public void send(string s, int relativeStackPosition)
        {
            _send(Log.LogLevel.DEBUG, relativeStackPosition, s);
        }
        

        public void send(Exception ex, string s, params object[] args)
        {
            _send(Log.LogLevel.ERROR, 0, string.Format(s, args) + ": " + ex.ToString());
        }
        
        private void _send(Log.LogLevel logLevel, int relativeStackPosition, string s)
        {
            foreach (Log log in logs)
            {
                // A sink passes messages at or below its own number: a DEBUG (5) sink takes ERROR
                // (1) but not VERBOSE (7).
                if ((uint)log.logLevel >= (uint)logLevel)
                {
                    log.__send(logLevel, relativeStackPosition, s);
                }
            }
        }

        /// <summary>
        /// Lets callers skip building a costly message when no sink would accept its level; returns
        /// false when logs is empty.
        /// </summary>
        public bool wouldSend(Log.LogLevel logLevel)
        {
            foreach (Log log in logs)
            {
                if ((uint)log.logLevel >= (uint)logLevel)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
