using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenriLix.Tests
{
    /// <summary>
    /// Starts the single sign-on service stand-in (logon mode SmartCard) on a pipe of its own for
    /// all tests, and points the scripts' mshtml reference at bin/.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private Process service;

        public ServiceFixture()
        {
            string pipe = "RenriLixTests" + Process.GetCurrentProcess().Id;
            Environment.SetEnvironmentVariable("SSO_SERVICE_PIPE", pipe);
            Environment.SetEnvironmentVariable("ProgramFiles", Bin);
            ProcessStartInfo psi = new ProcessStartInfo("mono", Path.Combine(Bin, "SSOService.exe"));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.EnvironmentVariables["SSO_LOGON_MODE"] = "SmartCard";
            service = Process.Start(psi);
            service.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            service.Kill();
        }
    }

    /// <summary>
    /// One agent's folders (bin, scripts, log) in a fresh temporary root; bin links the assemblies
    /// the scripts are compiled against, as the agent finds them in its working directory.
    /// </summary>
    public class Agent : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "renrilix-" + Guid.NewGuid().ToString("N"));
        public readonly string Suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
        public object RenriLix;
        private Exception failure;

        public Agent()
        {
            foreach (string dir in new string[] { "bin", "scripts", "log" })
                Directory.CreateDirectory(Path.Combine(Root, dir));
            foreach (string dll in new string[] { "RenriLixEvent.dll", "Interop.SHDocVw.dll" })
                File.Copy(Path.Combine(ServiceFixture.Bin, dll), Path.Combine(Root, "bin", dll));
        }

        public string Bin { get { return Path.Combine(Root, "bin"); } }
        public string LogText { get { return Read(Path.Combine(Root, "log", "renrilix.log")); } }
        public string History { get { return Read(Path.Combine(Bin, "browser.txt.history")); } }

        public static string Read(string file)
        {
            if (!File.Exists(file))
                return "";
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(fs).ReadToEnd();
        }

        /// <summary>
        /// Writes scripts/Name.cs, the class RenriLix.Name (made unique per agent, as the scripts
        /// of all agents load into this one AppDomain), with body inside eventInit.
        /// </summary>
        public string Script(string name, string version, string body)
        {
            name += Suffix;
            File.WriteAllText(Path.Combine(Root, "scripts", name + ".cs"),
                "[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")]\n" +
                "namespace RenriLix { public class " + name + " : SSOScript {\n" +
                "public override void eventInit(IRenriLix rl, Log log) {\n" + body + "\n} } }\n");
            return name;
        }

        /// <summary>
        /// Starts the agent with its constructor, as Main does, on a thread of its own in bin;
        /// the object is made first so the test can see its menu. Returns when the message loop
        /// is about to run.
        /// </summary>
        public void Start(params string[] args)
        {
            Directory.SetCurrentDirectory(Bin);
            RenriLix = FormatterServices.GetUninitializedObject(typeof(global::RenriLix.RenriLix));
            ConstructorInfo ctor = typeof(global::RenriLix.RenriLix).GetConstructor(new Type[] { typeof(string[]) });
            Thread thread = new Thread(() =>
            {
                try { ctor.Invoke(RenriLix, new object[] { args }); }
                catch (TargetInvocationException e) { failure = e.InnerException; }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(WaitFor(() => Field("windowEventsThread") != null || !thread.IsAlive), "no message loop: " + LogText);
            Assert.True(failure == null, failure + "");
            Thread.Sleep(300);
        }

        /// <summary>
        /// Stops the window events (the log path is relative to the working directory, which the
        /// next agent changes) and removes the folders.
        /// </summary>
        public void Dispose()
        {
            if (RenriLix != null && Field("windowEventsThread") != null)
                ((Thread)Field("windowEventsThread")).Abort();
            // the working directory is in bin, which goes with the folders
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Root, true);
        }

        public object Field(string name)
        {
            return typeof(global::RenriLix.RenriLix).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(RenriLix);
        }

        public string[] Menu()
        {
            return ((ContextMenuStrip)Field("cms")).Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
        }

        public ToolStripItem Item(string text)
        {
            return ((ContextMenuStrip)Field("cms")).Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        /// <summary>
        /// Clicks a menu entry on the agent's own thread, as a click in the tray menu runs.
        /// </summary>
        public void Click(string text)
        {
            ((ContextMenuStrip)Field("cms")).Invoke(new MethodInvoker(Item(text).PerformClick));
        }

        /// <summary>
        /// Appends lines to the browser stand-in's command file and waits until it has read them.
        /// </summary>
        public void Browse(params string[] lines)
        {
            string commands = Path.Combine(Bin, "browser.txt");
            int before = History.Split('\n').Length;
            File.AppendAllText(commands, string.Join("\n", lines) + "\n");
            int navigations = lines.Count(l => l.StartsWith("navigate"));
            Assert.True(WaitFor(() => History.Split('\n').Length >= before + navigations), History);
            Thread.Sleep(300);
        }

        public static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            return done();
        }
    }
}
