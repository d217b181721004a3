/*
 * Managed view of a native C++ type with no managed fields; CopyFrom passes self, then other, to
 * Module1.ByteListAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct ByteBufferAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(ByteBufferAllocator* self, ByteBufferAllocator* other)
	{
		Module1.ByteListAssign(self, other);
	}
}
