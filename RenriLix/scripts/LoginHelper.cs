// Example SSO script: logs every navigation, cancels navigations to pages with "blocked" in the
// URL, and sends the intranet login page the session's logon mode.
using System.Reflection;

[assembly: AssemblyFileVersion("1.0.2.0")]

namespace RenriLix
{
    public class LoginHelper : SSOScript
    {
        private IRenriLix renriLix;
        private Log log;

        public override void eventInit(IRenriLix renriLix, Log log)
        {
            this.renriLix = renriLix;
            this.log = log;
            renriLix.EBeforeNavigate2 += new EBeforeNavigate2EventHandler(beforeNavigate2);
            renriLix.EDocumentComplete += new EDocumentCompleteEventHandler(documentComplete);
        }

        private void beforeNavigate2(object sender, EBeforeNavigate2EventArgs e)
        {
            string url = e.URL.ToString();
            // The match is case-sensitive and can fall anywhere in the URL, query included. It is
            // tested first, so a blocked URL that also ends in "/login" is canceled, not
            // rewritten.
            if (url.Contains("blocked"))
            {
                e.Cancel = true;
                log.send("LoginHelper: canceled " + url);
            }
            else if (url.EndsWith("/login"))
            {
                // Only a URL that ends exactly in "/login" reaches this branch; one with a query
                // or a trailing slash is only logged. The result is the URL followed by "?mode="
                // and the logon mode, which no longer ends in "/login", so it would not be
                // rewritten a second time.
                e.URL = url + "?mode=" + renriLix.getLogonMode();
                log.send("LoginHelper: rewrote " + url + " to " + e.URL);
            }
            else
            {
                log.send("LoginHelper: BeforeNavigate2 " + url);
            }
        }

        private void documentComplete(object sender, EDocumentCompleteEventArgs e)
        {
            log.send("LoginHelper: DocumentComplete " + e.URL);
        }
    }
}
