/*
 * Fans each message out to every Log in logs whose own logLevel is numerically at least the
 * message level, so a log set to INFO (4) receives ERROR (1) through INFO but not DEBUG (5). The
 * overloads only fill in DEBUG, a stack offset of 0 or a string.Format result before calling
 * _send.
 */
using System;
using System.Collections;

namespace Solbetec
{
  public class LogDispatcher
  {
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
      // Formats the message, appends the exception's full text and always dispatches at ERROR.
      _send(Log.LogLevel.ERROR, 0, string.Format(s, args) + ": " + ex.ToString());
    }

    private void _send(Log.LogLevel logLevel, int relativeStackPosition, string s)
    {
      foreach (Log logger in logs)
      {
        if (logger.logLevel >= logLevel)
        {
          logger.__send(logLevel, relativeStackPosition, s);
        }
      }
    }

    /// <summary>
    /// Returns true as soon as one log would accept the level and false for an empty list, so
    /// callers can skip building text that no log receives.
    /// </summary>
    public bool wouldSend(Log.LogLevel logLevel)
    {
      foreach (Log logger in logs)
      {
        if (logger.logLevel >= logLevel)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// container of all logs used for logging
    /// </summary>
    public ArrayList logs = new ArrayList();
  }
}
