/*
 * Appends formatted log lines to one file and, when both size and history limits are positive,
 * rotates it into numbered copies once it grows past the size limit. Writing and rotation run
 * under one lock per instance, and all IO errors are swallowed, so __send does not throw.
 */
using System;
using System.IO;

namespace Solbetec
{
	/// <summary>
	/// A simple Logger to write a file with optional rotation
	/// </summary>
	public class LogToFile : Log
	{
		private int maxLogFileHistory;
		private int maxLogFileSize;
		private String filename;
		private object lockObject = new object();

		public LogToFile(string filename)
		{
			maxLogFileHistory = 0;
			maxLogFileSize = 0;
			
			this.filename = filename;
		}
		public LogToFile(string filename, int maxLogFileSize, int maxLogFileHistory) : this(filename)
		{
			this.maxLogFileSize = maxLogFileSize;
			this.maxLogFileHistory = maxLogFileHistory;
		}
		public LogToFile(string filename, Log.LogLevel logLevel) : this(filename)
		{
			this.logLevel = logLevel;
		}
		public LogToFile(string filename, Log.LogLevel logLevel, int maxLogFileSize, int maxLogFileHistory) : this(filename, maxLogFileSize, maxLogFileHistory)
		{
			this.logLevel = logLevel;
		}
		public LogToFile(string filename, Log.LogLevel logLevel, uint logDetails) : this(filename, logLevel)
		{
			this.logDetails = logDetails;
		}
		public LogToFile(string filename, Log.LogLevel logLevel, uint logDetails, int maxLogFileSize, int maxLogFileHistory) : this(filename, maxLogFileSize, maxLogFileHistory)
		{
			this.logLevel = logLevel;
			this.logDetails = logDetails;
		}
		public string GetRotateFilename(int historyEntry)
		{
			// Inserts a two-digit history number before the extension, so "app.log" with 3 becomes
			// "app03.log" in the same directory.
			return Path.Combine(Path.GetDirectoryName(filename), string.Format("{0}{1:00}{2}", Path.GetFileNameWithoutExtension(filename), historyEntry, Path.GetExtension(filename)));
		}
		public override void __send(Log.LogLevel logLevel, int relativeStackPosition, string s)
		{
			if(filename != null)
			{
				try
				{
					lock(lockObject)
					{
						// Append new entry
						FileStream fs = System.IO.File.Open(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
						// Disposing the writer also closes the file stream, so the file is closed
						// before its size is checked or it is moved.
						using(StreamWriter sw = new StreamWriter(fs))
							sw.WriteLine(String.Format("{0} {1}", buildLogHeader(relativeStackPosition, logLevel), s));
						
						// should we rotate?
						if(maxLogFileHistory > 0 && maxLogFileSize > 0)
						{
							FileInfo fi = new FileInfo(filename);
							// The size is checked after writing, so the file can exceed the limit
							// by the last line before rotating.
							if(fi.Length > maxLogFileSize)
							{
								string target = "";
								string origin = "";
								// Shifts copies up one slot from the highest down: with history 3,
								// app03 is deleted, app02 becomes app03 and app01 becomes app02,
								// leaving slot 1 free. A move is skipped if its target still
								// exists.
								for(int i = maxLogFileHistory; i > 0; i--)
								{
									origin = GetRotateFilename(i);
									try
									{
										if(i == maxLogFileHistory)
										{
											if(System.IO.File.Exists(origin))
												System.IO.File.Delete(origin);

										}
										else
										{
											target = GetRotateFilename(i + 1);
											if(!System.IO.File.Exists(target) && System.IO.File.Exists(origin))
												System.IO.File.Move(origin, target);
										}
									}
									catch{}
								}
								try
								{
									// The live file becomes copy 01; the next write recreates it
									// through FileMode.Append.
									target = GetRotateFilename(1);
									if(!System.IO.File.Exists(target))
										System.IO.File.Move(filename, target);
								}
								catch{}
							}
						}
					}	// lock(lockObject)
				}
				catch{}
			}
		}
	}
}
