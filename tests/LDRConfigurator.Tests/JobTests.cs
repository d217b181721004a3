/*
 * End-to-end checks of the configurator form, each run through OnUiThread, which hands the lambda
 * a machine that starts the form, types into and clicks controls by name, and records the
 * questions the form asks in messages. Questions are answered from the answers queue, so each
 * answer is queued before the click that raises its question. What Apply writes is read back from
 * the registry under LdrKey with Value and SubKeys, and the service state from the text file at
 * m.Services. Pump lets timers and pending UI work run before a label is read.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static LDRConfigurator.Tests.Machine;

namespace LDRConfigurator.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartShowsTheDefaultsOnTheProductKeyAndEveryTabOpens()
        {
            OnUiThread(m =>
            {
                m.Start();
                // After Start the status label reads connected, the splash screen is gone, and the
                // log fields show their defaults, with the web-service log placed in the machine's
                // directory.
                Assert.Equal("connected", m.Get<Label>("lblStatus").Text);
                Assert.False(Application.OpenForms.Cast<Form>().Any(f => f is Solbetec.SplashScreenForm));
                Assert.Equal("+ Informations", m.Get<ComboBox>("cbLogLevel").Text);
                Assert.Equal("26214400", m.Get<TextBox>("tbLogMaxLogfileSize").Text);
                Assert.Equal(m.dir + @"\WebService.log", m.Get<TextBox>("tbWebserviceLogFilename").Text);
                TabControl tabs = m.Get<TabControl>("tabControl1");
                Assert.Equal(new[] { "Log", "Web Service", "Proxies", "LDAP Servers", "Scheduler", "Licence", "Files", "Event Log" },
                    tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray());
                // Each tab is selected and given a short pump so its page is laid out and visible
                // before the check.
                foreach (TabPage page in tabs.TabPages)
                {
                    tabs.SelectedTab = page;
                    Pump(50);
                    Assert.True(page.Visible);
                }
            });
        }

        [Fact]
        public void EditsOfLogProxiesServersAndSchedulerAreAppliedAndShownAfterARestart()
        {
            OnUiThread(m =>
            {
                m.Start();
                // The MB button treats a small number as megabytes: 3 becomes 3 × 1048576 =
                // 3145728, while 2048 is left as it is.
                m.Type("tbLogMaxLogfileSize", "2048");
                m.Click("btLogMaxLogfileSizeToMB");
                Assert.Equal("2048", m.Get<TextBox>("tbLogMaxLogfileSize").Text);
                m.Type("tbLogMaxLogfileSize", "3");
                m.Click("btLogMaxLogfileSizeToMB");
                Assert.Equal("3145728", m.Get<TextBox>("tbLogMaxLogfileSize").Text);
                m.Type("tbLogMaxLogfileSize", m.Get<TextBox>("tbLogMaxLogfileSize").Text);
                // One proxy is added and given port 2004; a second is added and deleted again, so
                // exactly one proxy with that port is written.
                m.Click("btProxyAdd");
                m.Type("tbProxyPort", "2004");
                m.Click("btProxyAdd");
                m.Click("btProxyDelete");
                // Likewise, two LDAP servers are added and one of them is deleted.
                m.Click("btLDAPServerAdd");
                m.Click("btLDAPServerAdd");
                m.Click("btLDAPServerDelete");
                // Once typed, the password is shown in its stored form; it is kept to compare with
                // the registry and with the reloaded form.
                m.Type("tbLDAPServerAdminPassword", "secret");
                string stored = m.Get<TextBox>("tbLDAPServerAdminPassword").Text;
                // Adding a scheduler entry also creates a query of the same name, and its filter
                // is typed next.
                m.Click("tbSchedulerAdd");
                m.Type("tbSchedulerQueryQueryFilter", "(cn=admin)");
                // No answers the start question that Apply asks, so the service is left alone.
                m.answers.Enqueue("No");
                m.Click("btApply");

                Assert.Equal(new[] { "Should the service be started?" }, m.messages);
                Assert.Equal(3145728, Value(LdrKey + @"\Log", "maxLogFileSize"));
                string proxy = Assert.Single(SubKeys(LdrKey + @"\Replicator\Proxies"));
                Assert.Equal(2004, Value(LdrKey + @"\Replicator\Proxies\" + proxy, "proxyPort"));
                string server = Assert.Single(SubKeys(LdrKey + @"\Replicator\Servers"));
                // The stored password is the six-character {CLDR} prefix followed by Base64 of 32
                // bytes, so Substring(6) leaves only the Base64 part.
                Assert.StartsWith("{CLDR}", stored);
                Assert.Equal(32, Convert.FromBase64String(stored.Substring(6)).Length);
                Assert.Equal(stored, Value(LdrKey + @"\Replicator\Servers\" + server, "LDAPAdminPassword"));
                string entry = Assert.Single(SubKeys(LdrKey + @"\Scheduler"));
                // Scheduler and Queries each hold one key, and the two keys have the same name.
                Assert.Equal(new[] { entry }, SubKeys(LdrKey + @"\Replicator\Queries"));
                Assert.Equal("(cn=admin)", Value(LdrKey + @"\Replicator\Queries\" + entry, "queryFilter"));

                // Disposing the form and starting again reloads everything from the registry, so
                // these checks show that the written values are read back.
                m.form.Dispose();
                m.Start();
                Assert.Equal("3145728", m.Get<TextBox>("tbLogMaxLogfileSize").Text);
                Assert.Equal(new object[] { proxy }, m.Get<ListBox>("lbProxies").Items.Cast<object>().ToArray());
                Assert.Equal("2004", m.Get<TextBox>("tbProxyPort").Text);
                Assert.Equal(stored, m.Get<TextBox>("tbLDAPServerAdminPassword").Text);
                Assert.Equal("(cn=admin)", m.Get<TextBox>("tbSchedulerQueryQueryFilter").Text);
            });
        }

        [Fact]
        public void APortThatIsNoNumberAndA32CharacterPasswordAreRefusedAndNotWritten()
        {
            OnUiThread(m =>
            {
                m.Start();
                m.Click("btProxyAdd");
                // A port containing letters is refused, with a message in the status label.
                m.Type("tbProxyPort", "2oo4");
                Assert.Equal("\"proxyPort\" expects an Integer as value.", m.Get<Label>("lblStatus").Text);
                m.Click("btLDAPServerAdd");
                // Thirty-two characters is one more than the limit of 31.
                m.Type("tbLDAPServerAdminPassword", new string('p', 32));
                Assert.Equal("Password must not be longer than 31 characters.", m.Get<Label>("lblStatus").Text);
                m.answers.Enqueue("No");
                m.Click("btApply");

                // The refused values are not written: the proxy keeps port 2003 and the server
                // password stays ----.
                string proxy = Assert.Single(SubKeys(LdrKey + @"\Replicator\Proxies"));
                Assert.Equal(2003, Value(LdrKey + @"\Replicator\Proxies\" + proxy, "proxyPort"));
                string server = Assert.Single(SubKeys(LdrKey + @"\Replicator\Servers"));
                Assert.Equal("----", Value(LdrKey + @"\Replicator\Servers\" + server, "LDAPAdminPassword"));
            });
        }

        [Fact]
        public void AfterApplyTheServiceIsStartedThenRestartedAndTheStatusFollows()
        {
            OnUiThread(m =>
            {
                m.Start();
                Label status = m.Get<Label>("lbServiceStatus");
                // The service starts out stopped; after Apply is answered Yes, the services file
                // records it as running with automatic start.
                Assert.Equal("STOPPED", status.Text);
                m.Click("btProxyAdd");
                m.answers.Enqueue("Yes");
                m.Click("btApply");
                Assert.Equal("DranolinLDR running auto", File.ReadAllText(m.Services).Trim());
                // Pump(2200) gives the form's status refresh time to run before the label is read.
                Pump(2200);
                Assert.Equal("RUNNING", status.Text);

                // With the service now running, a further change makes Apply ask to restart
                // instead of start, and the file shows it running again.
                m.Type("tbProxyPort", "2010");
                m.answers.Enqueue("Yes");
                m.Click("btApply");
                Assert.Equal(new[] { "Should the service be started?", "Should the service be restarted?" }, m.messages);
                Assert.Equal("DranolinLDR running auto", File.ReadAllText(m.Services).Trim());
            });
        }

        [Fact]
        public void ARunningServiceSetToDisabledIsStoppedAfterApply()
        {
            // The second argument to OnUiThread seeds the services file with a service that is
            // running but set to disabled; Apply then asks only whether to stop it, and Yes leaves
            // it stopped and disabled.
            OnUiThread(m =>
            {
                m.Start();
                m.Click("btProxyAdd");
                m.answers.Enqueue("Yes");
                m.Click("btApply");
                Assert.Equal("The service start-mode is set to disabled but the service is running.\nShould the service be stopped?", Assert.Single(m.messages));
                Assert.Equal("DranolinLDR stopped disabled", File.ReadAllText(m.Services).Trim());
                Pump(2200);
                Assert.Equal("STOPPED", m.Get<Label>("lbServiceStatus").Text);
            }, "DranolinLDR running disabled");
        }

        [Fact]
        public void LicenceTextFollowsTheKeyFileFilesShowTheirVersionsAndOrderingOpensAndCloses()
        {
            OnUiThread(m =>
            {
                // A copy of the configurator assembly is placed in bin as comtldr.exe, so one
                // checked file is present; the others show as Missing.
                File.Copy(typeof(Solbetec.LDRConfigurator.LDRConfigurator).Assembly.Location, Path.Combine(m.dir, "bin", "comtldr.exe"));
                m.Start();
                // No key file exists yet, so the licence text reports it as not found.
                Assert.Equal("Licence key: \"Evaluation.key603\" not found.", m.Get<TextBox>("tbLicInfo").Text);
                DataGridView files = m.Get<DataGridView>("dgvFiles");
                // Each row is summed up from cells 0, 2 and 5; the running configurator is listed
                // with <this>.
                Assert.Equal(new[] { "DranolinLDR.exe " + FileVersion + " OK", "DranolinLDRS.exe - Missing", "LDRConfigurator.exe - Missing", "LDRConfigurator.exe <this> " + FileVersion + " OK" },
                    files.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[2].Value + " " + r.Cells[5].Value).ToArray());

                // Writing a key file with invalid content and then reconnecting to localhost makes
                // the licence text report the file as invalid for the product.
                File.WriteAllText(Path.Combine(m.dir, "key", "Evaluation.key603"), "not a key");
                m.Click("localhostToolStripMenuItem");
                Assert.Equal("Licence key file \"Evaluation.key603\" is not a valid licence key for product 603.", m.Get<TextBox>("tbLicInfo").Text);

                // Close answers the ordering dialog, which must be gone afterwards.
                m.answers.Enqueue("Close");
                m.Click("btnOrderLicence");
                Assert.Equal(new[] { "Ordering Informations" }, m.messages);
                Assert.False(Application.OpenForms.Cast<Form>().Any(f => f.Name == "frmOrderingInformation"));
            });
        }

        [Fact]
        public void CancelWithChangesAsksFirstAndOkSavesBothWriteTheLastRemoteHost()
        {
            // The last remote host is written to lastRemoteHost.conf beside the assembly; the
            // finally block removes it so other tests start without one.
            string conf = Path.Combine(Path.GetDirectoryName(typeof(Solbetec.LDRConfigurator.LDRConfigurator).Assembly.Location), "lastRemoteHost.conf");
            try
            {
                OnUiThread(m =>
                {
                    m.Start();
                    // Cancel with an unsaved proxy asks whether to discard; No keeps the form
                    // open.
                    m.Click("btProxyAdd");
                    m.answers.Enqueue("No");
                    m.Click("buttonCancel");
                    Assert.True(m.form.Visible);
                    m.Get<ToolStripTextBox>("tbConnectHost").Text = "replica1";
                    // Yes discards the change: no proxy is written, yet the host typed into the
                    // connect box is saved.
                    m.answers.Enqueue("Yes");
                    m.Click("buttonCancel");
                    Assert.Equal(2, m.messages.Count);
                    Assert.Equal("Do you really want to discard the chances?", m.messages[1]);
                    Assert.Empty(SubKeys(LdrKey + @"\Replicator\Proxies"));
                    Assert.Equal("replica1", File.ReadAllText(conf).Trim());
                    Assert.True(m.form.IsDisposed || !m.form.Visible);
                });
                OnUiThread(m =>
                {
                    // A second run loads the saved host into the connect box; OK then saves the
                    // pending proxy, and the new host replaces the old one in the file.
                    m.Start();
                    Assert.Equal("replica1", m.Get<ToolStripTextBox>("tbConnectHost").Text);
                    m.Click("btProxyAdd");
                    m.Get<ToolStripTextBox>("tbConnectHost").Text = "replica2";
                    m.answers.Enqueue("No");
                    m.Click("buttonOK");
                    Assert.Single(SubKeys(LdrKey + @"\Replicator\Proxies"));
                    Assert.Equal("replica2", File.ReadAllText(conf).Trim());
                    Assert.True(m.form.IsDisposed || !m.form.Visible);
                });
            }
            finally
            {
                File.Delete(conf);
            }
        }

        [Fact]
        public void ConnectingToAnotherHostReportsThatItsRegistryCannotBeReached()
        {
            OnUiThread(m =>
            {
                m.Start();
                m.Get<ToolStripTextBox>("tbConnectHost").Text = "replica1";
                // Connecting to replica1 fails: the status label shows the access error and the
                // service status reads Not connected.
                m.Click("connectToolStripMenuItem");
                Assert.Equal("Unknown Access Error", m.Get<Label>("lblStatus").Text);
                Assert.Equal("Not connected.", m.Get<Label>("lbServiceStatus").Text);
            });
        }
    }
}
