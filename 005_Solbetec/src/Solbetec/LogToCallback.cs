using System;

namespace Solbetec
{
    public class LogToCallback : Log
    {
        
        public delegate void LogCallback(string logLine);
        private LogCallback callbackList;

        public LogToCallback()
        {
            
        }

        public LogToCallback(LogCallback callback)
        {
            callbackList += callback;
        }

        /// <summary>
        /// Adding and removing are locked on this; the delegate is read in __send without taking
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
            if (callbackList != null)
                callbackList(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
        }
    }
}
