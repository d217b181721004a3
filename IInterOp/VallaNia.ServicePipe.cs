using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;

namespace RenriLix;

/// <summary>
/// The managed half of VallaNia, the client of the single sign-on service: init connects to the
/// service's named pipe and asks it for the logon mode of this session.
/// </summary>
public partial class VallaNia
{
	private Log log;

	private IInterOp.LogonMode logonMode;

	/// <summary>
	/// The service's pipe: the setting SSO_SERVICE_PIPE, by default "SOS2012SSO".
	/// </summary>
	public static string pipeName = Environment.GetEnvironmentVariable("SSO_SERVICE_PIPE") ?? "SOS2012SSO";

	/// <summary>
	/// Throws when the service cannot be reached within 5 s or answers no known logon mode.
	/// </summary>
	private void init()
	{
		sessionID = (uint)Process.GetCurrentProcess().SessionId;
		using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
		{
			pipe.Connect(5000);
			StreamWriter writer = new StreamWriter(pipe);
			writer.WriteLine("LOGONMODE " + sessionID);
			writer.Flush();
			string answer = new StreamReader(pipe).ReadLine();
			logonMode = (IInterOp.LogonMode)Enum.Parse(typeof(IInterOp.LogonMode), answer);
		}
		if (log != null)
			log.send("VallaNia: session {0}, logon mode {1}", sessionID, logonMode);
	}

	public IInterOp.LogonMode getLogonMode()
	{
		return logonMode;
	}
}
