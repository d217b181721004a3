/*
 * Writes each formatted log line to a TextWriter wrapped by TextWriter.Synchronized, so concurrent
 * calls each write whole lines; write errors are ignored.
 */
using System;
using System.IO;

namespace Solbetec
{
	/// <summary>
	/// A simple Logger
	/// </summary>
	public class LogToTextWriter : Log
	{
		private TextWriter textWriter = null;

		public LogToTextWriter(TextWriter textWriter)
		{
			// Later writes go through the synchronized wrapper, not the writer passed in.
			this.textWriter = System.IO.TextWriter.Synchronized(textWriter);
		}
		public LogToTextWriter(TextWriter textWriter, Log.LogLevel logLevel) : this(textWriter)
		{
			this.logLevel = logLevel;
		}
		public LogToTextWriter(TextWriter textWriter, Log.LogLevel logLevel, uint logDetails) : this(textWriter, logLevel)
		{
			this.logDetails = logDetails;
		}
		public override void __send(Log.LogLevel logLevel, int relativeStackPosition, string s)
		{
			if(textWriter != null)
			{
				try
				{
					textWriter.WriteLine(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
				}
				catch{}
			}
		}
	}
}
