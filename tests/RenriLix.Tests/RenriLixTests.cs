/*
 * Runs the RenriLix agent through Agent, with one ServiceFixture shared by the class's tests. Each
 * test writes C# scripts into the agent's script folder and starts the agent, with switches or
 * without. It then browses, clicks its menu items, and checks the log text, the menu entries, the
 * navigation history or private fields read through Field. Scripts hook events on rl and write
 * through log, so a log line that names a script shows that it received the event. Two tests work
 * outside a normal start: one drives LogToFile rotation directly, and one sets VallaNia.pipeName
 * to a name nothing serves.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace RenriLix.Tests
{
    public class RenriLixTests : IClassFixture<ServiceFixture>
    {
        // A script that logs each navigation it sees, naming itself.
        const string LogNavigations = "rl.EBeforeNavigate2 += delegate(object s, EBeforeNavigate2EventArgs e) { log.send(\"{0} saw {1}\", GetType().Name, e.URL); };";

        [Fact]
        public void StartLogsLogonModeAndLoadsScriptsIntoTheMenu()
        {
            using (Agent agent = new Agent())
            {
                string a = agent.Script("First", "1.2.3.4", LogNavigations);
                string b = agent.Script("Second", "2.0.0.1", LogNavigations);
                agent.Start();
                string log = agent.LogText;
                Assert.Contains("--- RenriLix starting", log);
                Assert.Contains("Logon mode: SmartCard, Single SignOn enabled", log);
                Assert.Contains("Compile done, Success: 2, Errors: 0", log);
                Assert.Contains("Loading done, Success: 2, Errors: 0", log);
                // The menu lists each loaded script as "name / version".
                Assert.Contains(a + " / 1.2.3.4", agent.Menu());
                Assert.Contains(b + " / 2.0.0.1", agent.Menu());
                // "Load scripts" is hidden once the scripts were loaded at start.
                Assert.False(agent.Item("Load scripts").Available);
                Assert.False(((System.Windows.Forms.ToolStripMenuItem)agent.Item("Disable Single SignOn")).Checked);
            }
        }

        [Fact]
        public void NavigationReachesBothScriptsWhichCancelOrRewriteIt()
        {
            using (Agent agent = new Agent())
            {
                // Canceler first logs each URL as it is (braces included), then as the others.
                string a = agent.Script("Canceler", "1.0.0.0", "rl.EBeforeNavigate2 += delegate(object s, EBeforeNavigate2EventArgs e) { log.send(\"as is: \" + e.URL); };" + LogNavigations +
                    "rl.EBeforeNavigate2 += delegate(object s, EBeforeNavigate2EventArgs e) { if (e.URL.ToString().Contains(\"blocked\")) e.Cancel = true; };");
                string b = agent.Script("Rewriter", "1.0.0.0", LogNavigations +
                    "rl.EBeforeNavigate2 += delegate(object s, EBeforeNavigate2EventArgs e) { if (e.URL.ToString().EndsWith(\"/login\")) e.URL = e.URL + \"?mode=\" + rl.getLogonMode(); };" +
                    "rl.EDocumentComplete += delegate(object s, EDocumentCompleteEventArgs e) { mshtml.IHTMLDocument2 doc = e.pDisp as mshtml.IHTMLDocument2; log.send(\"document {0}\", e.URL); };" +
                    "rl.EWindow += delegate(object s, EWindowEventArgs e) { log.send(\"window event\"); };" +
                    "rl.windowEventInterval = 100;");
                agent.Start();
                // The login URL gets "?mode=" plus the logon mode logged at start. The blocked URL
                // is recorded as canceled.
                agent.Browse("open", "navigate 1 http://intranet/login", "navigate 1 http://ads/blocked/{id}");
                Assert.Equal("1 http://intranet/login?mode=SmartCard\n1 canceled http://ads/blocked/{id}\n", agent.History.Replace("\r", ""));
                string log = agent.LogText;
                Assert.Contains(a + " saw http://intranet/login", log);
                Assert.Contains(b + " saw http://intranet/login", log);
                Assert.Contains("as is: http://ads/blocked/{id}", log);
                // Canceler's cancel does not keep Rewriter from seeing the blocked URL: every
                // script gets every navigation.
                Assert.Contains(b + " saw http://ads/blocked/{id}", log);
                Assert.DoesNotContain("Exception", log);
                Assert.Contains("document http://intranet/login?mode=SmartCard", log);
                // A canceled navigation never reaches DocumentComplete.
                Assert.DoesNotContain("document http://ads/blocked", log);
                Assert.Contains("window event", log);
            }
        }

        [Fact]
        public void StartDisabledWithoutScriptsThenLoadScriptsAndEnable()
        {
            using (Agent agent = new Agent())
            {
                string a = agent.Script("Late", "3.0.0.0", LogNavigations +
                    "rl.EWindow += delegate(object s, EWindowEventArgs e) { log.send(\"window event\"); };");
                // Disabled from the start and without loading, so the script is neither loaded nor
                // listed until "Load scripts" is clicked.
                agent.Start("--startDisabled", "--dontLoadScriptsOnStartup");
                Assert.Contains("Single SignOn disabled", agent.LogText);
                Assert.DoesNotContain("Loading scripts", agent.LogText);
                Assert.DoesNotContain(a + " / 3.0.0.0", agent.Menu());
                // A checked "Disable Single SignOn" item means single sign-on is off; each click
                // toggles ssoDisabled.
                Assert.True(((System.Windows.Forms.ToolStripMenuItem)agent.Item("Disable Single SignOn")).Checked);

                agent.Click("Load scripts");
                Assert.Contains("Loading done, Success: 1, Errors: 0", agent.LogText);
                Assert.Contains(a + " / 3.0.0.0", agent.Menu());
                Assert.False(agent.Item("Load scripts").Available);
                agent.Browse("open", "navigate 1 http://off/");
                Assert.DoesNotContain("saw http://off/", agent.LogText);
                // While disabled, loaded scripts get neither navigation nor window events.
                Assert.DoesNotContain("window event", agent.LogText);

                agent.Click("Disable Single SignOn");
                Assert.False((bool)agent.Field("ssoDisabled"));
                agent.Browse("navigate 1 http://on/");
                Assert.Contains(a + " saw http://on/", agent.LogText);
                // Window events do not come with a browse step, so the test polls until one is
                // logged.
                Assert.True(Agent.WaitFor(() => agent.LogText.Contains("window event")));

                agent.Click("Disable Single SignOn");
                agent.Browse("navigate 1 http://off-again/");
                // A second click turns single sign-on off again, and navigations stop reaching the
                // script.
                Assert.DoesNotContain("saw http://off-again/", agent.LogText);
            }
        }

        [Fact]
        public void ScriptWithCompileErrorIsLoggedAndTheOtherLoads()
        {
            using (Agent agent = new Agent())
            {
                string good = agent.Script("Good", "1.0.0.0", LogNavigations);
                string bad = agent.Script("Broken", "1.0.0.0", "rl.NoSuchEvent += null;");
                agent.Start();
                string log = agent.LogText;
                // The compile error names the script's .cs file and the unknown member; the other
                // script still compiles and loads.
                Assert.Matches(bad + @"\.cs: .*error CS\d+.*NoSuchEvent", log);
                Assert.Contains("Compile done, Success: 1, Errors: 1", log);
                Assert.Contains("Loading done, Success: 1, Errors: 0", log);
                Assert.Contains(good + " / 1.0.0.0", agent.Menu());
                Assert.DoesNotContain(bad + " / 1.0.0.0", agent.Menu());
            }
        }

        [Fact]
        public void ScriptThrowingInAHandlerIsLoggedAndTheNavigationGoesOn()
        {
            using (Agent agent = new Agent())
            {
                agent.Script("Thrower", "1.0.0.0", "rl.EBeforeNavigate2 += delegate(object s, EBeforeNavigate2EventArgs e) { throw new System.InvalidOperationException(\"script fault\"); };");
                agent.Start();
                agent.Browse("open", "navigate 1 http://a/");
                Assert.Contains("1 http://a/", agent.History);
                Assert.Matches("BeforeNavigate2EventHandler Exception: .*InvalidOperationException: script fault", agent.LogText);
            }
        }

        [Fact]
        public void ScriptWhoseClassIsNotNamedAfterItsFileIsALoadError()
        {
            using (Agent agent = new Agent())
            {
                string good = agent.Script("Named", "1.0.0.0", "");
                // Written by hand, so the class name does not match the file name. The file
                // compiles but fails to load.
                File.WriteAllText(Path.Combine(agent.Root, "scripts", "Misnamed" + agent.Suffix + ".cs"), "namespace RenriLix { public class Other" + agent.Suffix + " : SSOScript { public override void eventInit(IRenriLix rl, Log log) { } } }");
                agent.Start();
                Assert.Contains("Compile done, Success: 2, Errors: 0", agent.LogText);
                Assert.Matches("Exception while load script assembly '.*Misnamed" + agent.Suffix + @"\.dll'", agent.LogText);
                Assert.Contains("Loading done, Success: 1, Errors: 1", agent.LogText);
                // Of the menu texts holding " / ", only the named script's entry remains.
                Assert.Equal(new[] { good + " / 1.0.0.0" }, Array.FindAll(agent.Menu(), t => t.Contains(" / ")));
            }
        }

        [Fact]
        public void LogFileNamedWithoutFolderRotatesBesideIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                var log = new Solbetec.LogDispatcher();
                // The limit is small enough that eight lines rotate the file at least twice, and
                // the copies appear beside the file name given without a folder.
                log.logs.Add(new Solbetec.LogToFile("agent.log", 200, 2));
                for (int i = 0; i < 8; i++)
                    log.send(Solbetec.Log.LogLevel.INFO, "line {0}", i);
            }
            finally
            {
                // Restored in finally so that other tests keep their working folder.
                Environment.CurrentDirectory = cwd;
            }
            Assert.True(File.Exists(Path.Combine(dir, "agent01.log")));
            Assert.True(File.Exists(Path.Combine(dir, "agent02.log")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void WithoutTheServiceTheStartFailsAndIsLogged()
        {
            string pipe = VallaNia.pipeName;
            // A fresh name that nothing listens on; pipeName is static, so it is put back in
            // finally for the other tests.
            VallaNia.pipeName = "NoService" + Guid.NewGuid().ToString("N");
            try
            {
                using (Agent agent = new Agent())
                {
                    agent.Start();
                    // Start stops at the timeout before the window events thread is created and
                    // before anything is compiled.
                    Assert.Null(agent.Field("windowEventsThread"));
                    Assert.Matches("TimeoutException(.|\n)*--- RenriLix exiting ---", agent.LogText);
                    Assert.DoesNotContain("Compile starting", agent.LogText);
                }
            }
            finally
            {
                VallaNia.pipeName = pipe;
            }
        }
    }
}
