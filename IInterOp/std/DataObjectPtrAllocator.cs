/*
 * Managed view of a native C++ type with no managed fields; CopyFrom passes self, then other, to
 * Module1.gie.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct DataObjectPtrAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(DataObjectPtrAllocator* self, DataObjectPtrAllocator* other)
	{
		Module1.gie(self, other);
	}
}
