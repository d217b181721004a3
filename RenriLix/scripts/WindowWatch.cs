// Example SSO script: logs the navigations it sees and counts the window events, logging every
// tenth.
using System.Reflection;

[assembly: AssemblyFileVersion("2.1.0.0")]

namespace RenriLix
{
    public class WindowWatch : SSOScript
    {
        private Log log;
        /// <summary>
        /// Counts every EWindow event this script has received since eventInit.
        /// </summary>
        private int windowEvents = 0;

        public override void eventInit(IRenriLix renriLix, Log log)
        {
            this.log = log;
            renriLix.windowEventInterval = 200;
            renriLix.ENavigateComplete2 += new ENavigateComplete2EventHandler(navigateComplete2);
            renriLix.EWindow += new EWindowEventHandler(window);
        }

        private void navigateComplete2(object sender, ENavigateComplete2EventArgs e)
        {
            log.send("WindowWatch: NavigateComplete2 " + e.e);
        }

        private void window(object sender, EWindowEventArgs e)
        {
            // The increment comes first, so the first event makes the count 1 and is logged, then
            // the 11th, the 21st and so on: one event in every ten.
            if (++windowEvents % 10 == 1)
                log.send("WindowWatch: window event " + windowEvents);
        }
    }
}
