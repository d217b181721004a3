/*
 * Managed view of a native C++ type with no managed fields; CopyFrom passes self, then other, to
 * Module1.PriorityQueueAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct DynTokenAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(DynTokenAllocator* self, DynTokenAllocator* other)
	{
		Module1.PriorityQueueAssign(self, other);
	}
}
