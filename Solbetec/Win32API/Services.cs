/*
 * Each public method opens the service control manager and then the service through open, asking
 * only for the one access right its call needs. It makes that single call and closes both handles
 * again, so no handle or other state outlives a call. Start and stop return as soon as the manager
 * has taken the request. WaitForServiceStatus therefore polls getServiceStatus afterwards until
 * the service reaches the wanted state.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;

namespace Solbetec.Win32API
{
    /// <summary>
    /// Controls a service of the service control manager on a host ("." is this machine) through
    /// advapi32. Start and stop throw a Win32Exception when the manager refuses; the queries and
    /// setServiceStartMode do not throw, they are called from timers and list events: a service
    /// that cannot be queried gives status 0 and start mode -1, and a refused change gives false.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// These are access rights from the Win32 service API. Each method passes open only the
        /// right its call needs, such as SERVICE_START for starting, so a caller allowed to start a
        /// service but not to reconfigure it still succeeds.
        /// </summary>
        private const uint SC_MANAGER_CONNECT = 0x0001;
        private const uint SERVICE_QUERY_CONFIG = 0x0001;
        private const uint SERVICE_CHANGE_CONFIG = 0x0002;
        private const uint SERVICE_QUERY_STATUS = 0x0004;
        private const uint SERVICE_START = 0x0010;
        private const uint SERVICE_STOP = 0x0020;
        /// <summary>
        /// The control code given to ControlService to ask a running service to stop.
        /// </summary>
        private const uint SERVICE_CONTROL_STOP = 0x00000001;
        /// <summary>
        /// Passed to ChangeServiceConfig for each numeric field that must keep its current value.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xffffffff;
        /// <summary>
        /// The error that the first, empty-buffer QueryServiceConfig call is expected to give; it
        /// means needed now holds the buffer size.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        /// <summary>
        /// Seven DWORDs in sequential layout, so the marshaler passes this as the native
        /// SERVICE_STATUS; the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SERVICE_STATUS
        {
            public uint dwServiceType;
            /// <summary>
            /// Its values 1 to 7, from stopped to paused, are the same numbers as
            /// ServiceControllerStatus, which lets getServiceStatus cast it directly; 4, for
            /// example, is Running.
            /// </summary>
            public uint dwCurrentState;
            public uint dwControlsAccepted;
            public uint dwWin32ExitCode;
            public uint dwServiceSpecificExitCode;
            public uint dwCheckPoint;
            public uint dwWaitHint;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool QueryServiceStatus(IntPtr hService, ref SERVICE_STATUS lpServiceStatus);

        /// <summary>
        /// This shares its name with the public StartService; the compiler picks this one for the
        /// (IntPtr, uint, string[]) arguments.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool StartService(IntPtr hService, uint dwNumServiceArgs, string[] lpServiceArgVectors);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool ControlService(IntPtr hService, uint dwControl, ref SERVICE_STATUS lpServiceStatus);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ChangeServiceConfig(IntPtr hService, uint dwServiceType, uint dwStartType, uint dwErrorControl,
            string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies,
            string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool QueryServiceConfig(IntPtr hService, IntPtr lpServiceConfig, uint cbBufSize, out uint pcbBytesNeeded);

        /// <summary>
        /// Opens the service with the access asked for; throws a Win32Exception when the manager
        /// or the service cannot be opened.
        /// </summary>
        private static IntPtr open(string host, string serviceName, uint access, out IntPtr scm)
        {
            // Both "." and "" become null, which the manager takes as this machine; any other name
            // opens that host's manager remotely. Connect is the only right needed to open a
            // service.
            scm = OpenSCManager((host == "." || host == "") ? null : host, null, SC_MANAGER_CONNECT);
            if (scm == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            IntPtr service = OpenService(scm, serviceName, access);
            if (service == IntPtr.Zero)
            {
                // The error is read before CloseServiceHandle, whose own call could replace the
                // last error. The manager handle is then closed, so the throw leaves no handle
                // open.
                int error = Marshal.GetLastWin32Error();
                CloseServiceHandle(scm);
                throw new Win32Exception(error);
            }
            return service;
        }

        /// <summary>
        /// The service handle is closed before the manager handle it was opened from.
        /// </summary>
        private static void close(IntPtr service, IntPtr scm)
        {
            CloseServiceHandle(service);
            CloseServiceHandle(scm);
        }

        public static void StartService(string host, string serviceName)
        {
            IntPtr scm;
            IntPtr service = open(host, serviceName, SERVICE_START, out scm);
            try
            {
                // No start arguments are passed. A refusal, such as a service that is already
                // running or is disabled, becomes a Win32Exception after the finally has closed
                // the handles.
                if (!StartService(service, 0, null))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                close(service, scm);
            }
        }

        public static void StopService(string host, string serviceName)
        {
            IntPtr scm;
            IntPtr service = open(host, serviceName, SERVICE_STOP, out scm);
            try
            {
                SERVICE_STATUS status = new SERVICE_STATUS();
                // This only sends the stop request; the status the call fills in is discarded, and
                // the method returns without waiting for the service to stop.
                if (!ControlService(service, SERVICE_CONTROL_STOP, ref status))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                close(service, scm);
            }
        }

        public static ServiceControllerStatus getServiceStatus(string host, string serviceName)
        {
            try
            {
                IntPtr scm;
                // A Win32Exception from open lands in the catch below. A missing service or a host
                // that cannot be reached therefore gives status 0, which is no
                // ServiceControllerStatus member.
                IntPtr service = open(host, serviceName, SERVICE_QUERY_STATUS, out scm);
                SERVICE_STATUS status = new SERVICE_STATUS();
                bool ok = QueryServiceStatus(service, ref status);
                // QueryServiceStatus does not throw, so on this path the handles are always closed
                // before returning.
                close(service, scm);
                return ok ? (ServiceControllerStatus)status.dwCurrentState : (ServiceControllerStatus)0;
            }
            catch (Win32Exception)
            {
                return (ServiceControllerStatus)0;
            }
        }

        public static ServiceStartMode getServiceStartMode(string host, string serviceName)
        {
            try
            {
                IntPtr scm;
                IntPtr service = open(host, serviceName, SERVICE_QUERY_CONFIG, out scm);
                try
                {
                    uint needed;
                    // This is a sizing call with no buffer. It is expected to fail with
                    // ERROR_INSUFFICIENT_BUFFER and set needed to the byte count the configuration
                    // takes. Any other outcome gives -1.
                    QueryServiceConfig(service, IntPtr.Zero, 0, out needed);
                    if (Marshal.GetLastWin32Error() != ERROR_INSUFFICIENT_BUFFER)
                        return (ServiceStartMode)(-1);
                    // This unmanaged block has the size the first call reported. It is freed in
                    // the finally below on every path, including the early return.
                    IntPtr config = Marshal.AllocHGlobal((int)needed);
                    try
                    {
                        // On success, offset 4 skips the 4-byte dwServiceType. The start type read
                        // there casts straight to ServiceStartMode because the numbers match; for
                        // example, 3 for demand start is Manual.
                        if (!QueryServiceConfig(service, config, needed, out needed))
                            return (ServiceStartMode)(-1);
                        // QUERY_SERVICE_CONFIG: dwServiceType, dwStartType, ...
                        return (ServiceStartMode)Marshal.ReadInt32(config, 4);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(config);
                    }
                }
                finally
                {
                    close(service, scm);
                }
            }
            catch (Win32Exception)
            {
                return (ServiceStartMode)(-1);
            }
        }

        public static bool setServiceStartMode(string host, string serviceName, ServiceStartMode startMode)
        {
            try
            {
                IntPtr scm;
                IntPtr service = open(host, serviceName, SERVICE_CHANGE_CONFIG, out scm);
                // SERVICE_NO_CHANGE, the null strings and the zero tag pointer leave every setting
                // but the start type as it is. ServiceStartMode values equal the Win32 start
                // types, so Disabled (4) is passed on as the native disabled value.
                bool ok = ChangeServiceConfig(service, SERVICE_NO_CHANGE, (uint)startMode, SERVICE_NO_CHANGE,
                    null, null, IntPtr.Zero, null, null, null, null);
                close(service, scm);
                return ok;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Polls the status every quarter second until it is the one asked for or the timeout (in
        /// seconds) has passed; true when it was reached.
        /// </summary>
        public static bool WaitForServiceStatus(string host, string serviceName, ServiceControllerStatus desiredStatus, int timeoutSeconds)
        {
            // With a timeout of 10 seconds the status is read about 40 times. A timeout of 0 or
            // less checks once and returns false if the status is not already reached. A service
            // that cannot be queried reports 0, which matches no ServiceControllerStatus member,
            // so the wait runs out the full timeout.
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            while (getServiceStatus(host, serviceName) != desiredStatus)
            {
                if (DateTime.Now >= end)
                    return false;
                Thread.Sleep(250);
            }
            return true;
        }
    }
}
