/*
 * Managed view of a native C++ type with no fields; CopyFrom passes self, then other, to
 * Module1.ThreadPtrAllocatorAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct ThreadPtrAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(ThreadPtrAllocator* self, ThreadPtrAllocator* other)
	{
		Module1.ThreadPtrAllocatorAssign(self, other);
	}
}
