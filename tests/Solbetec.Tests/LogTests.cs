/*
 * Checks the Log classes: a LogDispatcher holds a list of sinks and sends each formatted line to
 * those whose own level accepts it. The tests cover the header every line starts with and
 * size-based rotation in LogToFile with numbered history files. They also cover filtering by each
 * sink's level, the callback sink, and the exception overload of send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Solbetec.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogToTextWriterWritesHeaderWithThreadId()
        {
            var writer = new StringWriter();
            var dispatcher = new LogDispatcher();
            dispatcher.logs.Add(new LogToTextWriter(writer));
            dispatcher.send(Log.LogLevel.INFO, "hello {0}", "world");
            // The header is a date and time with milliseconds, then, in angle brackets, two hex
            // ids, the calling class and method, and a number, then padding and the formatted
            // message.
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d \d\d:\d\d:\d\d\.\d{3} <[0-9A-F]{4,}:[0-9A-F]{4,}:LogTests\.LogToTextWriterWritesHeaderWithThreadId:4> +hello world", writer.ToString());
        }

        [Fact]
        public void LogToFileRotatesBySizeKeepingHistoryAndWritesRealThreadId()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // With the limits 300 and 2, ten short lines overflow the file several times yet leave
            // only the current file and two numbered ones; the number goes before the extension
            // with two digits.
            var log = new LogToFile(Path.Combine(dir, "app.log"), Log.LogLevel.DEBUG, 300, 2);
            var dispatcher = new LogDispatcher();
            dispatcher.logs.Add(log);
            for (int i = 0; i < 10; i++)
                dispatcher.send(Log.LogLevel.INFO, "line {0}", i);

            Assert.Equal(new[] { "app.log", "app01.log", "app02.log" }, ListFiles(dir));
            string first = File.ReadAllLines(Path.Combine(dir, "app.log"))[0];
            // The header's second field is the native thread id: a thread of this process.
            string tid = Regex.Match(first, "<[0-9A-F]+:([0-9A-F]+):").Groups[1].Value;
            // On Linux, /proc/self/task holds one directory per thread of the current process, so
            // the hex id must name one of them.
            Assert.True(Directory.Exists("/proc/self/task/" + Convert.ToInt32(tid, 16)), first);
            // The newest line is in app.log, the file without a number.
            Assert.Contains("line 9", File.ReadAllText(Path.Combine(dir, "app.log")));
            // A bare file name rotates beside itself, not at the root.
            Assert.Equal("app01.log", new LogToFile("app.log", 300, 2).GetRotateFilename(1));
        }

        [Fact]
        public void DispatcherFiltersByEachLogsLevelAndCallbackGetsTheLine()
        {
            var lines = new List<string>();
            var writer = new StringWriter();
            var dispatcher = new LogDispatcher();
            // At WARNING, the callback sink takes the exception line but not the debug one, while
            // the writer at DEBUG gets the debug line.
            dispatcher.logs.Add(new LogToCallback(line => lines.Add(line)) { logLevel = Log.LogLevel.WARNING });
            dispatcher.logs.Add(new LogToTextWriter(writer, Log.LogLevel.DEBUG));

            dispatcher.send(Log.LogLevel.DEBUG, "debug text");
            dispatcher.send(new InvalidOperationException("boom"), "failed {0}", 7);

            Assert.Single(lines);
            // The exception overload writes 1 in the header's last field and appends a colon and
            // the exception's type and message to the formatted text.
            Assert.Contains(":1> ", lines[0]);
            Assert.Contains("failed 7: System.InvalidOperationException: boom", lines[0]);
            Assert.Contains("debug text", writer.ToString());
            Assert.True(dispatcher.wouldSend(Log.LogLevel.DEBUG));
            // wouldSend is true if any sink would take the level, and neither sink takes VERBOSE.
            Assert.False(dispatcher.wouldSend(Log.LogLevel.VERBOSE));
        }

        private static string[] ListFiles(string dir)
        {
            var names = Directory.GetFiles(dir);
            for (int i = 0; i < names.Length; i++) names[i] = Path.GetFileName(names[i]);
            Array.Sort(names);
            return names;
        }
    }
}
