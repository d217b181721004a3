/*
 * Models one installable product and ties it to the setup UI. setEmbeddedVersionFromFile reads
 * ProductVersion from an .msi whose file name contains the product's shortName. The
 * create*Component methods build the add, remove and progress controls and keep them in fields.
 * The setInstallAction methods then turn a control's checkbox into installAction, and
 * setComponentState and setUpdateText push results back onto the progress control through Invoke.
 * An empty installedVersion means not installed, and the OS product type, read once when the class
 * is first used, decides whether the add checkbox is enabled.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using WindowsInstaller;

namespace Bootstrapper
{
    public class SOSProduct
    {

        #region Installer Status Enums
        public enum InstallAction : int
        {
            Nothing = 1,
            Install = 2,
            Update = 3,
            Uninstall = 4,
            InstallSuccess = 5,
            InstallFailure = 6
        }
        #endregion
        #region Data Members
        public string name;
        public string shortName;
        public string productGUID;
        public string embeddedVersion;
        /// <summary>
        /// The empty string marks the product as not installed; isUpdate,
        /// setInstallActionFromAddProductComponent and setUpdateText all test for exactly "".
        /// </summary>
        public string installedVersion;
        /// <summary>
        /// Bit flags of the OS product types this product may be installed on, matched against
        /// computerProductType with a bitwise AND.
        /// </summary>
        public WinProductType winProductType;
        /// <summary>
        /// Empty unless the five-argument constructor supplies a value.
        /// </summary>
        public string transform;
        public InstallAction installAction;
        public bool isInstalled;
        /// <summary>
        /// These stay null until the matching create method assigns them; the add and remove
        /// creators can return early without assigning.
        /// </summary>
        public ProductComponent componentAdd;
        public ProductComponent componentRemove;
        public ProductComponent componentInstall;
        #endregion
        #region Constructors
        public SOSProduct(string name, string shortName, string productGUID, WinProductType winProductType)
        {
            this.name = name;
            this.shortName = shortName;
            this.productGUID = productGUID;
            embeddedVersion = "";
            installedVersion = "";
            installAction = SOSProduct.InstallAction.Nothing;
            this.winProductType = winProductType;
            transform = "";
        }
        /// <summary>
        /// Chains to the four-argument constructor first, so every other field gets its default
        /// before transform is set.
        /// </summary>
        public SOSProduct(string name, string shortName, string productGUID, WinProductType winProductType, string transform) : this(name, shortName, productGUID, winProductType)
        {
            this.transform = transform;
        }
        /// <summary>
        /// Fills OSVERSIONINFOEX for getWinProductType; the struct's size field must be set before
        /// the call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetVersionEx(ref OSVERSIONINFOEX osvi);
        #endregion
        #region Support methods
        /// <summary>
        /// Reads ProductVersion from the Property table of an .msi opened read-only and strips any
        /// surrounding braces. Any failing MSI call throws, after closing the handles opened before
        /// it.
        /// </summary>
        private static string getMSIProductVersion(string msiFile)
        {
            IntPtr database = IntPtr.Zero;
            Msi.MsiError r;

            r = Msi.MsiOpenDatabase(msiFile, Msi.MsiDbPersistMode.ReadOnly, out database);
            if (r != Msi.MsiError.SUCCESS)
            {
                throw new Exception("MsiOpenDatabase failed: " + r.ToString());
            }

            // Backquotes quote table and column names in MSI SQL; field 1 of the fetched row holds
            // the version string.
            string query = "select `Value` from `Property` where `Property` = 'ProductVersion'";
            IntPtr view = IntPtr.Zero;
            r = Msi.MsiDatabaseOpenView(database, query, out view);
            if (r != Msi.MsiError.SUCCESS)
            {
                Msi.MsiCloseHandle(database);
                throw new Exception("MsiDatabaseOpenView failed: " + r.ToString());
            }

            r = Msi.MsiViewExecute(view, IntPtr.Zero);
            if (r != Msi.MsiError.SUCCESS)
            {
                Msi.MsiCloseHandle(view);
                Msi.MsiCloseHandle(database);
                throw new Exception("MsiViewExecute failed: " + r.ToString());
            }

            IntPtr record = IntPtr.Zero;
            r = Msi.MsiViewFetch(view, ref record);
            if (r != Msi.MsiError.SUCCESS)
            {
                Msi.MsiCloseHandle(view);
                Msi.MsiCloseHandle(database);
                throw new Exception("MsiViewFetch failed: " + r.ToString());
            }

            // length goes in as the buffer capacity of 4096 characters and comes back as the
            // number of characters written.
            StringBuilder productVersion = new StringBuilder(4096);
            uint length = (uint)productVersion.Capacity;
            r = Msi.MsiRecordGetString(record, 1, productVersion, ref length);
            if (r != Msi.MsiError.SUCCESS)
            {
                Msi.MsiCloseHandle(record);
                Msi.MsiCloseHandle(view);
                Msi.MsiCloseHandle(database);
                throw new Exception("MsiRecordGetString failed: " + r.ToString());
            }

            // On the success path the record, view and database handles are closed in reverse
            // order of opening before the value is returned.
            r = Msi.MsiCloseHandle(record);
            if (r != Msi.MsiError.SUCCESS)
            {
                throw new Exception("MsiCloseHandle(1) failed: " + r.ToString());
            }

            r = Msi.MsiCloseHandle(view);
            if (r != Msi.MsiError.SUCCESS)
            {
                throw new Exception("MsiCloseHandle(2) failed: " + r.ToString());
            }

            r = Msi.MsiCloseHandle(database);
            if (r != Msi.MsiError.SUCCESS)
            {
                throw new Exception("MsiCloseHandle(3) failed: " + r.ToString());
            }

            // Trim strips braces only from both ends, so "{1.2.3}" becomes "1.2.3" while any inner
            // braces remain.
            return productVersion.ToString().Trim("{}".ToCharArray());
        }
        #endregion
        /// <summary>
        /// Matches case-insensitively on the bare file name, so "Setup_MC_2012_x64.msi" matches
        /// shortName "mc". Any product whose shortName occurs anywhere in the name gets the
        /// version, and the .msi is read again for each match. A failed read throws out of the loop
        /// and leaves later products unchanged.
        /// </summary>
        public static void setEmbeddedVersionFromFile(SOSProduct[] products, string filename)
        {
            foreach (SOSProduct product in products)
            {
                if (new System.IO.FileInfo(filename).Name.ToLower().Contains(product.shortName.ToLower()))
                {
                    product.embeddedVersion = getMSIProductVersion(filename);
                }
            }
        }
        /// <summary>
        /// True whenever installedVersion is non-empty, whatever its value.
        /// </summary>
        public bool isUpdate()
        {
            return (!(installedVersion == ""));
        }
        /// <summary>
        /// For shortName "MC" and platform "x64" this yields "Setup_MC_2012_x64.msi", a name that
        /// setEmbeddedVersionFromFile would match back to the same product.
        /// </summary>
        public string getMSIName(string platform)
        {
            return string.Format("Setup_{0}_2012_{1}.msi", shortName, platform);
        }
        /// <summary>
        /// Overwrites installAction in every case, so whichever of this and
        /// setInstallActionFromRemoveProductComponent runs last decides the action. A checked box
        /// gives Install when installedVersion is empty and Update otherwise.
        /// </summary>
        public void setInstallActionFromAddProductComponent()
        {
            if (componentAdd == null)
            {
                installAction = SOSProduct.InstallAction.Nothing;
            }
            else if (componentAdd.Checked)
            {
                if (installedVersion == "")
                {
                    installAction = SOSProduct.InstallAction.Install;
                }
                else
                {
                    installAction = SOSProduct.InstallAction.Update;
                }
            }
            else
            {
                installAction = SOSProduct.InstallAction.Nothing;
            }
        }
        /// <summary>
        /// A checked remove box gives Uninstall regardless of installedVersion; a missing or
        /// unchecked control gives Nothing.
        /// </summary>
        public void setInstallActionFromRemoveProductComponent()
        {
            if (componentRemove == null)
            {
                installAction = SOSProduct.InstallAction.Nothing;
            }
            else if (componentRemove.Checked)
            {
                installAction = SOSProduct.InstallAction.Uninstall;
            }
            else
            {
                installAction = SOSProduct.InstallAction.Nothing;
            }
        }
        /// <summary>
        /// Invoke runs the assignment on the thread that owns componentInstall and waits for it to
        /// finish, so worker threads can call this; createInstallComponent must have run first.
        /// </summary>
        public void setComponentState(ProductComponent.ComponentState state)
        {
            componentInstall.Invoke(new MethodInvoker(delegate { componentInstall.State = state; }));
        }
        /// <summary>
        /// Chooses the status text from installAction and, for an installed product, from
        /// Form1.comprareVersion. A result other than -1, 0 or 1 leaves the text unchanged, but
        /// Update is still set.
        /// </summary>
        public void setUpdateText()
        {
            componentInstall.Invoke(new MethodInvoker(delegate
            {
                if (installAction == SOSProduct.InstallAction.Uninstall)
                {
                    componentInstall.setUpdateText("Uninstalled");
                }
                else
                {
                    if (installedVersion != "")
                    {
                        int ver = Form1.comprareVersion(installedVersion, embeddedVersion);
                        if (ver == 0)
                            componentInstall.setUpdateText("Up To Date");
                        else if (ver == 1)
                            componentInstall.setUpdateText("Downgraded");
                        else if (ver == -1)
                            componentInstall.setUpdateText("Updated");
                    }
                    else
                        componentInstall.setUpdateText("Installed");
                }
                componentInstall.Update = true;
            }));
        }
        public ProductComponent createInstallComponent()
        {
            componentInstall = new ProductComponent(name);
            // The info element is hidden when the resources hold no object under the key built
            // from shortName; the other two creators make the same check.
            if (global::Bootstrapper.Properties.Resources.ResourceManager.GetObject(string.Format("SOS2012_INFO_{0}_706_564", shortName)) == null)
                componentInstall.setInfoVisibility(false);
            return componentInstall;
        }
        public ProductComponent createAddFeatureComponent()
        {
            // No embedded version means no matching .msi was read, so there is nothing to add, and
            // componentAdd keeps its previous value.
            if (embeddedVersion == "")
                return null;
            if (shortName == "MC")
                return null; // Mail component can't be installed
            componentAdd = new ProductComponent(name, embeddedVersion, this, isUpdate(), ! isUpdate(), isUpdate());
            if (global::Bootstrapper.Properties.Resources.ResourceManager.GetObject(string.Format("SOS2012_INFO_{0}_706_564", shortName)) == null)
                componentAdd.setInfoVisibility(false);
            // Example: winProductType Servers (6) on a workstation (1) gives 6 & 1 = 0, so the box
            // is disabled. If GetVersionEx failed, computerProductType is None (0) and every add
            // box is disabled.
            if ((this.winProductType & computerProductType) == 0) // bitwise and
                componentAdd.CheckBoxEnabled = false;
            return componentAdd;
        }
        public ProductComponent createRemoveFeatureComponent()
        {
            if (shortName == "MC")
                return null; // Mail component can't be uninstalled
            // Unlike the add control, this one is built even when no embedded version was found.
            componentRemove = new ProductComponent(name, "", this, false, true, false);
            if (global::Bootstrapper.Properties.Resources.ResourceManager.GetObject(string.Format("SOS2012_INFO_{0}_706_564", shortName)) == null)
                componentRemove.setInfoVisibility(false);           
            return componentRemove;
        }
        #region Support for checking the product type of the OS using GetVersionEx
        //constants and structures for GetVersionEx

        [StructLayout(LayoutKind.Sequential)]
        private struct OSVERSIONINFOEX
        {
            /// <summary>
            /// Fields follow the native layout in order, with szCSDVersion inlined as 128
            /// characters; Marshal.SizeOf of this struct is the value the API expects in
            /// dwOSVersionInfoSize.
            /// </summary>
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// The values are distinct bits so they combine: All is 1|2|4 = 7 and Servers is 2|4 = 6.
        /// </summary>
        public enum WinProductType : int
        {
            None = 000,
            Workstation = 001,
            ServerStandalone = 002,
            ServerDC = 004,
            All = (Workstation | ServerStandalone | ServerDC),
            Servers = (ServerDC | ServerStandalone)
        }
        
        /// <returns>0 if none - one of values in WinProductType</returns>
        public static WinProductType getWinProductType()
            {
                //seed the vrsn block for its size
                //it IS required
                OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
                osVersionInfo.dwOSVersionInfoSize = (uint)Marshal.SizeOf(osVersionInfo);
                if (GetVersionEx(ref osVersionInfo) == false)
                {
                    return WinProductType.None;
                }
                else
                {
                    // The native codes run 1, 2, 3 but the enum uses bits, so code 2 maps to
                    // ServerDC (4) and code 3 maps to ServerStandalone (2); any other code gives
                    // None.
                    int productType = osVersionInfo.wProductType;
                    
                    //determine the product type
                    switch (productType)
                    {
                        //workstation
                        case 1:
                            return WinProductType.Workstation;
                        //domain controller
                        case 2:
                            return WinProductType.ServerDC;
                        //server
                        case 3:
                            return WinProductType.ServerStandalone;
                        default:
                            return WinProductType.None;
                    }
                }
            }
        #endregion
        /// <summary>
        /// Evaluated once, when the class is first used, and shared by every instance through
        /// createAddFeatureComponent.
        /// </summary>
        private static WinProductType computerProductType = getWinProductType();
    }
}
