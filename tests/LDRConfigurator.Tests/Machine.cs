using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

// The tests share the process's registry and its WINAPI_SERVICES setting: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LDRConfigurator.Tests
{
    /// <summary>
    /// A machine for one test: the product's registry key (in the private registry the runner
    /// gives) with its install folder, the service control manager's state file with the
    /// replicator's service, and the form as Main makes it. Message boxes and the ordering dialog
    /// are answered from a list, and what they said is kept.
    /// </summary>
    public class Machine
    {
        public const string Key = @"SOFTWARE\Solbetec\SignOn Solutions 2012";
        public const string LdrKey = Key + @"\LDAP Directory Replicator";
        public readonly string dir = Path.Combine(Path.GetTempPath(), "ldr-tests-" + Guid.NewGuid().ToString("N"));
        public string Services { get { return Path.Combine(dir, "services"); } }
        public Form form;
        public readonly List<string> messages = new List<string>();
        public readonly Queue<string> answers = new Queue<string>();
        private System.Windows.Forms.Timer answerer;

        public Machine(string service = "DranolinLDR stopped auto")
        {
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            Directory.CreateDirectory(Path.Combine(dir, "key"));
            Environment.SetEnvironmentVariable("WINAPI_SERVICES", Services);
            File.WriteAllText(Services, service + "\n");
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Solbetec", false);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
                k.SetValue("path", dir + "/");
            // The installed product has this configurator's version, so no mismatch warning.
            using (RegistryKey c = Registry.LocalMachine.CreateSubKey(Key + @"\Components"))
                c.SetValue("Solbetec LDAP Directory Replicator 2012", FileVersion);
        }

        public static string FileVersion
        {
            get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(Solbetec.LDRConfigurator.LDRConfigurator).Assembly.Location).FileVersion; }
        }

        /// <summary>Runs a test on a thread of its own, so each has its own message queue.</summary>
        public static void OnUiThread(Action<Machine> test, string service = "DranolinLDR stopped auto")
        {
            Exception error = null;
            Thread t = new Thread(() =>
            {
                Machine m = new Machine(service);
                try { test(m); }
                catch (Exception e) { error = e; }
                finally { if (m.form != null && !m.form.IsDisposed) m.form.Dispose(); }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>Starts the form as Main does (no arguments) and waits for the splash to go.</summary>
        public Form Start()
        {
            if (answerer == null)
            {
                answerer = new System.Windows.Forms.Timer { Interval = 50 };
                answerer.Tick += Answer;
                answerer.Start();
            }
            form = new Solbetec.LDRConfigurator.LDRConfigurator();
            form.Show();
            Pump(2500);
            return form;
        }

        private void Answer(object sender, EventArgs e)
        {
            foreach (Form f in new List<Form>(OpenForms()))
            {
                if (!f.Visible || answers.Count == 0)
                    continue;
                if (f.GetType().Name == "MessageBoxForm")
                {
                    messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    string answer = answers.Dequeue();
                    foreach (Button b in (Button[])f.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f))
                        if (b != null && b.Text == answer)
                            b.PerformClick();
                }
                else if (f.Name == "frmOrderingInformation")
                {
                    messages.Add(f.Text);
                    answers.Dequeue();
                    ((Button)f.Controls["btnClose"]).PerformClick();
                }
            }
        }

        private static IEnumerable<Form> OpenForms()
        {
            foreach (Form f in Application.OpenForms)
                yield return f;
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public T Get<T>(string name)
        {
            return (T)typeof(Solbetec.LDRConfigurator.LDRConfigurator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Opens the tab that holds the control, as the user does before using it.</summary>
        private void Show(Control c)
        {
            for (Control p = c; p != null; p = p.Parent)
                if (p is TabPage)
                    Get<TabControl>("tabControl1").SelectedTab = (TabPage)p;
            Pump(50);
        }

        public void Click(string name)
        {
            object c = Get<object>(name);
            if (c is Control) Show((Control)c);
            if (c is Button) ((Button)c).PerformClick();
            else ((ToolStripItem)c).PerformClick();
            Pump(300);
        }

        /// <summary>Types the text and leaves the control as the user does: Validating, then
        /// Validated unless it was refused.</summary>
        public void Type(string name, string text)
        {
            Control c = Get<Control>(name);
            Show(c);
            c.Text = text;
            CancelEventArgs validating = new CancelEventArgs();
            typeof(Control).GetMethod("OnValidating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { validating });
            if (!validating.Cancel)
                typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
            Pump(100);
        }

        public static object Value(string key, string name)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                return k == null ? null : k.GetValue(name);
        }

        public static string[] SubKeys(string key)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                return k == null ? new string[0] : k.GetSubKeyNames();
        }
    }
}
