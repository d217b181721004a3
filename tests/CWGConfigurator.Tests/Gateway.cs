/*
 * Builds one test machine and wraps the configurator form. The constructor creates a folder tree
 * whose system drive is a folder under dir, points the environment variables at the IIS config and
 * service files, and rebuilds the registry tree with an install path, one proxy, one CookieSession
 * site and a component version equal to the configurator assembly's. Get, Click and Edit reach
 * private fields and handlers by name through reflection, so a name that does not exist makes a
 * null lookup throw. The assembly attribute turns off parallel runs, because every test changes
 * the same environment variables and registry key.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Solbetec.LDRConfigurator;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CWGConfigurator.Tests
{
    /// <summary>
    /// A machine for one test: the Web Gateway's registry key (in the private registry the runner
    /// gives), its install folder, IIS's applicationHost.config with two sites and the service
    /// control manager's state file, all in a folder of its own; and the form as Main makes it.
    /// </summary>
    public class Gateway : IDisposable
    {
        public const string Key = @"SOFTWARE\Solbetec\SignOn Solutions 2012\Web Gateway";
        public readonly string dir = Path.Combine(Path.GetTempPath(), "cwg-tests-" + Guid.NewGuid().ToString("N"));
        public string Install { get { return Path.Combine(dir, "wg"); } }
        public string AppHost { get { return Path.Combine(dir, "applicationHost.config"); } }
        public string Services { get { return Path.Combine(dir, "services"); } }
        public WGConfigurator form;

        public Gateway()
        {
            // These folders sit under the same dir/C: root that SystemDrive is set to, so
            // %SystemDrive% in the sites' physical paths leads here; images gives Default Web Site
            // an existing sub folder.
            Directory.CreateDirectory(Path.Combine(dir, "C:/inetpub/wwwroot/images"));
            Directory.CreateDirectory(Path.Combine(dir, "C:/inetpub/shop"));
            // isapi/bin stays empty, so the gateway DLL is never on disk.
            Directory.CreateDirectory(Path.Combine(Install, "isapi/bin"));
            Environment.SetEnvironmentVariable("SystemDrive", Path.Combine(dir, "C:"));
            Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG", AppHost);
            Environment.SetEnvironmentVariable("WINAPI_SERVICES", Services);
            // The service starts out stopped and disabled; tests that need something else
            // overwrite the file before Start.
            File.WriteAllText(Services, "W3SVC stopped disabled\n");
            File.WriteAllText(AppHost, AppHostXml);
            // The false argument skips the exception when the tree is absent, so the first test
            // and later ones alike start from an empty tree.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Solbetec", false);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Key))
            {
                k.SetValue("path", Install);
                using (RegistryKey p = k.CreateSubKey(@"Proxies\proxy1"))
                {
                    // String values are empty except syncProxy, and numbers are 0 except
                    // proxyPort.
                    foreach (string name in new string[] { "syncProxy", "tlsKeyFile", "tlsCertFile", "tlsCaFile", "tlsCaDir", "filterUsername" })
                        p.SetValue(name, name == "syncProxy" ? "127.0.0.1" : "");
                    foreach (string name in new string[] { "proxyPort", "syncPacketTTL", "trustOptionsClient" })
                        p.SetValue(name, name == "proxyPort" ? 2003 : 0);
                }
                using (RegistryKey s = k.CreateSubKey(@"Sites\intranet"))
                    s.SetValue("moduleName", "CookieSession");
            }
            // The component version written is the configurator assembly's own version.
            using (RegistryKey c = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Solbetec\SignOn Solutions 2012\Components"))
                c.SetValue("Solbetec Web Gateway 2012", typeof(WGConfigurator).Assembly.GetName().Version.ToString());
        }

        public const string AppHostXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <system.applicationHost>
    <sites>
      <site name=""Default Web Site"" id=""1"">
        <application path=""/"">
          <virtualDirectory path=""/"" physicalPath=""%SystemDrive%\inetpub\wwwroot"" />
        </application>
        <bindings>
          <binding protocol=""http"" bindingInformation=""*:80:"" />
        </bindings>
      </site>
      <site name=""Shop"" id=""2"">
        <application path=""/"">
          <virtualDirectory path=""/"" physicalPath=""%SystemDrive%\inetpub\shop"" />
        </application>
        <bindings>
          <binding protocol=""http"" bindingInformation=""*:8080:"" />
          <binding protocol=""https"" bindingInformation=""10.1.2.3:8443:"" />
        </bindings>
      </site>
    </sites>
  </system.applicationHost>
  <system.webServer>
    <handlers accessPolicy=""Read, Script"">
      <add name=""StaticFile"" path=""*"" verb=""*"" modules=""StaticFileModule"" resourceType=""Either"" />
    </handlers>
    <security>
      <access sslFlags=""None"" />
      <isapiCgiRestriction />
    </security>
  </system.webServer>
  <location path=""Shop"">
    <system.webServer>
      <security>
        <access sslFlags=""Ssl"" />
      </security>
    </system.webServer>
  </location>
</configuration>
";

        public WGConfigurator Start()
        {
            // The old form is disposed so only one form is live, and the new one reads the
            // registry afresh.
            if (form != null)
                form.Dispose();
            form = new WGConfigurator(false, false);
            form.Show();
            Application.DoEvents();
            return form;
        }

        public T Get<T>(string name)
        {
            // A missing field name throws NullReferenceException, and a field of another type
            // throws InvalidCastException.
            return (T)typeof(WGConfigurator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public void Click(string handler)
        {
            // The handler gets the form as sender and EventArgs.Empty, so this works only for
            // handlers taking (object, EventArgs).
            typeof(WGConfigurator).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>
        /// Answers the next message box with the given button while the action runs.
        /// </summary>
        public static string Answer(DialogResult result, Action action)
        {
            // The timer ticks on the UI thread; while the action blocks in a modal message box,
            // the box's own message loop keeps firing the ticks.
            string text = null;
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        timer.Stop();
                        FieldInfo message = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        // Reads the private message text when the box has that field, and
                        // otherwise falls back to the window title.
                        text = message != null ? (string)message.GetValue(f) : f.Text;
                        // Setting DialogResult closes the modal box, so the action returns; if no
                        // box ever appears, the result is null.
                        f.DialogResult = result;
                        return;
                    }
            };
            timer.Start();
            action();
            timer.Stop();
            return text;
        }

        public void Click(Control owner, string handler)
        {
            owner.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, new object[] { owner, EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>
        /// Types into a bound control and leaves it, as the binding sees a user's edit.
        /// </summary>
        public void Edit(Control c, string text)
        {
            if (c is ComboBox)
                ((ComboBox)c).SelectedIndex = ((ComboBox)c).FindStringExact(text);
            else if (c is CheckBox)
                ((CheckBox)c).Checked = bool.Parse(text);
            else
                c.Text = text;
            CancelEventArgs cancel = new CancelEventArgs();
            // The control never has focus, so leaving it would raise no events; Validating and
            // Validated are raised directly, Validated only when not cancelled, as a real leave
            // does.
            typeof(Control).GetMethod("OnValidating", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { cancel });
            if (!cancel.Cancel)
                typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
            Application.DoEvents();
        }

        public XmlDocument ReadAppHost()
        {
            XmlDocument doc = new XmlDocument();
            // Loads the file fresh on each call, so it sees what the form wrote last.
            doc.Load(AppHost);
            return doc;
        }

        public string Status
        {
            get { return Get<Label>("lblStatus").Text; }
        }

        public void Dispose()
        {
            if (form != null)
                form.Dispose();
            Directory.Delete(dir, true);
        }
    }
}
