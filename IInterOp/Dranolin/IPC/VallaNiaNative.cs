namespace Dranolin.IPC;

// Opaque declarations of the native IPC and configuration objects VallaNia keeps pointers to;
// their code is in the native library, which is not in the repository.
public struct IPCTransportProvider { }
public struct IPCClient { }
public struct CLCSessionInfo { }
public struct CLCConfigMain { }
public struct CLCConfigLog { }
public struct CLCConfigSSO { }
