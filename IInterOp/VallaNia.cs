/*
 * Holds native pointers to IPC transport, client, session and configuration objects plus a session
 * ID. Both constructors set log, to null when none is given, and then call init.
 */
using Dranolin;
using Dranolin.IPC;

namespace RenriLix;

public partial class VallaNia : IInterOp.IInterOp
{
	private unsafe IPCTransportProvider* ipcTransport;

	private unsafe IPCClient* ipcClient;

	private unsafe CLCSessionInfo* clcSessionInfo;

	private unsafe CLCConfigMain* configMain;

	private unsafe CLCConfigLog* configLog;

	private unsafe CLCConfigSSO* configSSO;

	private uint sessionID;

	public VallaNia(Log log)
	{
		this.log = log;
		init();
	}

	public VallaNia()
	{
		log = null;
		init();
	}
}
