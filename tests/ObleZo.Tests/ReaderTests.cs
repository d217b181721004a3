/*
 * Runs the program's command line through CardFixture and checks what it prints, writes or waits
 * for. Each test starts with the virtual card inserted under a fixed label and name. It then runs
 * listreaders with reader filters, log targets or an encryption key, or runs lockexclusively
 * against a card this test holds itself. The "card" collection keeps these tests from running in
 * parallel with other tests that use the same card.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using GlobalPlatformLib.PCSC;
using Xunit;

namespace ObleZo.Tests
{
    /// <summary>help, listreaders, -reader, -log, -enckey and lockexclusively, against pcscd and the virtual card.</summary>
    [Collection("card")]
    public class ReaderTests
    {
        readonly CardFixture f;

        /// <summary>
        /// xUnit builds a new instance for every test, so InsertCard runs before each one,
        /// including after a test that removed the card.
        /// </summary>
        public ReaderTests(CardFixture f)
        {
            this.f = f;
            f.InsertCard("--label", "Team-Token", "--name", "Test-Card");
        }

        [Fact]
        public void HelpPrintsTheCommands()
        {
            string help = f.Run("/?");
            Assert.Contains("listReaders         lists all available readers", help);
            Assert.Contains("-reader <index|name>", help);
        }

        [Fact]
        public void ListReadersShowsBothReadersAndTheCardWithTheAppletsNameAndLabel()
        {
            string all = f.Run("listreaders");
            // Carriage returns are stripped so the \n in the pattern matches on either line
            // ending; the card line comes under its reader, indented, as name: label: [ATR].
            Assert.Matches(@"0 +Virtual PCD 00 00\n +Test-Card: Team-Token: \[3B8A8001[0-9A-F]+\]", all.Replace("\r", ""));
            Assert.Contains("1       Virtual PCD 00 01", all);

            // A reader argument starting with "*" selects by part of the name: "*00 01" leaves
            // only reader 1 in the listing.
            string one = f.Run("listreaders", "-reader", "*00 01");
            Assert.DoesNotContain("Virtual PCD 00 00", one);
            Assert.Contains("1       Virtual PCD 00 01", one);
            // An index selects one reader: "0" leaves reader 1 out.
            Assert.DoesNotContain("Virtual PCD 00 01", f.Run("listreaders", "-reader", "0"));
        }

        [Fact]
        public void ListReadersSaysWhenTheReaderHasNoCard()
        {
            f.RemoveCard();
            string output = f.Run("listreaders", "-reader", "0");
            Assert.Matches(@"0 +Virtual PCD 00 00\n +No Card", output.Replace("\r", ""));
        }

        [Fact]
        public void LogGoesToTheConsoleAndToEachFileWithTheThreadIdRotatedPast5MB()
        {
            string a = Path.Combine(f.Dir, "a.log"), b = Path.Combine(f.Dir, "b.log"), c = Path.Combine(f.Dir, "c.log");
            // b holds exactly 5 × 1024 × 1024 = 5,242,880 bytes, so the first line written to it,
            // or to its copy c, takes it past the limit.
            File.WriteAllText(b, new string('x', 5 * 1024 * 1024));
            File.Copy(b, c);
            // c is named without a folder: the program runs in f.Dir
            string cwd = Environment.CurrentDirectory, console;
            Environment.CurrentDirectory = f.Dir;
            try
            {
                // "-" sends the log to the console, and each further -log adds one more file, so
                // one run writes to all four targets.
                console = f.Run("listreaders", "-log", "-", "-log", a, "-log", b, "-log", "c.log");
            }
            finally
            {
                // Restored in finally so that a failing run does not leave later tests working in
                // f.Dir.
                Environment.CurrentDirectory = cwd;
            }
            Assert.Contains("Console opened...", console);
            // The prefix holds two hex ids, then the method and a line number; the same line must
            // reach the console, a, and the rotated copies of b and c.
            Regex line = new Regex(@"<[0-9A-F]+:[0-9A-F]+:Program\.getReaders:\d+> +sch\.MSCardListReaders returned: 2 readers");
            Assert.Matches(line, console);
            Assert.Matches(line, File.ReadAllText(a));
            // b was past 5 MB: after its first line it went to b01.log, the next lines to a new b.log
            Assert.Matches(line, File.ReadAllText(Path.Combine(f.Dir, "b01.log")));
            Assert.Contains("Reader: Virtual PCD 00 00", File.ReadAllText(b));
            Assert.Matches(line, File.ReadAllText(Path.Combine(f.Dir, "c01.log")));
        }

        [Fact]
        public void EncKeyOf16BytesIsTakenAndOf15Refused()
        {
            // 32 hex digits are 16 bytes and are taken: the reader listing is printed.
            Assert.Contains("Index Reader Name", f.Run("listreaders", "-reader", "0", "-enckey", "404142434445464748494A4B4C4D4E4F"));
            // 30 hex digits are 15 bytes: the key is refused and nothing is listed.
            string refused = f.Run("listreaders", "-reader", "0", "-enckey", "404142434445464748494A4B4C4D4E");
            Assert.Contains("Parameters error '-EncKey'. Wrong parameter length. Expecting 16 bytes", refused);
            Assert.DoesNotContain("Index Reader Name", refused);
        }

        [Fact]
        public void LockExclusivelyWaitsForTheCardToBeFreeThenTakesIt()
        {
            // this test holds the card shared: the command opens it shared too, then waits for exclusive use
            SCardHelper sch = new SCardHelper();
            List<SCardHelper.Reader> readers;
            sch.MSCardListReaders(out readers);
            // The card of the fixture's reader is opened through SCardHelper before the command
            // starts, so the command finds it in use.
            SCardHelper.SCard mine = readers.Find(r => r.readerName == CardFixture.Reader).GetSCard();
            using (Process p = f.StartObleZo("lockexclusively", "-reader", "0"))
            {
                // The command must still be running after 3 s, because the card is held here.
                Assert.False(p.WaitForExit(3000));
                // The card handle is released first, then the helper, which lets the command go on
                // to take the card exclusively.
                mine.Destruct();
                sch.Destruct();
                // Reading the redirected output to its end before waiting keeps the process from
                // blocking on a full pipe.
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(10000));
                Assert.Contains("Press any key to lock shared: Virtual PCD 00 00", output);
                Assert.Contains("Press any key to lock exclusively: Virtual PCD 00 00", output);
                Assert.DoesNotContain("Exception", output);
            }
        }
    }
}
