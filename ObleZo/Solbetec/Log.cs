/*
 * Fans out log messages from a LogDispatcher to any number of Log sinks, each filtering by its own
 * level. A dispatcher send overload formats the text, _send offers it to every Log whose logLevel
 * is at least the message level, and each subclass's __send calls buildLogHeader to prefix a
 * timestamp and a bracketed block naming the calling frame. The header finds the frame just
 * outside LogDispatcher by walking the stack, caching that depth per Log instance on first use.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Diagnostics;
using System.Reflection;

namespace Solbetec
{
	public abstract class Log
	{
		/// <summary>
		/// Bit flags combined into logDetails; each set bit adds one field to the header built by
		/// buildLogHeader.
		/// </summary>
		public enum LogDetails { DATE = 0x1, TIME = 0x2, PID = 0x4, TID = 0x8, CLASS = 0x10, METHOD = 0x20, LOGLEVEL = 0x40, LOGLEVEL_INT = 0x80 };
		/// <summary>
		/// Lower numbers are more severe; a sink at INFO (4) accepts ERROR, WARNING and INFO but
		/// drops DEBUG (5) and VERBOSE (7). The LOG_ and EXCEPTION names are aliases sharing those
		/// values.
		/// </summary>
		public enum LogLevel {  ERROR		= 1,
								LOG_ERROR	= LogLevel.ERROR,
								EXCEPTION	= LogLevel.ERROR,
								WARNING		= 3,
								LOG_WARNING	= LogLevel.WARNING,
								INFO		= 4,
								LOG_INFO	= LogLevel.INFO,
								DEBUG		= 5,
								LOG_DEBUG	= LogLevel.DEBUG,
								VERBOSE		= 7,
								LOG_VERBOSE	= LogLevel.VERBOSE
		};
		public LogLevel logLevel = LogLevel.DEBUG;
		public int relativeIndent = 0;

		/// <summary>
		/// By default the header shows the numeric level but not the level name.
		/// </summary>
		protected uint logDetails = (uint)(LogDetails.DATE | LogDetails.TIME | LogDetails.PID | LogDetails.TID | LogDetails.CLASS | LogDetails.METHOD | LogDetails.LOGLEVEL_INT);
		private int defaultPadLen = 73;
		private bool useHRDateTime = true;

		/// <summary>
		/// relativeStackPosition moves the reported caller frame that many frames further out.
		/// </summary>
		public abstract void __send(LogLevel logLevel, int relativeStackPosition, string s);

		public bool UseHRDateTime
		{
			get
			{
				return useHRDateTime;
			}
			set
			{
				useHRDateTime = value;
			}
		}


		protected string buildLogHeader(int relativeStackPosition, LogLevel logLevel)
		{
			//Get information from stack
			StackTrace st = new StackTrace(true);
			// The depth is found once and cached, so every later call must reach here through a
			// stack of the same depth below LogDispatcher.
			if( internalMethodsToSkip < 0 )
			{
				StackFrame[] stackFrames = st.GetFrames();
				int startStackPosition = stackFrames.Length;
				// Walking from the outermost frame inward, the first match is the outermost
				// LogDispatcher frame and the next index is its caller. Example:
				// buildLogHeader(0), __send(1), _send(2), send(3), caller(4) caches 4.
				while( --startStackPosition >= 0 )
				{
					MethodBase mb = stackFrames[startStackPosition].GetMethod();
					if( mb.ReflectedType.FullName == "Solbetec.LogDispatcher" )
					{
						startStackPosition++;
						break;
					}
				}
				// With no LogDispatcher frame the loop ends at -1, so frame 1, the direct caller
				// of this method, is used.
				if( startStackPosition <= 0 )
				{
					startStackPosition = 1;
				}
				internalMethodsToSkip = startStackPosition;
			}
			StackFrame sf = st.GetFrame(internalMethodsToSkip + relativeStackPosition);

			StringBuilder sb = new StringBuilder(256);
			if((logDetails & (uint)(LogDetails.DATE | LogDetails.TIME)) > 0)
			{
				// Prepare timestamp
				DateTime now;
				if( useHRDateTime )
				{
					now = HighResClock.Now;
				}
				else
				{
					now = DateTime.Now;
				}
				// Append timestamp 
				if((logDetails & (uint)LogDetails.DATE) > 0)
					sb.AppendFormat("{0:#0000}.{1:#00}.{2:#00} ", now.Year, now.Month, now.Day);
				if((logDetails & (uint)LogDetails.TIME) > 0)
					sb.AppendFormat("{0:#00}:{1:#00}:{2:#00}.{3:#000} ", now.Hour, now.Minute, now.Second, now.Millisecond);
			}
			
			bool addAngleBrackets = false;
			// Brackets appear only if a bracketed field is enabled, so a date/time-only header has
			// none.
			if((logDetails &
					((uint)LogDetails.PID |
					 (uint)LogDetails.TID |
					 (uint)LogDetails.CLASS |
					 (uint)LogDetails.METHOD |
					 (uint)LogDetails.LOGLEVEL |
					 (uint)LogDetails.LOGLEVEL_INT)) > 0)
			{
				addAngleBrackets = true;
			}
			if(addAngleBrackets)
			{
				sb.Append("<");
			}


			if((logDetails & (uint)LogDetails.PID) > 0)
			{
				sb.AppendFormat("{0:X4}", Process.GetCurrentProcess().Id);
			}
			if((logDetails & (uint)LogDetails.TID) > 0)
			{
				sb.AppendFormat(":{0:X4}", Log.GetCurrentThreadId());
			}
			if((logDetails & (uint)LogDetails.CLASS) > 0)
			{
				sb.Append(":" + sf.GetMethod().ReflectedType.Name);
			}
			if((logDetails & (uint)LogDetails.METHOD) > 0)
			{
				// Leading dots are trimmed so constructor names .ctor and .cctor print as ctor and
				// cctor.
				sb.Append("." + sf.GetMethod().Name.TrimStart(".".ToCharArray()));
			}
			if((logDetails & (uint)LogDetails.LOGLEVEL) > 0)
			{
				sb.Append(":" + logLevel.ToString());
			}
			if((logDetails & (uint)LogDetails.LOGLEVEL_INT) > 0)
			{
				sb.Append(":" + ((uint)logLevel).ToString());
			}
			if(addAngleBrackets)
			{
				sb.Append(">");
			}

			// Pad Str
			int padLen = defaultPadLen + relativeIndent;
			// Pads to a fixed column so messages line up: with 73 and a 40-character header, 33
			// spaces are added; longer headers are left as they are.
			if(sb.Length < padLen)
			{
				sb.Append(new string(' ', padLen - sb.Length));
			}

			// Replace newlines to avoid broken lines in plain text
			sb.Replace("\n", "");

			return sb.ToString();
		}

		// Log related
		[DllImportAttribute("kernel32.dll")]
		private extern static uint GetCurrentThreadId();
		private static bool IsPrintableCharacter(char candidate)
		{
			return candidate >= 32 && candidate <= 127;
		}


		public static string hexDump(byte[] buf, int len)
		{
			return hexDump(buf, 0, len);
		}
		/// <summary>
		/// Writes each byte as two hex digits and a space, then the bytes as ASCII between bars;
		/// 0x41 0x0A gives "41 0A |A.|". The range offset to offset+len-1 must lie inside buf.
		/// </summary>
		public static string hexDump(byte[] buf, int offset, int len)
		{
			StringBuilder result = new StringBuilder();
			for(int i = offset; i < offset + len; i++)
				result.Append(String.Format("{0:X2} ", buf[i]));
			result.Append("|");
			String text = System.Text.Encoding.ASCII.GetString(buf, offset, len);
			foreach(char c in text)
				if(IsPrintableCharacter(c))
					result.Append(c);
				else
					result.Append('.');
			result.Append("|");
			return result.ToString().TrimEnd(" ".ToCharArray());
		}

		/// <summary>
		/// -1 means the caller depth has not been found yet.
		/// </summary>
		private int internalMethodsToSkip = -1;
	}

	public class LogDispatcher
	{
		/// <summary>
		/// Each element is cast to Log when dispatching, so only Log instances may be added.
		/// </summary>
		public ArrayList logs = new ArrayList();

		public void send(Log.LogLevel logLevel, string s)
		{
			_send(logLevel, 0, s);
		}
		public void send(Log.LogLevel logLevel, string s, params object[] args)
		{
			_send(logLevel, 0, String.Format(s, args));
		}
		public void send(String s)
		{
			_send(Log.LogLevel.DEBUG, 0, s);
		}
		public void send(Log.LogLevel logLevel, int relativeStackPosition, string s)
		{
			_send(logLevel, relativeStackPosition, s);
		}
		public void send(Log.LogLevel logLevel, int relativeStackPosition, string s, params object[] args)
		{
			_send(logLevel, relativeStackPosition, String.Format(s, args));
		}
		public void send(String s, int relativeStackPosition)
		{
			_send(Log.LogLevel.DEBUG, relativeStackPosition, s);
		}
		public void send(Exception ex, string s, params object[] args)
		{
			_send(Log.LogLevel.ERROR, 0, String.Format(s, args) + ": " + ex.ToString());
		}
		private void _send(Log.LogLevel logLevel, int relativeStackPosition, string s)
		{
			foreach(Log log in logs)
				if(log.logLevel >= logLevel)
					log.__send(logLevel, relativeStackPosition, s);
		}

		/// <summary>
		/// Lets callers skip building costly messages when no sink would accept that level.
		/// </summary>
		public bool wouldSend(Log.LogLevel logLevel)
		{
			foreach(Log log in logs)
				if(log.logLevel >= logLevel)
					return true;
			return false;
		}
	}
}
