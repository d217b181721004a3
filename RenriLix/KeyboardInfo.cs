/*
 * Reads a key's state through the Win32 GetKeyState call and splits the returned 16-bit value into
 * a pressed flag and a toggled flag, returned as an immutable KeyStateInfo value.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace RenriLix
{
    public class KeyboardInfo
    {
        [DllImport("user32")]
        private static extern short GetKeyState(int vKey);

        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private KeyboardInfo()
        {            
        }

        public static KeyStateInfo GetKeyState(Keys key)
        {
            // The cast to int selects the native overload instead of calling this method again.
            short retVal = GetKeyState((int)key);
            int low = Low(retVal);
            int high = High(retVal);
            bool isToggled = low == 1;
            bool isPressed = high == 1;
            return new KeyStateInfo(key, isPressed, isToggled);
        }

        /// <summary>
        /// A pressed key yields a negative short, which stays negative when widened to int;
        /// shifting right 16 then gives -1 and the mask gives 1 (e.g. -127 gives 1). The positive
        /// values 1 and above shift to 0, and zero masks to 0.
        /// </summary>
        private static int High(int keyState)
        {
            if (keyState > 0)
                return keyState >> 16;

            return (keyState >> 16) & 1;
        }

        private static int Low(int keyState)
        {
            // The low bit is the toggled state, whether or not the key is down.
            return keyState & 1;
        }

       
    }

    public struct KeyStateInfo
    {
        private Keys _key;
        private bool _isPressed;
        private bool _isToggled;

        public KeyStateInfo(Keys key, bool ispressed, bool istoggled)
        {
            _key = key;
            _isPressed = ispressed;
            _isToggled = istoggled;
        }

        /// <summary>
        /// Stands for no key: not pressed and not toggled.
        /// </summary>
        public static KeyStateInfo Default
        {
            get
            {
                return new KeyStateInfo(Keys.None, false, false);
            }
        }

        public Keys Key
        {
            get
            {
                return _key;
            }
        }

        public bool IsPressed
        {
            get
            {
                return _isPressed;
            }
        }

        public bool IsToggled
        {
            get
            {
                return _isToggled;
            }
        }
    }
}
