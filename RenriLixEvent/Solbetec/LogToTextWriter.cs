/*
 * Writes each log line, made of the header and the message, to a TextWriter wrapped with
 * TextWriter.Synchronized so concurrent calls do not interleave.
 */
using System.IO;



namespace Solbetec
{
    public class LogToTextWriter : Log
    {
        private TextWriter textWriter;

        public LogToTextWriter(TextWriter textWriter)
        {
            this.textWriter = TextWriter.Synchronized(textWriter);
        }

        public LogToTextWriter(TextWriter textWriter, LogLevel logLevel)
            : this( textWriter )
        {
            this.logLevel = logLevel;
        }

        public LogToTextWriter(TextWriter textWriter, LogLevel logLevel, uint logDetails)
            : this(textWriter, logLevel)
        {
            this.logDetails = logDetails;
        }

        public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
        {
            if (textWriter != null)
            {
                try
                {
                    // Errors from building or writing the line are ignored, so this sink never
                    // throws to the dispatcher.
                    textWriter.WriteLine("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s);
                }
                catch
                {
                }
            }
        }
    }
}
