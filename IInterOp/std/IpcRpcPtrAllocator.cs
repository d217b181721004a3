/*
 * Managed view of a native C++ type with no fields; CopyFrom passes self, then other, to
 * Module1.IpcRpcPtrAllocatorAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct IpcRpcPtrAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(IpcRpcPtrAllocator* self, IpcRpcPtrAllocator* other)
	{
		Module1.IpcRpcPtrAllocatorAssign(self, other);
	}
}
