/*
 * Appends one line per message to a file and holds a lock so this object's writes from different
 * threads do not interleave. When both a size limit and a history count are set, a file that has
 * grown past the limit is rotated into numbered copies after the write. Every I/O or formatting
 * error inside the write is swallowed, so logging does not throw to the caller.
 */
using System.IO;

namespace Solbetec
{
    public class LogToFile : Log
    {
      private string filename;
      private int maxLogFileHistory;
      private int maxLogFileSize;

      private object lockObject = new object();

      public LogToFile(string filename)
      {
        // Zero for either limit turns rotation off, because the check after each write needs both
        // limits to be positive.
        this.maxLogFileHistory = 0;
        this.maxLogFileSize = 0;
        this.filename = filename;
      }

      public LogToFile(string filename, int maxLogFileSize, int maxLogFileHistory)
        : this(filename)
      {
        this.maxLogFileSize = maxLogFileSize;
        this.maxLogFileHistory = maxLogFileHistory;
      }

      public LogToFile(string filename, LogLevel logLevel)
        : this(filename)
      {
        this.logLevel = logLevel;
      }

      public LogToFile(string filename, LogLevel logLevel, int maxLogFileSize, int maxLogFileHistory)
        : this(filename, maxLogFileSize, maxLogFileHistory)
      {
        this.logLevel = logLevel;
      }

      public LogToFile(string filename, LogLevel logLevel, uint logDetails) : this(filename, logLevel)
      {
        this.logDetails = logDetails;
      }

      public LogToFile(string filename, LogLevel logLevel, uint logDetails, int maxLogFileSize, int maxLogFileHistory)
        : this(filename, maxLogFileSize, maxLogFileHistory)
      {
        this.logLevel = logLevel;
        this.logDetails = logDetails;
      }
      
      /// <summary>
      /// Inserts an at-least-two-digit number before the extension in the same directory; for
      /// example, "setup.log" with 3 gives "setup03.log", and numbers above 99 use more digits.
      /// </summary>
      public string GetRotateFilename(int historyEntry)
      {
        return Path.Combine(Path.GetDirectoryName(filename),
                            string.Format("{0}{1:00}{2}",
                                          Path.GetFileNameWithoutExtension(filename),
                                          historyEntry,
                                          Path.GetExtension(filename)));
      }
      
      public override void __send(LogLevel logLevel, int relativeStackPosition, string s)
      {
        if (filename != null)
        {
          try
          {
            lock (lockObject)
            {
              // FileShare.Read lets other readers open the file while it is written. Disposing the
              // StreamWriter also closes fs, so the size check below sees the flushed length.
              FileStream fs = File.Open(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
              using (StreamWriter sw = new StreamWriter(fs))
              {
                sw.WriteLine(string.Format("{0} {1}",
                                           buildLogHeader(relativeStackPosition, logLevel),
                                           s
                             ));
              }
              
              if ( (maxLogFileHistory > 0) && (maxLogFileSize > 0) && (new System.IO.FileInfo(filename).Length > maxLogFileSize) )
              {
                string filenameHistory = "";
                string filenameEntry = "";
                // Walks from the oldest slot down: with history 3 it deletes 03, moves 02 to 03,
                // then moves 01 to 02. A slot is moved only into a free one, and an error on one
                // slot just skips that slot.
                for ( int i = maxLogFileHistory; i > 0; i-- )
                {
                  filenameHistory = GetRotateFilename(i);
                  try
                  {
                    if ( i == maxLogFileHistory )
                    {
                      if ( File.Exists(filenameHistory) )
                      {
                        File.Delete(filenameHistory);
                      }
                    }
                    else
                    {
                      filenameEntry = GetRotateFilename(i+1);
                      if ( (! File.Exists(filenameEntry)) && (File.Exists(filenameHistory)) )
                      {
                        File.Move(filenameHistory, filenameEntry);
                      }
                    }
                  }
                  catch
                  {
                    continue;
                  }
                }
                try
                {
                  filenameEntry = GetRotateFilename(1);
                  // The current file moves to 01 only if that slot was emptied; otherwise it stays
                  // in place and keeps growing until a later write rotates it.
                  if ( ! File.Exists(filenameEntry) )
                  {
                    File.Move(filename, filenameEntry);
                  }
                }
                catch
                {
                  
                }
              }
            }
          }
          catch
          {
          }
        }
      }
    }
}
