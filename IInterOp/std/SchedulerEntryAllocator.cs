/*
 * Managed view of a native C++ type with no managed fields; CopyFrom passes self, then other, to
 * Module1.SchedulerEntryAllocatorAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct SchedulerEntryAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(SchedulerEntryAllocator* self, SchedulerEntryAllocator* other)
	{
		Module1.SchedulerEntryAllocatorAssign(self, other);
	}
}
