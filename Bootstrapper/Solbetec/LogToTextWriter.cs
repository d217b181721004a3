/*
 * Writes a header plus the message as one line to a TextWriter wrapped by TextWriter.Synchronized,
 * so concurrent calls are serialized; write errors are ignored.
 */
using System.IO;

namespace Solbetec
{
  public class LogToTextWriter : Log
  {
    private TextWriter textWriter;

    public LogToTextWriter(TextWriter textWriter) : base()
    {
      this.textWriter = TextWriter.Synchronized(textWriter);
    }

    public LogToTextWriter(TextWriter textWriter, LogLevel logLevel) : this(textWriter)
    {
      this.logLevel = logLevel;
    }

    public LogToTextWriter(TextWriter textWriter, LogLevel logLevel, uint logDetails) : this(textWriter, logLevel)
    {
      this.logDetails = logDetails;
    }

    public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
    {
      if (textWriter != null)
      {
        try
        {
          // buildLogHeader runs before the synchronized call, so only the WriteLine itself is
          // serialized.
          textWriter.WriteLine(string.Format("{0} {1}",
                                             buildLogHeader(relativeStackPosition, logLevel),
                                             s
                               ));
        }
        catch
        {
        }
      }
    }
  }
}
