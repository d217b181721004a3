/*
 * Passes each formatted log line, made of the header and the message, to all registered callbacks.
 */
using System;

namespace Solbetec
{
    public class LogToCallback : Log
    {
        
        public delegate void LogCallback(string logLine);
        /// <summary>
        /// Multicast delegate holding every subscriber; null when there are none.
        /// </summary>
        private LogCallback callbackList;

        public LogToCallback()
        {
            
        }

        public LogToCallback(LogCallback callback)
        {
            callbackList += callback;
        }

        /// <summary>
        /// Adding and removing are locked on this; __send reads the delegate once, without taking
        /// the lock.
        /// </summary>
        public event LogCallback callback
        {
            add
            {
                lock (this)
                {
                    callbackList += value;
                }
            }
            remove
            {
                lock (this)
                {
                    callbackList -= value;
                }
            }
        }

        public override void __send(Log.LogLevel logLevel, int relativeStackPosition, string s)
        {
            // The local copy keeps a remove on another thread from nulling the delegate between
            // the check and the call. Exceptions thrown by a callback are not caught here.
            LogCallback callbacks = callbackList;
            if (callbacks != null)
                callbacks(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
        }
    }
}
