/*
 * Native C++ type with no managed fields; CopyFrom passes self, then other, to
 * Module1.UIntAllocatorAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct UIntAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(UIntAllocator* self, UIntAllocator* other)
	{
		Module1.UIntAllocatorAssign(self, other);
	}
}
