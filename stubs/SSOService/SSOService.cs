// Stand-in: replaces the single sign-on service that VallaNia (IInterOp.dll) asks over its IPC pipe.
// It answers every session with the logon mode of its own setting, SSO_LOGON_MODE (Password,
// SmartCard or Unknown; by default Password), on the pipe SSO_SERVICE_PIPE (by default
// "SOS2012SSO"). A request is one line, "LOGONMODE <session id>"; the answer is one line.
using System;
using System.IO;
using System.IO.Pipes;

namespace SSOService
{
    public static class Program
    {
        public static void Main()
        {
            string pipeName = Environment.GetEnvironmentVariable("SSO_SERVICE_PIPE") ?? "SOS2012SSO";
            string logonMode = Environment.GetEnvironmentVariable("SSO_LOGON_MODE") ?? "Password";
            Console.WriteLine("SSOService: pipe {0}, logon mode {1}", pipeName, logonMode);
            while (true)
            {
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut))
                {
                    pipe.WaitForConnection();
                    try
                    {
                        StreamReader reader = new StreamReader(pipe);
                        StreamWriter writer = new StreamWriter(pipe);
                        string request = reader.ReadLine() ?? "";
                        string[] words = request.Split(' ');
                        string answer = words[0] == "LOGONMODE" && words.Length == 2 ? logonMode : "ERROR unknown request";
                        Console.WriteLine("SSOService: {0} -> {1}", request, answer);
                        writer.WriteLine(answer);
                        writer.Flush();
                    }
                    catch (IOException ex)
                    {
                        Console.WriteLine("SSOService: " + ex.Message);
                    }
                }
            }
        }
    }
}
