/*
 * Drives the bootstrapper's install, update and removal jobs end to end through Form1, with real
 * MSI packages that the msibuild command writes into a fresh temporary folder for each test. The
 * constructor points the program's environment variables at that folder and writes the product
 * list. Package builds a package under the file name the form looks for. Start creates,
 * initializes and shows a form on the folder, and Run checks rows, clicks Start and pumps messages
 * until a status appears. The state file persists between forms, so a later Start in the same test
 * sees what an earlier form installed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Bootstrapper;
using Xunit;

namespace Bootstrapper.Tests
{
    /// <summary>
    /// The setup's jobs through Form1 as Program.Main creates it, on packages made with msitools'
    /// msibuild in a folder of their own, with the Windows Installer stand-in's state file there.
    /// </summary>
    public class SetupTests : IDisposable
    {
        /// <summary>
        /// The product list and the packages share these codes, so each package matches its row;
        /// the state file is searched for them to see what was recorded.
        /// </summary>
        const string CodeA = "{0E6C1F3A-1111-4A5B-9C7D-00000000000A}";
        const string CodeB = "{0E6C1F3A-1111-4A5B-9C7D-00000000000B}";
        /// <summary>
        /// Every form Start creates is kept here so Dispose can close it, since one test often
        /// starts several forms on the same folder.
        /// </summary>
        readonly System.Collections.Generic.List<Form1> forms = new System.Collections.Generic.List<Form1>();
        /// <summary>
        /// A new GUID per test instance gives each test its own folder, so packages and the state
        /// file never carry over between tests.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "bootstrapper-tests-" + Guid.NewGuid().ToString("N"));

        public SetupTests()
        {
            Directory.CreateDirectory(dir);
            // The machine is a workstation; the setting is read once, by SOSProduct's type initializer.
            Environment.SetEnvironmentVariable("WINAPI_WINVER", "6.1.7601.1.1");
            // The installer state lands in the test folder, where tests read it back as lines
            // holding a product code, a tab, the version and another tab.
            Environment.SetEnvironmentVariable("WINAPI_MSI_STATE", Path.Combine(dir, "state"));
            // Each product line has a name, short name, product code and machine type, separated
            // by semicolons; the first test shows an "All" product enabled and a "Servers" product
            // disabled on this machine.
            File.WriteAllText(Path.Combine(dir, "Bootstrapper.Products.txt"),
                "# test products\nAlpha Product;ALP;" + CodeA + ";All;\nBeta Product;BET;" + CodeB + ";Workstation;\nGamma Server;GAM;{0E6C1F3A-1111-4A5B-9C7D-00000000000C};Servers;\n");
        }

        public void Dispose()
        {
            forms.ForEach(form => form.Close());
            Directory.Delete(dir, true);
        }

        void Package(string shortName, string code, string version)
        {
            // The name must match what the form derives from the short name, e.g.
            // Setup_ALP_2012_x64.msi on a 64-bit system, as the getMSIName call in the
            // missing-package test confirms.
            string msi = Path.Combine(dir, string.Format("Setup_{0}_2012_{1}.msi", shortName, Environment.Is64BitOperatingSystem ? "x64" : "x86"));
            // Deleting first lets a test rebuild a package with a new version; otherwise a second
            // ProductCode row would break the primary key and msibuild would fail the exit-code
            // assert.
            File.Delete(msi);
            Msibuild(msi, "CREATE TABLE `Property` (`Property` CHAR(72) NOT NULL, `Value` LONGCHAR NOT NULL PRIMARY KEY `Property`)");
            Msibuild(msi, "INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductCode', '" + code + "')");
            // A null version leaves ProductVersion out, which the error test relies on.
            if (version != null)
                Msibuild(msi, "INSERT INTO `Property` (`Property`, `Value`) VALUES ('ProductVersion', '" + version + "')");
        }

        static void Msibuild(string msi, string query)
        {
            ProcessStartInfo start = new ProcessStartInfo("msibuild");
            // Path and query each go in double quotes, so queries use backticks and single quotes
            // only; a double quote inside would end the argument early.
            start.Arguments = "\"" + msi + "\" -q \"" + query + "\"";
            start.UseShellExecute = false;
            using (Process p = Process.Start(start))
            {
                p.WaitForExit();
                // A failed msibuild stops the test here instead of surfacing later as a confusing
                // form error.
                Assert.Equal(0, p.ExitCode);
            }
        }

        Form1 Start()
        {
            Form1 form = new Form1(new string[0]);
            // The folder has to be set before init, because init reads the product list and
            // packages from it.
            form.folder = dir;
            // init throws on a bad package, so Start is only used when every package is valid; the
            // error test calls init itself.
            form.init();
            form.Show();
            // Lets the newly shown form process its pending messages before the test reads its
            // controls.
            Application.DoEvents();
            forms.Add(form);
            return form;
        }

        SOSProduct Product(Form1 form, string shortName)
        {
            // Returns null when no product has that short name, so callers chaining a member on it
            // throw.
            return Array.Find(form.products, p => p.shortName == shortName);
        }

        static Control Child(Control c, string name)
        {
            // Searches nested controls too and takes the first match; a missing name throws
            // IndexOutOfRangeException.
            return c.Controls.Find(name, true)[0];
        }

        /// <summary>Checks the given rows on the tab, clicks Start and waits for the worker.</summary>
        static void Run(Form1 form, int tab, params ProductComponent[] rows)
        {
            ((TabControl)Child(form, "tabControl")).SelectedIndex = tab;
            foreach (ProductComponent row in rows)
                ((CheckBox)Child(row, "checkBox")).Checked = true;
            ((Button)Child(form, "buttonStart")).PerformClick();
            // Waits at most 30 seconds for labelStatus to gain text, which marks the worker as
            // done; on timeout it returns, and the asserts that follow fail.
            DateTime end = DateTime.Now.AddSeconds(30);
            while (Child(form, "labelStatus").Text == "" && DateTime.Now < end)
            {
                // The worker's updates reach the controls only while this thread pumps messages;
                // the short sleep keeps the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static string UpdateText(SOSProduct product)
        {
            // The install row's update label holds the outcome text the tests compare:
            // "Installed", "Updated", "Downgraded", "Up To Date" or "Uninstalled".
            return Child(product.componentInstall, "labelUpdate").Text;
        }

        [Fact]
        public void StartListsPackageVersionsAndDisablesProductsOfOtherMachineTypes()
        {
            Package("ALP", CodeA, "1.0.0.1");
            Package("GAM", "{0E6C1F3A-1111-4A5B-9C7D-00000000000C}", "3.0.0.0");
            Form1 form = Start();
            Assert.Equal("1.0.0.1", Product(form, "ALP").embeddedVersion);
            Assert.True(Child(Product(form, "ALP").componentAdd, "checkBox").Enabled);
            // GAM is a "Servers" product and the machine is a workstation, so its row exists but
            // its checkbox is disabled.
            Assert.False(Child(Product(form, "GAM").componentAdd, "checkBox").Enabled);
            // No BET package was built, so BET gets no add row at all.
            Assert.Null(Product(form, "BET").componentAdd);
        }

        [Fact]
        public void InstallTwoThenTheNextStartOffersUpdateAndRemoval()
        {
            Package("ALP", CodeA, "1.0.0.1");
            Package("BET", CodeB, "2.0.0.0");
            Form1 form = Start();
            // Tab 0 holds the add rows.
            Run(form, 0, Product(form, "ALP").componentAdd, Product(form, "BET").componentAdd);
            Assert.Equal(0, form.exitCode);
            Assert.Equal("Installed", UpdateText(Product(form, "ALP")));
            Assert.Equal("Installed", UpdateText(Product(form, "BET")));
            Assert.Contains(CodeB + "\t2.0.0.0\t", File.ReadAllText(Path.Combine(dir, "state")));

            // A second form on the same folder reads the state file: installed products come up
            // with their add row already checked and with a remove row.
            form = Start();
            Assert.Equal("1.0.0.1", Product(form, "ALP").installedVersion);
            Assert.True(Product(form, "ALP").componentAdd.Checked);
            Assert.NotNull(Product(form, "BET").componentRemove);
        }

        [Fact]
        public void UpdateToNewerOlderAndEqualPackages()
        {
            Package("ALP", CodeA, "1.0.0.1");
            Package("BET", CodeB, "2.0.0.0");
            Form1 form = Start();
            Run(form, 0, Product(form, "ALP").componentAdd, Product(form, "BET").componentAdd);
            Package("ALP", CodeA, "1.0.1.0");
            Package("BET", CodeB, "1.9.0.0");
            form = Start();
            Run(form, 0);
            Assert.Equal("Updated", UpdateText(Product(form, "ALP")));
            Assert.Equal("Downgraded", UpdateText(Product(form, "BET")));
            Assert.Contains(CodeB + "\t1.9.0.0\t", File.ReadAllText(Path.Combine(dir, "state")));
            form = Start();
            Run(form, 0);
            Assert.Equal("Up To Date", UpdateText(Product(form, "ALP")));
        }

        [Fact]
        public void RemoveOne()
        {
            Package("ALP", CodeA, "1.0.0.1");
            Package("BET", CodeB, "2.0.0.0");
            Form1 form = Start();
            Run(form, 0, Product(form, "ALP").componentAdd, Product(form, "BET").componentAdd);
            form = Start();
            // Tab 1 holds the remove rows; only BET is checked.
            Run(form, 1, Product(form, "BET").componentRemove);
            Assert.Equal("Uninstalled", UpdateText(Product(form, "BET")));
            // ALP is not touched in this run, so it never gets an install row.
            Assert.Null(Product(form, "ALP").componentInstall);
            string state = File.ReadAllText(Path.Combine(dir, "state"));
            Assert.DoesNotContain(CodeB, state);
            Assert.Contains(CodeA, state);
        }

        [Fact]
        public void PackageWithoutProductVersionGivesTheErrorAndTheWindowStillStarts()
        {
            Package("ALP", CodeA, null);
            // init is called directly instead of through Start so the exception is caught here;
            // the message shows the ProductVersion query fetched no row.
            Form1 form = new Form1(new string[0]);
            form.folder = dir;
            Exception e = Assert.Throws<Exception>(() => form.init());
            Assert.Equal("MsiViewFetch failed: NO_MORE_ITEMS", e.Message);
            // The failed init leaves the exit code at 0, and the form can still be shown and
            // closed; it is not in the forms list, so it is closed here.
            Assert.Equal(0, form.exitCode);
            form.Show();
            form.Close();
        }

        [Fact]
        public void AMissingPackageFailsItsRowAndSetsTheExitCode()
        {
            Package("ALP", CodeA, "1.0.0.1");
            Form1 form = Start();
            // The package is removed after Start has listed it, so only opening it during the
            // install fails.
            File.Delete(Path.Combine(dir, Product(form, "ALP").getMSIName(Environment.Is64BitOperatingSystem ? "x64" : "x86")));
            Run(form, 0, Product(form, "ALP").componentAdd);
            Assert.Equal(1619, form.exitCode); // ERROR_INSTALL_PACKAGE_OPEN_FAILED
            Assert.Equal(SOSProduct.InstallAction.InstallFailure, Product(form, "ALP").installAction);
            Assert.Equal("Failed", Child(Product(form, "ALP").componentInstall, "labelState").Text);
        }

        [Fact]
        public void LogFileNamedWithoutFolderRotatesBesideIt()
        {
            // LogToFile gets a bare file name, which resolves against the current directory; the
            // finally restores it so later tests never run inside a deleted folder.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                var log = new Solbetec.LogDispatcher();
                log.logs.Add(new Solbetec.LogToFile("setup.log", 200, 2));
                // Eight lines are enough to make the log rotate; rotated files take a two-digit
                // number before the extension, in the same folder.
                for (int i = 0; i < 8; i++)
                    log.send(Solbetec.Log.LogLevel.INFO, "line {0}", i);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            Assert.True(File.Exists(Path.Combine(dir, "setup01.log")));
            Assert.True(File.Exists(Path.Combine(dir, "setup02.log")));
        }

        [Theory]
        [InlineData("2.0.0.0", "1.9.9.9", 1)]
        [InlineData("1.2.0.0", "1.3.0.0", -1)]
        [InlineData("1.2.3.0", "1.2.2.9", 1)]
        [InlineData("1.2.3.4", "1.2.3.10", -1)]
        [InlineData("1.2.3.4", "1.2.3.4", 0)]
        public void ComprareVersion(string installed, string embedded, int expected)
        {
            Assert.Equal(expected, Form1.comprareVersion(installed, embedded));
        }
    }
}
