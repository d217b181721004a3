/*
 * Declares the msi.dll functions, error codes and constants that the setup uses to read product
 * and package data and to install or remove products. Database, view and record calls hand out
 * IntPtr handles that the caller passes on to later calls and must release with MsiCloseHandle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace WindowsInstaller
{
    /// <summary>
    /// The msi.dll (Windows Installer) functions the setup calls, by handle.
    /// </summary>
    public static class Msi
    {
        /// <summary>
        /// Windows Installer functions return these codes as an unsigned UINT, which the uint base
        /// type matches; codes not listed here still arrive as plain numbers.
        /// </summary>
        public enum MsiError : uint
        {
            SUCCESS = 0,
            INVALID_HANDLE = 6,
            INVALID_PARAMETER = 87,
            OPEN_FAILED = 110,
            MORE_DATA = 234,
            NO_MORE_ITEMS = 259,
            INSTALL_FAILURE = 1603,
            UNKNOWN_PRODUCT = 1605,
            UNKNOWN_PROPERTY = 1608,
            BAD_QUERY_SYNTAX = 1615,
            INSTALL_PACKAGE_OPEN_FAILED = 1619,
            INSTALL_TRANSFORM_FAILURE = 1624,
            FUNCTION_FAILED = 1627,
            PRODUCT_VERSION = 1638
        }

        /// <summary>
        /// The MSIDBOPEN_* values, passed to msi.dll in place of a string pointer.
        /// </summary>
        public enum MsiDbPersistMode : int
        {
            ReadOnly = 0,
            Transact = 1,
            Direct = 2,
            Create = 3,
            CreateDirect = 4
        }

        public enum InstallState : int
        {
            /// <summary>
            /// The INSTALLSTATE_ABSENT value, which MsiConfigureProduct takes as a request to
            /// remove the product.
            /// </summary>
            Absent = 2
        }

        /// <summary>
        /// The product property name MsiGetProductInfo takes to return the installed version as
        /// text.
        /// </summary>
        public const string INSTALLPROPERTY_VERSIONSTRING = "VersionString";

        public static MsiError MsiOpenDatabase(string path, MsiDbPersistMode persist, out IntPtr database)
        {
            // The persist mode's integer is wrapped as a pointer value and handed to the private
            // overload below, whose parameter is declared IntPtr for that reason.
            return MsiOpenDatabase(path, new IntPtr((int)persist), out database);
        }

        /// <summary>
        /// CharSet.Ansi binds the A entry points, so paths and strings are converted to the system
        /// ANSI code page.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        static extern MsiError MsiOpenDatabase(string path, IntPtr persist, out IntPtr database);

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        public static extern MsiError MsiDatabaseOpenView(IntPtr database, string query, out IntPtr view);

        [DllImport("msi.dll")]
        public static extern MsiError MsiViewExecute(IntPtr view, IntPtr record);

        [DllImport("msi.dll")]
        public static extern MsiError MsiViewFetch(IntPtr view, ref IntPtr record);

        /// <summary>
        /// length goes in as the buffer's size in characters and comes back as the number of
        /// characters in the value; a buffer that is too small gives MORE_DATA.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        public static extern MsiError MsiRecordGetString(IntPtr record, uint field, StringBuilder value, ref uint length);

        [DllImport("msi.dll")]
        public static extern MsiError MsiCloseHandle(IntPtr handle);

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        public static extern MsiError MsiGetProductInfo(string product, string property, StringBuilder value, ref uint length);

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        public static extern MsiError MsiInstallProduct(string packagePath, string commandLine);

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        public static extern MsiError MsiConfigureProduct(string product, int installLevel, InstallState installState);
    }
}
