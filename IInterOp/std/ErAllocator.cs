/*
 * Native C++ type with no managed fields; CopyFrom passes self, then other, to
 * Module1.ErAllocatorAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct ErAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(ErAllocator* self, ErAllocator* other)
	{
		Module1.ErAllocatorAssign(self, other);
	}
}
