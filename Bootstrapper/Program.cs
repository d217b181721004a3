/*
 * Runs the setup window only in the first process to create a machine-wide named mutex; a later
 * launch shows a message and returns 109. The form is initialized before its message loop starts.
 * Its exitCode decides whether Application.Run happens and also becomes the process exit code.
 */
using System;
using System.Windows.Forms;
using Solbetec;
using System.Threading;

namespace Bootstrapper
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            bool createdNew = true;

            // The handle is disposed only at the end of the using block, after the form has
            // closed, so the single-instance check covers the whole run.
            using (Mutex mutex = new Mutex(true, "Global\\SOS2012Bootstrapper", out createdNew))
            {
                if (createdNew)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    Form1 form1 = new Form1(args);
                    try
                    {
                        // A failure here is shown but not rethrown, so the form still runs if
                        // exitCode is still 0 afterwards.
                        form1.init();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error initializing SOS 2012 Setup! [" + ex.ToString() + "]");
                    }
                    try
                    {
                        if (form1.exitCode == 0)
                        {
                            Application.Run(form1);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error running SOS 2012 Setup! [" + ex.ToString() + "]");
                    }

                    return form1.exitCode;
                }
                else
                {
                    MessageBox.Show("Solbetec SignOn Soltuions 2012 Setup is already running!");
                }
            }
            return 109;
        }
    }
}
