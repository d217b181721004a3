using System;
using System.Windows.Forms;

namespace Solbetec.LDRConfigurator
{
    static class Program
    {
        /// <summary>
        /// Set by "-debug": IIS configuration and service are used in a debug build too.
        /// </summary>
        internal static bool debugging;

        /// <summary>
        /// "-uninstall" removes the Web Gateway from IIS without a window and ends; "-net" also
        /// offers connecting to another host.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            debugging = Array.IndexOf(args, "-debug") >= 0;
            if (Array.IndexOf(args, "-uninstall") >= 0)
            {
                new WGConfigurator(true, false);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new WGConfigurator(false, Array.IndexOf(args, "-net") >= 0));
        }
    }
}
