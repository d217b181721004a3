using System;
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
            Assert.Matches(@"<[0-9A-F]+:[0-9A-F]+:LogTests\.LogToTextWriterWritesHeaderWithThreadId:4> *hello world", writer.ToString());
        }
    }
}
