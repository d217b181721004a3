/*
 * Appends each log line to a file that is opened and closed for every write under a lock, and can
 * rotate it into numbered history files once it grows past a size limit. Rotation is active only
 * when both maxLogFileSize and maxLogFileHistory are above zero; the constructors without those
 * values leave both at 0. Every error, including a failed write, is swallowed.
 */
using System;
using System.IO;

namespace Solbetec
{
    public class LogToFile : Log
    {
        private object lockObject = new Object();
        private string filename;
        private int maxLogFileHistory;
        private int maxLogFileSize;

        public LogToFile( string filename )
        {
            maxLogFileHistory = 0;
            maxLogFileSize = 0;
            this.filename = filename;
        }
        /// <summary>
        /// The size is compared with FileInfo.Length, so it is in bytes.
        /// </summary>
        public LogToFile(string filename, int maxLogFileSize, int maxLogFileHistory)
            : this( filename )
        {
            this.maxLogFileSize = maxLogFileSize;
            this.maxLogFileHistory = maxLogFileHistory;
        }
        public LogToFile(string filename, Log.LogLevel logLevel)
            : this(filename)
        {
            this.logLevel = logLevel;
        }
        public LogToFile(string filename, Log.LogLevel logLevel, int maxLogFileSize, int maxLogFileHistory)
            : this(filename, maxLogFileSize, maxLogFileHistory)
        {
            this.logLevel = logLevel;
        }
        public LogToFile(string filename, Log.LogLevel logLevel, uint logDetails)
            : this(filename, logLevel)
        {
            this.logDetails = logDetails;
        }
        public LogToFile(string filename, Log.LogLevel logLevel, uint logDetails, int maxLogFileSize, int maxLogFileHistory)
            : this(filename, maxLogFileSize, maxLogFileHistory)
        {
            this.logLevel = logLevel;
            this.logDetails = logDetails;
        }
        // Get LogFile name with relative index
        public string GetRotateFilename( int historyEntry )
        { 
            // Inserts the index, with at least two digits, before the extension in the same
            // directory, e.g. logs\app.log with 3 gives logs\app03.log.
            return Path.Combine( Path.GetDirectoryName( filename ),
                                 string.Format( "{0}{1:00}{2}",
                                  Path.GetFileNameWithoutExtension( filename ),
                                  historyEntry,
                                  Path.GetExtension( filename ) ) );
        }
        public override void __send(Log.LogLevel logLevel, int relativeStackPosition, string s)
        {
            if (filename != null)
            {
                try
                {
                    // Serializes the write and the rotation within this instance only; other
                    // instances or processes writing the same file are not covered by it.
                    lock (lockObject)
                    {
                        // FileShare.Read lets other readers open the file meanwhile; disposing the
                        // writer also closes this stream.
                        FileStream log = File.Open(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
                        using (StreamWriter sw = new StreamWriter(log))
                            sw.WriteLine("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s);
                        // Rotate // Max file size exceeded
                        if ((this.maxLogFileHistory > 0) && ( this.maxLogFileSize > 0 ) && ((new FileInfo( filename ) ).Length > this.maxLogFileSize ))
                        {
                            string thisFn = "" ;
                            string nextFn = "";
                            // Shifts history starting from the oldest: with history 3, app03.log
                            // is deleted, app02.log moves to app03.log, then app01.log to
                            // app02.log. A move is skipped if its target still exists, and a
                            // failed step is ignored so the later steps still run.
                            for (int cnt = this.maxLogFileHistory; cnt > 0; cnt--)
                            {
                                thisFn = GetRotateFilename( cnt );
                                try
                                {
                                    if (cnt == this.maxLogFileHistory)
                                    {
                                        // if max, delete file
                                        if (File.Exists(thisFn))
                                        {
                                            File.Delete(thisFn);
                                        }
                                    }
                                    else
                                    {
                                        nextFn = GetRotateFilename( cnt + 1);
                                        if (!File.Exists(nextFn))
                                        {
                                            if (File.Exists(thisFn))
                                            {
                                                File.Move(thisFn, nextFn);
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // Move current file to index 1
                            try
                            {
                                // The live file then becomes app01.log and the next write starts a
                                // new file; if app01.log is still present, the live file stays in
                                // place and rotation is tried again after the next write.
                                nextFn = GetRotateFilename( 1 );
                                if (!File.Exists(nextFn))
                                {
                                    File.Move(filename, nextFn);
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
