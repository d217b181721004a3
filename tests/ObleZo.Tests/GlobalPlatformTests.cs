/*
 * Exercises the program's GlobalPlatform jobs against the virtual card, using CAP files built here
 * as zip archives of header, applet and method components. Each job runs as a separate process.
 * Results are read from its printed text, from listapplets, or by sending a raw APDU and checking
 * the status word. Keys stored under KeysPath in the current user's registry are cleared before
 * and after each test, so wrong keys written by one test can't reach the next; the card is
 * inserted with a label for each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GlobalPlatformLib.PCSC;
using Ionic.Zip;
using Microsoft.Win32;
using Xunit;

namespace ObleZo.Tests
{
    /// <summary>listapplets, loadcapfile, installcapfile, deleteapplet(s), initializetoken and the
    /// GlobalPlatform keys, against the virtual card's card manager, with CAP files made here.</summary>
    [Collection("card")]
    public class GlobalPlatformTests : IDisposable
    {
        /// <summary>
        /// A key other than the card's, used to see authentication refused.
        /// </summary>
        const string WrongKey = "404142434445464748494A4B4C4D4E4F";
        const string KeysPath = @"SOFTWARE\Solbetec\Smart Card Middleware\GlobalPlatform";
        readonly CardFixture f;

        public GlobalPlatformTests(CardFixture f)
        {
            this.f = f;
            ResetKeys();
            f.InsertCard("--label", "Team-Token");
        }

        public void Dispose()
        {
            ResetKeys();
        }

        static void ResetKeys()
        {
            // With false, a missing key is not an error, so this also works when nothing was
            // stored.
            Registry.CurrentUser.DeleteSubKeyTree(KeysPath, false);
        }

        static byte[] Hex(string s)
        {
            // Parses two hex digits per byte, e.g. "0A1B" gives {0x0A, 0x1B}; an odd last digit is
            // dropped.
            return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(2 * i, 2), 16)).ToArray();
        }

        static byte[] Component(int tag, byte[] body)
        {
            // Writes the tag byte, then the body length as two bytes high first, then the body: a
            // 4-byte body under tag 7 starts 07 00 04; only the low 16 bits of the length are
            // kept.
            return new byte[] { (byte)tag, (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
        }

        /// <summary>A CAP file: Header (package AID), Applet (the applets' AIDs), a Method component of methodSize bytes.</summary>
        string Cap(string name, string package, int methodSize, params string[] applets)
        {
            // Fixed leading bytes, then the AID length in bytes and the AID itself:
            // "A0000000620301" has 14 digits, so the length byte is 7.
            byte[] header = Component(1, new byte[] { 0xDE, 0xCA, 0xFF, 0xED, 1, 2, 4, 0, 1, (byte)(package.Length / 2) }.Concat(Hex(package)).ToArray());
            return Cap(name, header, methodSize, applets);
        }

        string Cap(string name, byte[] header, int methodSize, params string[] applets)
        {
            string path = Path.Combine(f.Dir, name);
            using (ZipFile zip = new ZipFile())
            {
                // Entries are laid out as a JAR, with a manifest and the components under one
                // package directory.
                zip.AddEntry("META-INF/MANIFEST.MF", "Manifest-Version: 1.0\r\n");
                zip.AddEntry("test/javacard/Header.cap", header);
                // The Applet component is left out when no applets are given.
                if (applets.Length > 0)
                {
                    // The body is the applet count, then for each applet its AID length, the AID
                    // and two zero bytes.
                    IEnumerable<byte> body = new byte[] { (byte)applets.Length };
                    foreach (string a in applets)
                        body = body.Concat(new byte[] { (byte)(a.Length / 2) }).Concat(Hex(a)).Concat(new byte[2]);
                    zip.AddEntry("test/javacard/Applet.cap", Component(3, body.ToArray()));
                }
                // Method component of methodSize zero bytes; its size sets how much there is to
                // load.
                zip.AddEntry("test/javacard/Method.cap", Component(7, new byte[methodSize]));
                zip.Save(path);
            }
            return path;
        }

        /// <summary>Runs ObleZo.exe as the user does and gives what it printed, with its errors. (The card
        /// jobs take the card exclusively, which a handle left open by a run inside this process would block.)</summary>
        string Exe(params string[] args)
        {
            // Each argument is wrapped in double quotes, so AIDs and paths pass as single
            // arguments.
            ProcessStartInfo si = new ProcessStartInfo("mono", "ObleZo.exe \"" + string.Join("\" \"", args) + "\"");
            si.UseShellExecute = false;
            si.WorkingDirectory = f.Bin;
            si.RedirectStandardOutput = true;
            si.RedirectStandardError = true;
            si.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(si))
            {
                // Standard error is read asynchronously while standard output is read to its end,
                // so neither pipe can fill and stall the child; errors come after all output in
                // the result.
                System.Threading.Tasks.Task<string> errors = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output + errors.Result;
            }
        }

        /// <summary>Sends one APDU to the card and gives the status word.</summary>
        static int Transmit(byte[] apdu)
        {
            SCardHelper sch = new SCardHelper();
            try
            {
                List<SCardHelper.Reader> readers;
                sch.MSCardListReaders(out readers);
                SCardHelper.SCard sc = readers.Find(x => x.readerName == CardFixture.Reader).GetSCard();
                byte[] r = sc.Transmit(apdu);
                sc.Destruct();
                // The status word is the last two bytes, high byte first: a response ending 90 00
                // gives 0x9000.
                return (r[r.Length - 2] << 8) | r[r.Length - 1];
            }
            finally
            {
                sch.Destruct();
            }
        }

        [Fact]
        public void ListAppletsShowsTheSecurityDomainTheApplicationAndTheLoadFile()
        {
            string output = Exe("listapplets", "-reader", "0");
            // Carriage returns are removed so the \n in the patterns matches whatever line endings
            // the program prints.
            Assert.Matches(@"Issuer Security Domains\n +A000000003000000 +SECURED +SecurityDomain, CardLock, CardTerminate, DefaultSelected, CVMManagement\n", output.Replace("\r", ""));
            Assert.Matches(@"Applications or Security Domains\n +C0000000000000000101 +SELECTABLE +-", output.Replace("\r", ""));
            Assert.Matches(@"Executable Load Files\n +C00000000000000001 +LOADED +-", output.Replace("\r", ""));
        }

        [Fact]
        public void LoadCapFileLoadsOnceAndInstallCapFileMakesTheAppletSelectable()
        {
            // 600 bytes of methods: the load file goes in several LOAD blocks
            string a = Cap("a.cap", "A0000000620301", 600);
            string b = Cap("b.cap", "A00000006203020001", 4, "A0000000620302000101");

            // The first load succeeds; a second load of the same file is refused by its AID.
            Assert.DoesNotContain("already exists", Exe("loadcapfile", "-capfile", a, "-reader", "0"));
            Assert.Contains("An applet with the AID 'A0000000620301' already exists on this token.", Exe("loadcapfile", "-capfile", a, "-reader", "0"));
            // Selecting b.cap's applet AID gets 0x6A82 before installcapfile has run, and 0x9000
            // afterwards.
            Assert.Equal(0x6A82, Transmit(Hex("00A404000AA0000000620302000101")));
            Exe("installcapfile", "-capfile", b, "-reader", "0");

            string list = Exe("listapplets", "-reader", "0");
            Assert.Matches(@"A0000000620301 +LOADED", list);
            Assert.Matches(@"A00000006203020001 +LOADED", list);
            Assert.Matches(@"A0000000620302000101 +SELECTABLE", list);
            Assert.Equal(0x9000, Transmit(Hex("00A404000AA0000000620302000101")));
        }

        [Fact]
        public void DeleteAppletsRemovesBothWithTheirAppletsAndReportsAnUnknownAid()
        {
            Exe("loadcapfile", "-capfile", Cap("a.cap", "A0000000620301", 4), "-reader", "0");
            Exe("installcapfile", "-capfile", Cap("b.cap", "A00000006203020001", 4, "A0000000620302000101"), "-reader", "0");

            // Three AIDs at once: the two loaded packages are removed along with their applets,
            // and the one not on the card is reported.
            string output = Exe("deleteapplets", "-aid", "A0000000620301", "A00000006203020001", "0102030405", "-reader", "0");
            Assert.Contains("Removing applet: A0000000620301", output);
            Assert.Contains("Removing applet: A00000006203020001", output);
            Assert.Contains("AID '0102030405' not found on token.", output);

            string list = Exe("listapplets", "-reader", "0");
            // The prefix covers both packages and the applet, while the card manager's own
            // application stays.
            Assert.DoesNotContain("A000000062030", list);
            Assert.Contains("C0000000000000000101", list);
            Assert.Equal(0x6A82, Transmit(Hex("00A404000AA0000000620302000101")));
        }

        [Fact]
        public void InitializeTokenPutsANewPkiAppletWithTheCplcSerialLabelAndPin()
        {
            // A container is created first, so the test can show that initialising the token
            // clears it.
            Exe("importpkcs12", "-pkcs12file", f.P12("alice"), "-pkcs12pwd", "secret", "-create", "-containername", "alice", "-pin", "123456", "-reader", "0");
            Assert.Contains("alice", Exe("listcontainers", "-reader", "0"));

            // the program loads DranolinPKIApplet.cap from beside itself
            string output = Exe("initializetoken", "-label", "New-Token", "-pin", "4711", "-reader", "0");
            Assert.Contains("Removing existing Solbetec applet.", output);
            Assert.Contains("Token initialized.", output);

            // The new label is shown for the reader, the old container is gone and the new PIN is
            // accepted.
            Assert.Contains(": New-Token: [", Exe("listreaders", "-reader", "0"));
            string containers = Exe("listcontainers", "-reader", "0");
            Assert.DoesNotContain("alice", containers);
            Assert.Contains("PIN change OK.", Exe("pinchange", "-pin", "4711", "-newpin", "4712", "-reader", "0"));
            string[] state = File.ReadAllLines(Path.Combine(f.Dir, "card.state"));
            // The state file has gp.serial and pki.serial lines; cutting off their 10- and
            // 11-character prefixes shows that the new applet took the card's serial.
            Assert.Equal(state.Single(l => l.StartsWith("gp.serial ")).Substring(10), state.Single(l => l.StartsWith("pki.serial ")).Substring(11));
        }

        [Fact]
        public void KeysOtherThanTheCardsAreRefusedWithItsStatusWord()
        {
            // A wrong key given on the command line fails authentication, and nothing is deleted.
            string output = Exe("deleteapplet", "-aid", "C00000000000000001", "-reader", "0", "-enckey", WrongKey);
            Assert.Contains("EXTERNAL AUTHENTICATE failed (status word 6300)", output);
            Assert.DoesNotContain("Deleted.", output);

            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(KeysPath))
            {
                // A wrong MAC key stored in the registry is also picked up; Flush writes it out
                // before the program process is started.
                k.SetValue("MacKey", Hex(WrongKey), RegistryValueKind.Binary);
                k.Flush();
            }
            output = Exe("loadcapfile", "-capfile", Cap("a.cap", "A0000000620301", 4), "-reader", "0");
            Assert.Contains("EXTERNAL AUTHENTICATE failed (status word 6300)", output);
            // The keys are cleared at once so the following listapplets uses the card's own keys;
            // the card manager's load file is still there and nothing was loaded.
            ResetKeys();

            string list = Exe("listapplets", "-reader", "0");
            Assert.Contains("C00000000000000001", list);
            Assert.DoesNotContain("A0000000620301", list);
        }

        [Fact]
        public void ACommandWithAWrongCMacIsRefusedAndEndsTheSecureChannel()
        {
            SCardHelper sch = new SCardHelper();
            try
            {
                List<SCardHelper.Reader> readers;
                sch.MSCardListReaders(out readers);
                SCardHelper.SCard sc = readers.Find(x => x.readerName == CardFixture.Reader).GetSCard();
                // the card's keys: the default, 16 zero bytes
                GP.GlobalPlatform gp = new GP.GlobalPlatform(sc.hCardHandle, new byte[16], new byte[16], new byte[16]);
                // One command over the secure channel succeeds first, showing that the channel is
                // open.
                Assert.Single(gp.listExecutableLoadFiles());

                // GET STATUS with a C-MAC of zeros
                byte[] r = sc.Transmit(Hex("84F240000A4F00000000000000000000"));
                // The card refuses the command with 6982, and from then on the channel's next
                // command fails with the same code, so the channel has ended.
                Assert.Equal("6982", SCardHelper.ToHex(r));
                SCARDException e = Assert.Throws<SCARDException>(() => gp.listExecutableLoadFiles());
                Assert.Equal(0x6982, e.rc);
                sc.Destruct();
            }
            finally
            {
                sch.Destruct();
            }
        }

        [Fact]
        public void ACapFileWhoseHeaderIsTooShortForItsAidLoadsNothing()
        {
            // AID length 9, but only 3 bytes of AID
            byte[] header = Component(1, new byte[] { 0xDE, 0xCA, 0xFF, 0xED, 1, 2, 4, 0, 1, 9, 0xA0, 0x00, 0x00 });
            string cap = Cap("short.cap", header, 4);

            // Array.Copy refuses; the program ends on the exception
            Assert.Contains("Unhandled Exception:\nSystem.ArgumentException", Exe("loadcapfile", "-capfile", cap, "-reader", "0").Replace("\r", ""));
            // The card still lists only its own load file, so nothing from short.cap was loaded.
            string list = Exe("listapplets", "-reader", "0");
            Assert.Matches(@"Executable Load Files\n +C00000000000000001 +LOADED +- *\n\s*$", list.Replace("\r", ""));
        }
    }
}
