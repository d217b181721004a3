/*
 * Managed view of a native C++ type with no managed fields; CopyFrom passes both raw pointers,
 * self first and other second, unchanged to Module1.SyncClientResponseDomainAllocatorAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct SyncClientResponseDomainAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(SyncClientResponseDomainAllocator* self, SyncClientResponseDomainAllocator* other)
	{
		Module1.SyncClientResponseDomainAllocatorAssign(self, other);
	}
}
