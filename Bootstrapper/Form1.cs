/*
 * Lists the products named in Bootstrapper.Products.txt beside the executable, shows each
 * product's installed version from Windows Installer and the version found in its package, and
 * installs, updates or removes the chosen products. The constructor fixes the folder and platform,
 * init must run before the window is shown to fill products, and Form1_Load turns products into
 * rows on the add and remove tabs. Start copies the row choices into each product's installAction,
 * adds the setup tab and runs install on a worker thread. The worker calls msi.dll through
 * installProduct for each product in list order and records the outcome and exitCode.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

using WindowsInstaller;

namespace Bootstrapper
{
    /// <summary>
    /// The setup window: lists the products of Bootstrapper.Products.txt with the versions of the
    /// Setup_&lt;shortName&gt;_2012_&lt;platform&gt;.msi packages beside the executable, installs,
    /// updates or removes the chosen ones on a worker thread and reports each one's state.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Stays 0 unless an action fails; install then stores the failing MsiError's numeric
        /// value, and a later success does not reset it.
        /// </summary>
        public int exitCode = 0;
        public string folder;
        /// <summary>
        /// Empty until init runs, and Form1_Load builds rows only from this array, so init has to
        /// be called before the window is shown or both tabs stay empty.
        /// </summary>
        public SOSProduct[] products = new SOSProduct[0];
        private string[] args;
        private string platform;
        private Thread installThread;

        public Form1(string[] args)
        {
            InitializeComponent();
            this.args = args;
            folder = Application.StartupPath;
            // Chooses the package names: only Setup_*_2012_x64.msi or Setup_*_2012_x86.msi files
            // are read and installed, matching the running operating system.
            platform = Environment.Is64BitOperatingSystem ? "x64" : "x86";
        }

        /// <summary>
        /// Reads the product list, each product's installed version and the packages' versions.
        /// </summary>
        public void init()
        {
            List<SOSProduct> list = new List<SOSProduct>();
            foreach (string line in File.ReadAllLines(Path.Combine(folder, "Bootstrapper.Products.txt")))
            {
                // A '#' counts only in the first column, because StartsWith is applied to the
                // untrimmed line.
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                // name;shortName;productCode;product types;transform
                string[] f = line.Split(';');
                // A line needs at least four ';'-separated fields or indexing throws, and f[3]
                // must name a WinProductType member or Enum.Parse throws; with no fifth field the
                // transform is "".
                list.Add(new SOSProduct(f[0], f[1], f[2], (SOSProduct.WinProductType)Enum.Parse(typeof(SOSProduct.WinProductType), f[3]), f.Length > 4 ? f[4] : ""));
            }
            products = list.ToArray();
            foreach (SOSProduct product in products)
            {
                product.installedVersion = getInstalledVersion(product.productGUID);
                // An empty installed version is the only sign of "not installed";
                // getInstalledVersion returns "" for a product Windows Installer does not know.
                product.isInstalled = product.installedVersion != "";
            }
            string[] files = Directory.GetFiles(folder, "Setup_*_2012_" + platform + ".msi");
            // Sorting by name makes the order in which packages are matched to products
            // independent of the directory listing order.
            Array.Sort(files);
            foreach (string file in files)
            {
                SOSProduct.setEmbeddedVersionFromFile(products, file);
            }
        }

        private static string getInstalledVersion(string productGUID)
        {
            // The buffer holds 64 characters; length goes in as that size and comes back as the
            // number written, and a longer version string returns MORE_DATA, which ends in the
            // exception below.
            StringBuilder version = new StringBuilder(64);
            uint length = (uint)version.Capacity;
            Msi.MsiError r = Msi.MsiGetProductInfo(productGUID, Msi.INSTALLPROPERTY_VERSIONSTRING, version, ref length);
            if (r == Msi.MsiError.UNKNOWN_PRODUCT)
                return "";
            if (r != Msi.MsiError.SUCCESS)
                throw new Exception("MsiGetProductInfo failed: " + r.ToString());
            return version.ToString();
        }

        /// <returns>1 if version1 is newer, -1 if it is older, 0 if both are equal</returns>
        public static int comprareVersion(string version1, string version2)
        {
            string[] parts1 = version1.Split('.');
            string[] parts2 = version2.Split('.');
            // Missing parts count as 0, so "1.0" and "1" are equal; parts compare as numbers, so
            // "2.10" against "2.9" gives 10 > 9 and returns 1. Every part must be an integer:
            // int.Parse throws on anything else, an empty string included.
            for (int i = 0; i < Math.Max(parts1.Length, parts2.Length); i++)
            {
                int part1 = i < parts1.Length ? int.Parse(parts1[i]) : 0;
                int part2 = i < parts2.Length ? int.Parse(parts2[i]) : 0;
                if (part1 != part2)
                    return part1 > part2 ? 1 : -1;
            }
            return 0;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            foreach (SOSProduct product in products)
            {
                ProductComponent add = product.createAddFeatureComponent();
                if (add != null)
                    panelAdd.Controls.Add(add);
                // Only installed products can be removed, so uninstalled ones get no row on the
                // remove tab.
                ProductComponent remove = product.isInstalled ? product.createRemoveFeatureComponent() : null;
                if (remove != null)
                    panelRemove.Controls.Add(remove);
            }
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // The selected tab decides what the checked rows mean: removal on the remove tab,
            // install or update on any other.
            bool remove = tabControl.SelectedTab == tabPageRemove;
            foreach (SOSProduct product in products)
            {
                if (remove)
                    product.setInstallActionFromRemoveProductComponent();
                else
                    product.setInstallActionFromAddProductComponent();
                // Only products that have something to do get a row on the setup tab, which
                // install then updates.
                if (product.installAction != SOSProduct.InstallAction.Nothing)
                    panelInstall.Controls.Add(product.createInstallComponent());
            }
            // Disabling Start keeps a second click from starting another worker over the same
            // products.
            buttonStart.Enabled = false;
            // The designer does not add the setup tab to tabControl, so it first appears here.
            tabControl.TabPages.Add(tabPageInstall);
            tabControl.SelectedTab = tabPageInstall;
            installThread = new Thread(install);
            installThread.Start();
        }

        /// <summary>
        /// Runs the chosen actions one after another; exitCode is the last failure's error.
        /// </summary>
        private void install()
        {
            foreach (SOSProduct product in products)
            {
                if (product.installAction == SOSProduct.InstallAction.Nothing)
                    continue;
                // The action is read before it is replaced below by InstallSuccess or
                // InstallFailure.
                product.setComponentState(ProductComponent.ComponentState.Running);
                Msi.MsiError r = installProduct(product);
                if (r == Msi.MsiError.SUCCESS)
                {
                    product.setUpdateText();
                    // After a successful removal the product counts as not installed; after an
                    // install or update the package's version becomes the installed one.
                    product.installedVersion = product.installAction == SOSProduct.InstallAction.Uninstall ? "" : product.embeddedVersion;
                    product.isInstalled = product.installedVersion != "";
                    product.installAction = SOSProduct.InstallAction.InstallSuccess;
                    product.setComponentState(ProductComponent.ComponentState.Done);
                }
                else
                {
                    product.installAction = SOSProduct.InstallAction.InstallFailure;
                    product.setComponentState(ProductComponent.ComponentState.Failed);
                    exitCode = (int)r;
                }
            }
            // The label belongs to the UI thread, so the text is set through Invoke; the window
            // still exists here because FormClosing refuses to close while this thread is alive.
            Invoke(new MethodInvoker(delegate { labelStatus.Text = exitCode == 0 ? "Setup has finished." : "Setup has failed (" + exitCode + ")."; }));
        }

        private Msi.MsiError installProduct(SOSProduct product)
        {
            Msi.MsiError r;
            switch (product.installAction)
            {
                case SOSProduct.InstallAction.Uninstall:
                    // InstallState.Absent with install level 0 removes the product named by its
                    // product code.
                    return Msi.MsiConfigureProduct(product.productGUID, 0, Msi.InstallState.Absent);
                case SOSProduct.InstallAction.Update:
                    // An update first removes the installed product; if that fails the new package
                    // is not installed and the removal's error is returned.
                    r = Msi.MsiConfigureProduct(product.productGUID, 0, Msi.InstallState.Absent);
                    if (r != Msi.MsiError.SUCCESS)
                        return r;
                    goto case SOSProduct.InstallAction.Install;
                case SOSProduct.InstallAction.Install:
                    // The TRANSFORMS property is passed only when the product has a transform;
                    // otherwise the command line is empty.
                    return Msi.MsiInstallProduct(Path.Combine(folder, product.getMSIName(platform)), product.transform == "" ? "" : "TRANSFORMS=" + product.transform);
                default:
                    // Nothing and the outcome states InstallSuccess and InstallFailure install
                    // nothing and report success.
                    return Msi.MsiError.SUCCESS;
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The worker reports to this window, so it stays open until the worker ends.
            if (installThread != null && installThread.IsAlive)
                e.Cancel = true;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so this button does nothing while the worker is running.
            Close();
        }
    }
}
