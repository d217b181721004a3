using System;
using System.Runtime.CompilerServices;

namespace Solbetec
{
	/// <summary>
	/// A simple Logger witch writes to a callback.
	/// Example:
	///public static void LogCallback(string logLine)
	///{
	///    logFunction(logLine);
	///}
	///LogToCallback logToCallback = new LogToCallback(new LogToCallback.LogCallback(LogCallback));
	///ld.logs.Add(logToCallback);
	/// </summary>
	public class LogToCallback : Log
	{
		public delegate void LogCallback(string logLine);
		private LogCallback logCallback; 
		/// <summary>
		/// Add and remove lock on the instance, so handlers subscribed from several threads are not
		/// lost.
		/// </summary>
		public event LogCallback callback
		{
			[MethodImpl(MethodImplOptions.Synchronized)] 
			add {logCallback += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {logCallback -= value;}	
		}
		public LogToCallback()
		{
		}
		public LogToCallback(LogCallback callback)
		{
			logCallback += callback;
		}
		public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
		{
			// Nothing is built when no callback is attached. An exception thrown by a callback
			// reaches the caller, since this sink catches nothing.
			LogCallback cb = logCallback;
			if(cb != null)
			{
				cb(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
			}
		}
	}
}
