using System;
using System.Runtime.InteropServices;

namespace Solbetec.Win32API
{
    /// <summary>
    /// user32 functions the configurators call.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// Stops drawing in the window (IntPtr.Zero draws again). Only one window can be locked
        /// at a time; false when another one is.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool LockWindowUpdate(IntPtr hWndLock);
    }
}
