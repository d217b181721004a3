/*
 * Runs a tray application that compiles C# scripts found in scriptsPath, loads each resulting
 * assembly as an SSOScript and hands browser navigation events to its OnE… raise methods, which
 * may change the navigation through the ref values copied back. The shared flag ssoDisabled gates
 * all three browser event relays and the window-event polling loop, and the tray menu toggles it;
 * scriptsLoaded decides whether the Load scripts entry is still shown. Scripts are compiled first
 * and loaded second, and displayTrayMenu rebuilds the menu from ssoScripts after loading. Restart,
 * restart without scripts and exit all end the process with Kill after hiding the tray icon.
 */
using System;
using SHDocVw;
using System.IO;
using System.Collections;
using System.Runtime.Remoting;
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using Solbetec;
using System.Threading;
using IInterOp;
namespace RenriLix
{
    public partial class RenriLix : IRenriLix
    {
        /// <summary>
        /// When true, the three browser event relays return without raising anything and the
        /// polling loop skips its check; set by --startDisabled and by the Disable tray item.
        /// </summary>
        private bool ssoDisabled = false;
        /// <summary>
        /// Cleared by the --dontLoadScriptsOnStartup argument.
        /// </summary>
        private bool loadScriptsOnStartup = true;
        /// <summary>
        /// Set only after loadScriptAssemblies returns without throwing; hides the Load scripts
        /// entry on each menu rebuild.
        /// </summary>
        private bool scriptsLoaded = false;
        private NotifyIcon notifyIcon;
        ContextMenuStrip cms = new ContextMenuStrip();
        private ToolStripMenuItem tsmiDisable;
        private ToolStripMenuItem tsmiRestartWithoutScripts;
        private ToolStripMenuItem tsmiLoadScripts;
        private ToolStripSeparator tsmiSeperator1;
        Thread windowEventsThread;
        private string rootPath = "";
        private string scriptsPath = "";
        private string binPath = "";
        private string logPath = "";
        /// <summary>
        /// Each loaded SSOScript is stored as both key and value, so the table acts as a set of
        /// script instances; Hashtable gives no defined enumeration order, so the menu order of
        /// scripts is not fixed.
        /// </summary>
        private Hashtable ssoScripts = new Hashtable();
        private Hashtable ieWindows = new Hashtable();
        private ShellWindowsClass shws = new ShellWindowsClass();
        Mutex ieWindowsMutex = new System.Threading.Mutex();
        Log log;
        IInterOp.LogonMode logonMode;
        public override LogonMode getLogonMode()
        {
            return logonMode;
        }

        private string ProcessDir()
        {
            string fn = Process.GetCurrentProcess().MainModule.FileName;
            return System.IO.Path.GetDirectoryName(fn);
        }
        /// <summary>
        /// Copies the COM event data into an args object, raises OnENavigateComplete2, then writes
        /// args.e back so a handler may replace it; exceptions are logged instead of being passed
        /// back to the caller.
        /// </summary>
        private void NavigateComplete2EventHandler(object sender, ref object e)
        {
            // While disabled, the ref value is left exactly as received.
            if (ssoDisabled)
                return;
            ENavigateComplete2EventArgs args = new ENavigateComplete2EventArgs();
            args.sender = sender;
            args.e = e;
            try
            {
                this.OnENavigateComplete2(args);
            }
            catch (Exception ex)
            {
                log.send(Log.LogLevel.ERROR, "NavigateComplete2EventHandler Exception: " + ex.ToString());
            }
            // Runs even after a handler threw, so any value set before the exception is kept.
            e = args.e;
        }
        /// <summary>
        /// Same pattern as the NavigateComplete2 relay, applied to every ref parameter: a handler
        /// can rewrite the URL, headers or post data, or set Cancel to true to stop the navigation.
        /// </summary>
        private void BeforeNavigate2EventHandler(object pDisp
            , ref object URL
            , ref object Flags
            , ref object TargetFrameName
            , ref object PostData
            , ref object Headers
            , ref bool Cancel)
        {
            if (ssoDisabled)
                return;
            EBeforeNavigate2EventArgs args = new EBeforeNavigate2EventArgs();
            args.pDisp = pDisp;
            args.URL = URL;
            args.Flags = Flags;
            args.TargetFrameName = TargetFrameName;
            args.PostData = PostData;
            args.Headers = Headers;
            args.Cancel = Cancel;
            try
            {
                this.OnEBeforeNavigate2(args);
            }
            catch (Exception ex)
            {
                log.send(Log.LogLevel.ERROR, "BeforeNavigate2EventHandler Exception: " + ex.ToString());
            }
            // Copied back in all cases; when no handler changed anything, each parameter receives
            // its own value again.
            URL = args.URL;
            Flags = args.Flags;
            TargetFrameName = args.TargetFrameName;
            PostData = args.PostData;
            Headers = args.Headers;
            Cancel = args.Cancel;

        }
        /// <summary>
        /// Relays DocumentComplete the same way; only URL is passed back.
        /// </summary>
        private void DocumentCompleteEventHandler(object pDisp
            , ref object URL)
        {
            if (ssoDisabled)
                return;
            EDocumentCompleteEventArgs args = new EDocumentCompleteEventArgs();
            args.pDisp = pDisp;
            args.URL = URL;
            try
            {
                this.OnEDocumentComplete(args);
            }
            catch (Exception ex)
            {
                log.send(Log.LogLevel.ERROR, "DocumentCompleteEventHandler Exception: " + ex.ToString());
            }
            URL = args.URL;
        }
        /// <summary>
        /// Builds one assembly per .cs file in scriptsPath. Most references are named without a
        /// path, while the mshtml interop gets a full path built from %ProgramFiles%. A file that
        /// fails to compile is counted and its errors logged, and the loop goes on to the next
        /// file.
        /// </summary>
        private void compileScripts()
        {
            CSharpCodeProvider provider = (CSharpCodeProvider)CodeDomProvider.CreateProvider("CSharp");
            CompilerParameters cp = new CompilerParameters();
            cp.ReferencedAssemblies.Add("System.dll");
            cp.ReferencedAssemblies.Add("RenriLixEvent.dll");
            cp.ReferencedAssemblies.Add("Interop.SHDocVw.dll");
            cp.ReferencedAssemblies.Add("Accessibility.dll");
            string mshtmlPath = Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\Microsoft.NET\Primary Interop Assemblies\Microsoft.mshtml.dll").Replace('\\', Path.DirectorySeparatorChar);
            cp.ReferencedAssemblies.Add(mshtmlPath);
            // Throws if scriptsPath does not exist; the Load scripts handler catches and logs
            // that.
            string[] sfiles = Directory.GetFiles(scriptsPath, "*.cs");

            if (sfiles.Length == 0)
            {
                log.send("No script sources found!");
                return;
            }
            log.send(String.Format("Compile starting for {0} script(s)", sfiles.Length));
            int compileSuccess = 0;
            int compileErrors = 0;
            foreach (string srcfn in sfiles)
            {
                // Example: <scripts>\Foo.cs gives progName <scripts>\Foo, asmName Foo and output
                // <scripts>\Foo.dll; the last dot always belongs to the extension because the
                // search pattern requires .cs.
                string progName = srcfn.Substring(0, srcfn.LastIndexOf("."));
                string asmName = progName.Substring(progName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                log.send(String.Format("Compiling script: '{0}', Assembly: 'RenriLix.{1}'", srcfn, asmName));

                // The class to load is named after the file, so Foo.cs must declare the class
                // RenriLix.Foo.
                cp.MainClass = asmName;
                // The same CompilerParameters object is reused, so MainClass and OutputAssembly
                // are overwritten for each file.
                cp.OutputAssembly = progName + ".dll";
                // Removing the old DLL first means a source that now fails to compile leaves no
                // stale assembly for loadScriptAssemblies to pick up; File.Delete does nothing
                // when the file is absent.
                File.Delete(cp.OutputAssembly);
                CompilerResults cr = provider.CompileAssemblyFromFile(cp, srcfn);
                if (cr.Errors.HasErrors)
                {
                    compileErrors++;
                    foreach (CompilerError err in cr.Errors)
                    {
                        log.send(Log.LogLevel.ERROR, srcfn + ": " + err.ToString());
                    }
                }
                else
                {
                    compileSuccess++;
                }
            }
            log.send(String.Format("Compile done, Success: {0}, Errors: {1}", compileSuccess, compileErrors));

        }
        private void loadScriptAssemblies()
        {
            string[] dllFiles = Directory.GetFiles(scriptsPath, "*.dll");
            if (dllFiles.Length == 0)
            {
                log.send(Log.LogLevel.ERROR, "No script assemblies found!");
                return;
            }
            log.send("Loading scripts");
            int assemblyLoadSuccess = 0;
            int assemblyLoadErrors = 0;
            foreach (string fn in dllFiles)
            {
                // Keeps only names ending in .dll, in any letter case.
                if (fn.EndsWith(".dll", StringComparison.CurrentCultureIgnoreCase))
                {
                    try
                    {
                        string typename = fn.Substring(0, fn.LastIndexOf("."));
                        typename = typename.Substring(typename.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        // Creates the type by name from that file in the current AppDomain; a
                        // missing type or a failed cast throws, and the file is counted as an
                        // error.
                        SSOScript script = (SSOScript)AppDomain.CurrentDomain.CreateInstanceFromAndUnwrap(fn, "RenriLix." + typename);
                        script.typeName = typename;
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(fn);
                        script.fileVersion = fvi.FileVersion;
                        // Added before eventInit, so a script whose eventInit throws stays in the
                        // table and in the menu, yet is also counted as an error.
                        ssoScripts.Add(script, script); // use the Script Class as an Index
                        script.eventInit(this, log);
                        log.send(string.Format("Loading '{0}' Success", fn));
                        assemblyLoadSuccess++;
                    }
                    catch (Exception ex)
                    {
                        assemblyLoadErrors++;
                        log.send(Log.LogLevel.ERROR, string.Format("Exception while load script assembly '{0}': {1}", fn, ex.ToString()));
                    }
                }
            }
            log.send(String.Format("Loading done, Success: {0}, Errors: {1}", assemblyLoadSuccess, assemblyLoadErrors));
        }
        /// <summary>
        /// Always returns false after logging the session id.
        /// </summary>
        private bool checkIfAlreadyRunning()
        {
            Process[] ps = Process.GetProcessesByName("RenriLix.exe");
            log.send("SessionId: " + Process.GetCurrentProcess().SessionId.ToString());
            return false;
        }
        /// <summary>
        /// Rebuilds the whole context menu and creates fresh item objects on every call, so the
        /// tsmi fields point at the latest menu. Order: one label per loaded script, a hidden
        /// separator and a hidden restart-without-scripts item that a shift-click reveals, Load
        /// scripts (hidden once scripts are loaded), the Disable check item mirroring ssoDisabled,
        /// then Restart and Exit.
        /// </summary>
        private void displayTrayMenu()
        {
            cms.Items.Clear();
            foreach (SSOScript s in ssoScripts.Values)
            {
                // Plain labels with no click handler.
                cms.Items.Add(s.typeName + " / " + s.fileVersion);
            }
            tsmiSeperator1 = new ToolStripSeparator();
            tsmiSeperator1.Visible = false;
            cms.Items.Add(tsmiSeperator1);
            tsmiLoadScripts = new ToolStripMenuItem();
            tsmiLoadScripts.Text = "Load scripts";
            tsmiLoadScripts.Click += new EventHandler(trayMenuLoadScripts_Click);
            cms.Items.Add(tsmiLoadScripts);
            if (scriptsLoaded)
                tsmiLoadScripts.Visible = false;
            tsmiRestartWithoutScripts = new ToolStripMenuItem();
            tsmiRestartWithoutScripts.Text = "Restart without loading scripts";
            tsmiRestartWithoutScripts.Click += new EventHandler(trayMenuRestartWithoutLoadingScripts_Click);
            tsmiRestartWithoutScripts.Visible = false;
            cms.Items.Add(tsmiRestartWithoutScripts);
            cms.Items.Add("-");
            tsmiDisable = new ToolStripMenuItem();
            tsmiDisable.Checked = ssoDisabled;
            tsmiDisable.Text = "Disable Single SignOn";
            tsmiDisable.Click += new EventHandler(trayMenuDisable_Click);
            cms.Items.Add(tsmiDisable);
            cms.Items.Add("-");
            ToolStripMenuItem tsmi = new ToolStripMenuItem();
            tsmi.Text = "Restart";
            tsmi.Click += new EventHandler(trayMenuRestart_Click);
            cms.Items.Add(tsmi);
            tsmi = new ToolStripMenuItem();
            tsmi.Text = "Exit";
            tsmi.Click += new EventHandler(trayMenuExit_Click);
            cms.Items.Add(tsmi);
        }
        /// <summary>
        /// Must run before any tray handler, since they all use notifyIcon and the tsmi fields set
        /// up here. The first icon follows ssoDisabled, so --startDisabled shows the disabled icon
        /// from the start.
        /// </summary>
        private void displayTray()
        {
            notifyIcon = new NotifyIcon();
            notifyIcon.MouseDown += new MouseEventHandler(notifyIcon_Click);

            if (!ssoDisabled)
            {
                notifyIcon.Icon = RenriLixResource.IconTrayEnabled;
            }
            else
            {
                notifyIcon.Icon = RenriLixResource.IconTrayDisabled;
            }
            notifyIcon.Text = "Solbetec Single SignOn";
            notifyIcon.Visible = true;
            notifyIcon.ContextMenuStrip = cms;
            displayTrayMenu();
        }
        private void notifyIcon_Click(object sender, MouseEventArgs e)
        {
            // Shift is read at the moment of the mouse press and decides whether the two hidden
            // entries are shown.
            if (KeyboardInfo.GetKeyState(Keys.ShiftKey).IsPressed)
            {
                this.tsmiSeperator1.Visible = true;
                this.tsmiRestartWithoutScripts.Visible = true;
            }
            else
            {
                this.tsmiSeperator1.Visible = false;
                this.tsmiRestartWithoutScripts.Visible = false;
            }
            using (Bitmap bmp = new Bitmap(100, 100))
                cms.DrawToBitmap(bmp, new Rectangle(0, 0, 100, 100));
        }
        /// <summary>
        /// Starts a new copy of the entry executable with --dontLoadScriptsOnStartup in rootPath,
        /// then kills this process.
        /// </summary>
        private void trayMenuRestartWithoutLoadingScripts_Click(object sender, System.EventArgs e)
        {
            string fn = Assembly.GetEntryAssembly().Location;
            Process p = new Process();
            p.StartInfo.FileName = fn;
            p.StartInfo.Arguments = "--dontLoadScriptsOnStartup";
            p.StartInfo.WorkingDirectory = this.rootPath;
            p.Start();
            // Hidden first because a killed process gets no chance to remove its tray icon.
            notifyIcon.Visible = false;
            Process.GetCurrentProcess().Kill();
        }
        /// <summary>
        /// A compile failure is only logged, so loading still runs and may pick up DLLs left from
        /// an earlier compile. A load failure returns before scriptsLoaded is set, which leaves the
        /// entry available for another try; per-file load errors are handled inside
        /// loadScriptAssemblies and never reach this catch.
        /// </summary>
        private void trayMenuLoadScripts_Click(object sender, System.EventArgs e)
        {
            if (!this.scriptsLoaded)
            {
                try
                {
                    compileScripts();
                }
                catch (Exception ex)
                {
                    log.send(Log.LogLevel.ERROR, "compileScripts failed with Exception: " + ex.ToString());
                }
                try
                {
                    loadScriptAssemblies();
                }
                catch (Exception ex)
                {
                    log.send(Log.LogLevel.ERROR, "loadScriptAssemblies failed with Exception: " + ex.ToString());
                    return;
                }

                this.scriptsLoaded = true;
                this.tsmiLoadScripts.Visible = false;
            }
            // Rebuilds the menu so the newly loaded scripts are listed.
            this.displayTrayMenu();
        }
        private void trayMenuExit_Click(object sender, System.EventArgs e)
        {
            notifyIcon.Visible = false;
            Process.GetCurrentProcess().Kill();
        }
        private void trayMenuRestart_Click(object sender, System.EventArgs e)
        {
            string fn = Assembly.GetEntryAssembly().Location;
            Process p = new Process();
            p.StartInfo.FileName = fn;
            p.StartInfo.WorkingDirectory = this.rootPath;
            p.Start();
            notifyIcon.Visible = false;
            Process.GetCurrentProcess().Kill();
        }
        /// <summary>
        /// Flips ssoDisabled and keeps the icon and the check mark in step with it; the relays and
        /// the polling loop see the new value on their next event or pass.
        /// </summary>
        private void trayMenuDisable_Click(object sender, System.EventArgs e)
        {
            if (!ssoDisabled)
            {
                ssoDisabled = true;
                notifyIcon.Icon = RenriLixResource.IconTrayDisabled;
            }
            else
            {
                ssoDisabled = false;
                notifyIcon.Icon = RenriLixResource.IconTrayEnabled;
            }
            tsmiDisable.Checked = ssoDisabled;
        }
        /// <summary>
        /// Arguments are matched exactly and case-sensitively; unknown ones are ignored and later
        /// ones win, e.g. --startDisabled --startEnabled leaves SSO enabled.
        /// </summary>
        private void parseCMDArguments(string[] args)
        {
            bool displayHelp = false;
            foreach (string arg in args)
            {
                try
                {
                    if ((arg == "/?") || (arg == "-?"))
                    {
                        displayHelp = true;
                    }
                    else if (arg.StartsWith("--"))
                    {
                        string s = arg.Substring(2);
                        if (s == "help")
                        {
                            displayHelp = true;
                        }
                        else if (s == "startDisabled")
                        {
                            ssoDisabled = true;
                        }
                        else if (s == "startEnabled")
                        {
                            ssoDisabled = false;
                        }
                        else if (s == "dontLoadScriptsOnStartup")
                        {
                            loadScriptsOnStartup = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Loops forever: on each pass, when enabled and EWindowUsed returns true, it raises
        /// OnEWindow with empty args. Any exception is logged and the loop keeps going, then it
        /// sleeps for windowEventInterval.
        /// </summary>
        private void windowEventsThreadProc()
        {
            while (true)
            {
                try
                {
                    if (!this.ssoDisabled)
                    {
                        if (this.EWindowUsed())
                            this.OnEWindow(new EWindowEventArgs());
                    }

                }
                catch (Exception ex)
                {
                    log.send(Log.LogLevel.ERROR, "WindowEventHandler Exception: " + ex.ToString());
                }
                Thread.Sleep(this.windowEventInterval);
            }            
        }
        private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        // --- M A I N ---
        public RenriLix(string[] args)
        {
            // rootPath is still empty here, so the log path is relative to the working directory.
            log = new Log(this.rootPath + @"..\log\renrilix.log");
            log.send("--- RenriLix starting [Version: {0}] ---", System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString());
            // Exceptions from run are logged here; only those thrown outside run, such as by
            // creating or writing the log, reach Main.
            try
            {
                run(args);
            }
            catch (Exception exc)
            {
                log.send(exc.ToString());
            }
            log.send("--- RenriLix exiting ---");
        }
        [STAThread]
        static void Main(string[] args)
        {
            // Calls the constructor 20 times in all, with 500 ms between passes; a pass counts
            // whether it throws or returns. The message box afterwards shows the last caught
            // message, which is empty if nothing was caught.
            int retryCount = 0;
            string exceptionMessage = "";
            while (retryCount < 20)
            {
                try
                {
                    // start
                    new RenriLix(args);
                }
                catch (Exception ex)
                {
                    // Messages containing this text wait an extra 5 seconds before the next
                    // attempt.
                    if (ex.Message.Contains("8007000"))
                    {
                        // windows not stable
                        Thread.Sleep(5000);
                    }
                    exceptionMessage = ex.Message;
                }
                retryCount++;
                Thread.Sleep(500);
            }

            MessageBox.Show("Exception occoured while starting RenriLix: " + exceptionMessage);
        }
    }
}
