/*
 * Runs the RenriLix agent in a child process so that its Restart and Exit menu commands can end
 * processes without ending the test run. A host program is compiled at run time against the built
 * agent and started under mono in the agent's folder. The test drives it by writing a menu caption
 * into a file that the host polls. The agent's log is the only channel back: each start line
 * carries the process id in hex, which the test uses to tell the first process from the restarted
 * one and to kill any that are left.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using Xunit;

namespace RenriLix.Tests
{
    public class RestartExitTests : IClassFixture<ServiceFixture>
    {
        // Exit and Restart end the whole process, so the agent runs in a process of its own: a
        // host that builds it as the tests do and clicks the menu entry named in the file "click".
        const string HostSource = @"
using System; using System.IO; using System.Linq; using System.Reflection; using System.Threading; using System.Windows.Forms;
static class Host {
    [STAThread] static void Main(string[] args) {
        object rl = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(RenriLix.RenriLix));
        Thread clicker = new Thread(() => { while (true) {
            Thread.Sleep(100);
            if (!File.Exists(""click"")) continue;
            string text = File.ReadAllText(""click""); File.Delete(""click"");
            ContextMenuStrip cms = (ContextMenuStrip)typeof(RenriLix.RenriLix).GetField(""cms"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rl);
            cms.Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick(); } });
        clicker.IsBackground = true;
        clicker.Start();
        typeof(RenriLix.RenriLix).GetConstructor(new[] { typeof(string[]) }).Invoke(rl, new object[] { args });
    } }";

        /// <summary>
        /// Reports whether a process id still belongs to a live process; GetProcessById throws
        /// ArgumentException once no process has that id, which counts as not running.
        /// </summary>
        static bool Running(int pid)
        {
            try { return !Process.GetProcessById(pid).HasExited; }
            catch (ArgumentException) { return false; }
        }

        [Fact]
        public void RestartStartsANewAgentAndExitEndsIt()
        {
            using (Agent agent = new Agent())
            {
                agent.Script("Restarted", "1.0.0.0", "");
                // The host references the agent executable and its event assembly from the build
                // output folder, plus the framework assemblies its source uses.
                CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Windows.Forms.dll", Path.Combine(ServiceFixture.Bin, "RenriLix.exe"), Path.Combine(ServiceFixture.Bin, "RenriLixEvent.dll") });
                cp.GenerateExecutable = true;
                cp.OutputAssembly = Path.Combine(agent.Root, "Host.exe");
                CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp, HostSource);
                Assert.False(cr.Errors.HasErrors);
                // MONO_PATH lets the agent's assemblies resolve from the build folder, and the
                // working directory is the agent's folder, where the host's clicker looks for the
                // relative file "click".
                ProcessStartInfo psi = new ProcessStartInfo("mono", cp.OutputAssembly);
                psi.UseShellExecute = false;
                psi.WorkingDirectory = agent.Bin;
                psi.EnvironmentVariables["MONO_PATH"] = ServiceFixture.Bin;
                Process first = Process.Start(psi);
                // Group 1 of each match is the first header field, the process id in hex, as the
                // comparison with first.Id below relies on; matches come in log order, so index 0
                // is the first start and index 1 the restart.
                Func<MatchCollection> starts = () => Regex.Matches(agent.LogText, @"<([0-9A-F]+):[0-9A-F]+:RenriLix\.ctor:5> +--- RenriLix starting");
                string click = Path.Combine(agent.Bin, "click");
                try
                {
                    Assert.True(Agent.WaitFor(() => agent.LogText.Contains("Loading done, Success: 1")), agent.LogText);
                    // The click is sent only after the first load has finished, so the menu that
                    // the host searches is already filled.
                    File.WriteAllText(click, "Restart");
                    Assert.True(first.WaitForExit(30000));
                    // Two load lines mean that the process started by Restart has also finished
                    // loading.
                    Assert.True(Agent.WaitFor(() => Regex.Matches(agent.LogText, "Loading done, Success: 1").Count == 2), agent.LogText);
                    int second = Convert.ToInt32(starts()[1].Groups[1].Value, 16);
                    Assert.Equal(first.Id, Convert.ToInt32(starts()[0].Groups[1].Value, 16));
                    Assert.NotEqual(first.Id, second);
                    Assert.True(Running(second));

                    File.WriteAllText(click, "Exit");
                    Assert.True(Agent.WaitFor(() => !Running(second)));
                    Assert.DoesNotContain("RenriLix exiting", agent.LogText);
                }
                finally
                {
                    // Kills every agent process that the log shows as started and still running,
                    // so a failed assertion leaves none behind; ids come from the log because the
                    // test never started the restarted process itself.
                    foreach (Match m in starts())
                        if (Running(Convert.ToInt32(m.Groups[1].Value, 16)))
                            Process.GetProcessById(Convert.ToInt32(m.Groups[1].Value, 16)).Kill();
                }
            }
        }
    }
}
