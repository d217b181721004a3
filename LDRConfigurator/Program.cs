using System;
using System.Windows.Forms;

namespace Solbetec.LDRConfigurator
{
    static class Program
    {
        /// <summary>
        /// Starts the configurator; "-net" also offers connecting to another host.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            LDRConfigurator.networkMode = Array.IndexOf(args, "-net") >= 0;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LDRConfigurator());
        }
    }
}
