using System;
using SHDocVw;
using System.IO;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
namespace RenriLix
{
    public partial class RenriLix
    {
        /// <summary>
        /// Runs the agent until Exit: the paths (relative to the working directory, the bin
        /// folder), the logon mode from the single sign-on service, the tray icon, the scripts
        /// unless told not to, the hooks into every browser window, the window-event thread, and
        /// the message loop.
        /// </summary>
        private void run(string[] args)
        {
            parseCMDArguments(args);
            rootPath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;
            binPath = rootPath;
            scriptsPath = Path.Combine(rootPath, Path.Combine("..", "scripts"));
            logPath = Path.Combine(rootPath, Path.Combine("..", "log"));
            if (checkIfAlreadyRunning())
                return;
            VallaNia vallaNia = new VallaNia(log);
            logonMode = vallaNia.getLogonMode();
            log.send(String.Format("Logon mode: {0}, Single SignOn {1}", logonMode, ssoDisabled ? "disabled" : "enabled"));
            displayTray();
            if (loadScriptsOnStartup)
                trayMenuLoadScripts_Click(this, EventArgs.Empty);
            shws.WindowRegistered += new DShellWindowsEvents_WindowRegisteredEventHandler(shws_WindowRegistered);
            shws.WindowRevoked += new DShellWindowsEvents_WindowRevokedEventHandler(shws_WindowRevoked);
            shws_WindowRegistered(0);
            windowEventsThread = new Thread(new ThreadStart(windowEventsThreadProc));
            windowEventsThread.IsBackground = true;
            windowEventsThread.Start();
            Application.Run();
        }
        /// <summary>
        /// Hooks the browser windows not hooked yet; ieWindows holds them by window handle.
        /// </summary>
        private void shws_WindowRegistered(int lCookie)
        {
            ieWindowsMutex.WaitOne();
            try
            {
                foreach (InternetExplorer ie in shws)
                {
                    if (ieWindows.ContainsKey(ie.HWND))
                        continue;
                    ie.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(BeforeNavigate2EventHandler);
                    ie.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(NavigateComplete2EventHandler);
                    ie.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(DocumentCompleteEventHandler);
                    ieWindows.Add(ie.HWND, ie);
                    log.send("Browser window hooked: " + ie.HWND);
                }
            }
            finally
            {
                ieWindowsMutex.ReleaseMutex();
            }
        }
        private void shws_WindowRevoked(int lCookie)
        {
            ieWindowsMutex.WaitOne();
            try
            {
                Hashtable open = new Hashtable();
                foreach (InternetExplorer ie in shws)
                    open[ie.HWND] = ie;
                foreach (object hwnd in new ArrayList(ieWindows.Keys))
                {
                    if (!open.ContainsKey(hwnd))
                    {
                        ieWindows.Remove(hwnd);
                        log.send("Browser window closed: " + hwnd);
                    }
                }
            }
            finally
            {
                ieWindowsMutex.ReleaseMutex();
            }
        }
    }
}
