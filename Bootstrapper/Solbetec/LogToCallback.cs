/*
 * Formats each message as a header plus the text and hands the line to whatever delegates are
 * subscribed; with none subscribed it does nothing.
 */
using System.Threading;

namespace Solbetec
{
  public class LogToCallback : Log
  {

    public delegate void LogCallback(string logLine);

    private LogCallback m_logCallback;

    public event LogCallback callback
    {
      add
      {
        LogCallback oldHandler;
        LogCallback assumedOldHandler;
        do
        {
          assumedOldHandler = m_logCallback;
          LogCallback newHandler = (LogCallback) System.Delegate.Combine(assumedOldHandler, value);
          // CompareExchange stores the combined delegate only if the field still holds the value
          // read above. Otherwise another thread changed it and the loop retries, so concurrent
          // subscribes and unsubscribes are not lost even without a lock.
          oldHandler = Interlocked.CompareExchange(ref m_logCallback, newHandler, assumedOldHandler);
        } while (oldHandler != assumedOldHandler);
      }
      remove
      {
        LogCallback oldHandler;
        LogCallback assumedOldHandler;
        do
        {
          assumedOldHandler = m_logCallback;
          LogCallback newHandler = (LogCallback)System.Delegate.Remove(assumedOldHandler, value);
          oldHandler = Interlocked.CompareExchange(ref m_logCallback, newHandler, assumedOldHandler);
        } while (oldHandler != assumedOldHandler);
      }
    }

    public LogToCallback() : base()
    {
    }

    public LogToCallback(LogCallback callback) : this()
    {
      this.callback += callback;
    }

    public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
    {
      // Reading the field once into a local keeps a concurrent remove from nulling it between the
      // check and the call.
      LogCallback logCallback = m_logCallback;
      if (null != logCallback)
      {
        logCallback(string.Format("{0} {1}",
                                  buildLogHeader(relativeStackPosition, logLevel),
                                  s
                         ));
      }
    }
  }
}
