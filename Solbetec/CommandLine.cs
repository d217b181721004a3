/*
 * Splits a command-line string into arguments while honouring single and double quotes, and tracks
 * one file's existence, version, build date, write time and size against an expected version. All
 * three parseArgs overloads feed one character loop, defaulting to a space separator with quotes
 * removed. FileInfo holds placeholder values until Refresh is called. Refresh reads the file's
 * version resource, parses a build date from its description, takes the timestamp and length from
 * the file system, and then sets the status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Solbetec
{
    static class CommandLine
    {
        public static List<String> parseArgs(String args)
        {
            return parseArgs(args,' ');
        }
    
        public static List<String> parseArgs(String args, char cmdSeparator)
        {
            return parseArgs(args,cmdSeparator, true);
        }
    
        /// <summary>
        /// Example: the input a "b c" 'd"e' with separator ' ' gives a, b c and d"e; with
        /// removeQuotes false it gives a, "b c" and 'd"e'.
        /// </summary>
        public static List<String> parseArgs(String args, char cmdSeparator, bool removeQuotes)
        {
            List<String> cmdLine = new List<string>();
            StringBuilder cmd = new StringBuilder();
    		// Inside one kind of quote the other kind is appended as a plain character, so only
    		// the quote kind that is not currently open can toggle its flag.
    		bool betweendq = false;
            bool betweensq = false;

            foreach (char c in args)
            {
    			if (c == '"')
                {
    				if(betweensq) {
    					cmd.Append(c);
                    } else {
    					betweendq = !betweendq;
    					if(!removeQuotes)
    						cmd.Append(c);
    				}
    			}
                else if (c == '\'')
                {
    				if(betweendq) {
    					cmd.Append(c);
                    } else {
    					betweensq = !betweensq;
    					if(!removeQuotes)
    						cmd.Append(c);
    				}
                }
                else if (c == cmdSeparator)
                {
    				
                    // Outside quotes every separator ends an argument, even an empty one, so "a
                    // b" yields a, an empty string and b.
                    if (!betweendq && !betweensq)
                    {
                        cmdLine.Add(cmd.ToString());
                        // Clearing the builder lets it be reused for the next argument.
                        cmd.Length = 0;
                    }
                    else
                    { // c is just a regular character
                        cmd.Append(c); 
                    }
                }
                else
                {
                    // c is just a regular character, do what we gotta do
                    cmd.Append(c);
                }
            }
            // Only a non-empty remainder is added, so a trailing separator adds no entry, empty
            // input returns an empty list, and a quoted empty argument at the very end is dropped.
            // An unclosed quote puts the rest of the input into the last argument.
            if(cmd.Length > 0)
            {
                cmdLine.Add(cmd.ToString());
            }
            return cmdLine;
        }
    }

    public class FileInfo
    {
        public enum FileStatus { OK, VersionMissmatch, Missing, Unknown};


        private bool _checkVersion;
        private string _fullPath;
        private string _displayName;
        private string _description;
        private string _date; 
        private string _version;
        private string _size;
        private DateTime _buildDate;
        private FileStatus _status;

        /// <summary>
        /// A build date equal to this DateTime.MinValue sentinel means no build date could be
        /// parsed from the description.
        /// </summary>
        private static DateTime _InvalidBuildDate = DateTime.MinValue;
        public static DateTime InvalidBuildDate { get { return _InvalidBuildDate; } }


        public FileInfo(string fullPath, string displayName, bool checkVersion)
        {
            _fullPath = fullPath;
            _displayName = displayName;
            _checkVersion = checkVersion;
            _status = FileStatus.Unknown;
            _version = "-";
            _description = "";
            _date = "";
            _size = "-";
            _buildDate = InvalidBuildDate;
        }

        /// <summary>
        /// A missing file resets the text fields and sets Missing without reading version data.
        /// Otherwise the status is OK when version checking is off, or when the normalized version
        /// string exactly equals desiredVersion.
        /// </summary>
        public void Refresh(string desiredVersion)
        {
            if (!File.Exists(_fullPath))
            {
                _version = "-";
                _status = FileStatus.Missing;
                _description = "";
                _date = "";
                _size = "-";
                return;
            }
            string version;

            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(_fullPath);
            if (fileVersionInfo.FileVersion == null || fileVersionInfo.FileVersion == "")
                version = "-.-.-.-";
            else
                version = fileVersionInfo.FileVersion.Replace(',', '.');

            version = version.Replace(" ", "");

            _version = version;
            _description = fileVersionInfo.FileDescription;
            _buildDate = parseBuildDate(_description);

            // The namespace qualification is needed because inside Solbetec the plain name
            // FileInfo resolves to this class.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(_fullPath);
            _date = fileInfo.LastWriteTime.ToString();
            _size = fileInfo.Length.ToString();
            if (!_checkVersion || version == desiredVersion)
                _status = FileStatus.OK;
            else
                _status = FileStatus.VersionMissmatch;
        }

        private DateTime parseBuildDate(string fileDescription)
        {
            DateTime dt;
            try
            {
                System.Globalization.DateTimeFormatInfo dateformat = new System.Globalization.DateTimeFormatInfo();
                dateformat.DateSeparator = ".";
                dateformat.ShortDatePattern = "yyyy.M.d";
                if (DateTime.TryParse(date, out dt))
                    return dt;
            }
            catch { }
            try
            {
                int start;
                int end;

                // The description must contain '[', then '(', then '/', then ')', in that order;
                // the text between the slash and the closing parenthesis is read as a date, then a
                // space, then a time.
                start = fileDescription.IndexOf('[');
                if (start < 0) return InvalidBuildDate;

                start = fileDescription.IndexOf('(', start);
                if (start < 0) return InvalidBuildDate;

                start = fileDescription.IndexOf('/', start);
                if (start < 0) return InvalidBuildDate;

                end = fileDescription.IndexOf(')', start);
                if (end < 0) return InvalidBuildDate;

                // Skips the slash itself so the substring starts at the date.
                start++;

                // The date token is split on dots into year, month and day, and the time token on
                // colons into hour, minute and second. A missing part, a non-number or an
                // out-of-range value throws, and the catch below then returns InvalidBuildDate.
                string[] tokens = fileDescription.Substring(start, end - start).Split(' ');
                string[] date = tokens[0].Split('.');
                string[] time = tokens[1].Split(':');

                return new DateTime(
                            Int32.Parse(date[0]),
                            Int32.Parse(date[1]),
                            Int32.Parse(date[2]),
                            Int32.Parse(time[0]),
                            Int32.Parse(time[1]),
                            Int32.Parse(time[2])
                            );
            }
            catch
            {
            }
            return InvalidBuildDate;
        }

        #region Properties
        public string version { get { return _version; } }
        public string displayName { get { return _displayName; } }
        internal FileStatus status { get { return _status; } }
        public string description { get { return _description; } }
        public DateTime buildDate { get { return _buildDate; } }
        public string date { get { return _date; } }
        public string size { get { return _size; } }
        public string fullPath { get { return _fullPath; } }
        #endregion
    }
}
