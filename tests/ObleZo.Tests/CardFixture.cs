using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GlobalPlatformLib.PCSC;
using Xunit;

// One virtual card on one vpcd port: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObleZo.Tests
{
    [CollectionDefinition("card")]
    public class CardCollection : ICollectionFixture<CardFixture> { }

    /// <summary>
    /// pcscd (started here if it is not running; needs root and vsmartcard-vpcd) and the virtual
    /// card (bin/VirtualCard.exe) in the first vpcd reader, "Virtual PCD 00 00", with a fresh state
    /// file per test; PKCS#12 files made with openssl; and ObleZo's Program run as the executable
    /// runs it (mono ObleZo.exe), its console output captured.
    /// </summary>
    public class CardFixture : IDisposable
    {
        public const string Reader = "Virtual PCD 00 00";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "oblezo-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Bin = Path.GetDirectoryName(typeof(CardFixture).Assembly.Location);
        Process pcscd, card;

        public CardFixture()
        {
            Directory.CreateDirectory(Dir);
            if (!PcscdAnswers())
            {
                pcscd = Start("pcscd", "--foreground");
                Wait(PcscdAnswers, "pcscd with the vpcd reader");
            }
            foreach (string name in new[] { "alice", "bob" })
            {
                Exec("openssl", "req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=" + name + "/O=Test -keyout " + name + ".key -out " + name + ".crt");
                // algorithms Mono's PKCS#12 reader knows
                Exec("openssl", "pkcs12 -export -inkey " + name + ".key -in " + name + ".crt -out " + name + ".p12 -passout pass:secret -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            }
        }

        public string P12(string name) { return Path.Combine(Dir, name + ".p12"); }

        static Process Start(string file, string args)
        {
            ProcessStartInfo si = new ProcessStartInfo(file, args);
            si.UseShellExecute = false;
            si.RedirectStandardOutput = true;
            si.RedirectStandardError = true;
            Process p = Process.Start(si);
            p.OutputDataReceived += delegate { };
            p.ErrorDataReceived += delegate { };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        void Exec(string file, string args)
        {
            ProcessStartInfo si = new ProcessStartInfo(file, args);
            si.UseShellExecute = false;
            si.WorkingDirectory = Dir;
            si.RedirectStandardError = true;
            using (Process p = Process.Start(si))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        static bool Poll(Func<bool> done)
        {
            for (int i = 0; i < 200; i++)
            {
                if (done())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        static void Wait(Func<bool> done, string what)
        {
            if (!Poll(done))
                throw new TimeoutException("No " + what + " after 20 s");
        }

        static bool PcscdAnswers()
        {
            try
            {
                SCardHelper sch = new SCardHelper();
                List<SCardHelper.Reader> readers;
                sch.MSCardListReaders(out readers);
                sch.Destruct();
                return readers != null && readers.Exists(r => r.readerName == Reader);
            }
            catch (SCARDException)
            {
                return false;
            }
        }

        /// <summary>The card in the reader: true, absent: false.</summary>
        public static bool CardPresent()
        {
            SCardHelper sch = new SCardHelper();
            try
            {
                List<SCardHelper.Reader> readers;
                sch.MSCardListReaders(out readers);
                SCardHelper.SCard sc = readers.Find(r => r.readerName == Reader).GetSCard();
                sc.Destruct();
                return true;
            }
            catch (SCARDException e)
            {
                // held exclusively by someone else: it is there
                return e.rc == unchecked((int)SCardHelper.SCARD_RC.SCARD_E_SHARING_VIOLATION);
            }
            finally
            {
                sch.Destruct();
            }
        }

        /// <summary>A new card (fresh state file) in the reader; args are the card's settings.</summary>
        public void InsertCard(params string[] args)
        {
            RemoveCard();
            string state = Path.Combine(Dir, "card.state");
            File.Delete(state);
            string cardArgs = "\"" + Path.Combine(Bin, "VirtualCard.exe") + "\" --state \"" + state + "\" " + string.Join(" ", args);
            card = Start("mono", cardArgs);
            // pcscd's vpcd reader at times misses a card that comes back soon after a program held
            // the last one exclusively: the fixture's own pcscd is then started again.
            if (pcscd != null && !Poll(CardPresent))
            {
                card.Kill();
                card.WaitForExit();
                pcscd.Kill();
                pcscd.WaitForExit();
                pcscd = Start("pcscd", "--foreground");
                Wait(PcscdAnswers, "pcscd with the vpcd reader");
                card = Start("mono", cardArgs);
            }
            Wait(CardPresent, "virtual card in " + Reader);
        }

        public void RemoveCard()
        {
            if (card == null)
                return;
            if (!card.HasExited)
                card.Kill();
            card.WaitForExit();
            card = null;
            Wait(() => !CardPresent(), "removal of the card");
        }

        /// <summary>Runs "mono ObleZo.exe args" (no console input) and gives what it printed.</summary>
        public string Run(params string[] args)
        {
            using (Process p = StartObleZo(args))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public Process StartObleZo(params string[] args)
        {
            List<string> quoted = new List<string> { "\"" + Path.Combine(Bin, "ObleZo.exe") + "\"" };
            foreach (string a in args)
                quoted.Add("\"" + a + "\"");
            ProcessStartInfo si = new ProcessStartInfo("mono", string.Join(" ", quoted));
            si.UseShellExecute = false;
            si.RedirectStandardInput = true;
            si.RedirectStandardOutput = true;
            si.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process p = Process.Start(si);
            p.StandardInput.Close();
            return p;
        }

        public void Dispose()
        {
            RemoveCard();
            if (pcscd != null && !pcscd.HasExited)
            {
                pcscd.Kill();
                pcscd.WaitForExit();
            }
            Directory.Delete(Dir, true);
        }
    }
}
