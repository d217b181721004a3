// Stand-in: replaces Internet Explorer's shell windows (the SHDocVw interop assembly,
// Interop.SHDocVw.dll). Its browser windows are opened and navigated from outside the program by
// lines appended to a command file, the setting SHDOCVW_COMMANDS (by default browser.txt in the
// working directory):
//   open                 opens window n (numbered from 1) and raises WindowRegistered
//   navigate <n> <url>   raises BeforeNavigate2, then, unless a handler set Cancel, goes to the
//                        URL as the handlers left it and raises NavigateComplete2, DocumentComplete
//   close <n>            closes window n and raises WindowRevoked
// Each navigation is recorded in <command file>.history ("<n> <url>" or "<n> canceled <url>").
// The file is read every 200 ms on the thread that created the ShellWindowsClass, from its
// message loop, as Internet Explorer's events reach the thread of its client.
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);
    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object pDisp, ref object URL);
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);
    public delegate void DShellWindowsEvents_WindowRegisteredEventHandler(int lCookie);
    public delegate void DShellWindowsEvents_WindowRevokedEventHandler(int lCookie);

    public class InternetExplorer
    {
        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        private Form form = new Form();
        private Label location = new Label();
        private string history;

        internal InternetExplorer(int hwnd, string history)
        {
            HWND = hwnd;
            this.history = history;
            form.Text = "Window " + hwnd;
            form.Size = new System.Drawing.Size(320, 80);
            location.Dock = DockStyle.Fill;
            location.Text = form.Text + ": about:blank";
            form.Controls.Add(location);
            form.Show();
        }

        public int HWND { get; private set; }
        public string LocationURL { get; private set; } = "about:blank";

        public void Navigate(string URL)
        {
            object url = URL, flags = 0, target = "", postData = null, headers = "";
            bool cancel = false;
            if (BeforeNavigate2 != null)
                BeforeNavigate2(this, ref url, ref flags, ref target, ref postData, ref headers, ref cancel);
            if (cancel)
            {
                File.AppendAllText(history, HWND + " canceled " + url + Environment.NewLine);
                return;
            }
            LocationURL = url.ToString();
            location.Text = form.Text + ": " + LocationURL;
            File.AppendAllText(history, HWND + " " + LocationURL + Environment.NewLine);
            if (NavigateComplete2 != null)
                NavigateComplete2(this, ref url);
            if (DocumentComplete != null)
                DocumentComplete(this, ref url);
        }

        public void Quit()
        {
            form.Close();
        }
    }

    public class ShellWindowsClass : IEnumerable
    {
        public event DShellWindowsEvents_WindowRegisteredEventHandler WindowRegistered;
        public event DShellWindowsEvents_WindowRevokedEventHandler WindowRevoked;

        private ArrayList windows = new ArrayList();
        private int lastWindow = 0;
        private string commands = Environment.GetEnvironmentVariable("SHDOCVW_COMMANDS") ?? "browser.txt";
        private long done;
        private Timer timer = new Timer();

        public ShellWindowsClass()
        {
            commands = Path.GetFullPath(commands);
            done = File.Exists(commands) ? new FileInfo(commands).Length : 0;
            timer.Interval = 200;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        public int Count
        {
            get { return windows.Count; }
        }

        public object Item(object index)
        {
            return windows[Convert.ToInt32(index)];
        }

        public IEnumerator GetEnumerator()
        {
            return ((ArrayList)windows.Clone()).GetEnumerator();
        }

        private InternetExplorer find(string hwnd)
        {
            foreach (InternetExplorer ie in windows)
                if (ie.HWND.ToString() == hwnd)
                    return ie;
            return null;
        }

        /// <summary>
        /// Runs the whole lines appended to the command file since the last tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (!File.Exists(commands) || new FileInfo(commands).Length <= done)
                return;
            string text;
            using (FileStream fs = new FileStream(commands, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(done, SeekOrigin.Begin);
                text = new StreamReader(fs).ReadToEnd();
            }
            int end = text.LastIndexOf('\n') + 1;
            done += System.Text.Encoding.UTF8.GetByteCount(text.Substring(0, end));
            foreach (string line in text.Substring(0, end).Split('\n'))
            {
                string[] words = line.Trim().Split(new char[] { ' ' }, 3);
                InternetExplorer ie = words.Length > 1 ? find(words[1]) : null;
                if (words[0] == "open")
                {
                    ie = new InternetExplorer(++lastWindow, commands + ".history");
                    windows.Add(ie);
                    if (WindowRegistered != null)
                        WindowRegistered(ie.HWND);
                }
                else if (words[0] == "navigate" && ie != null && words.Length == 3)
                {
                    ie.Navigate(words[2]);
                }
                else if (words[0] == "close" && ie != null)
                {
                    windows.Remove(ie);
                    ie.Quit();
                    if (WindowRevoked != null)
                        WindowRevoked(ie.HWND);
                }
            }
        }
    }
}
