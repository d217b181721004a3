/*
 * Managed view of a native C++ type with no fields; CopyFrom passes self, then other, to
 * Module1.LogMessageAllocatorAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct LogMessageAllocator
{
	[SpecialName]
	public unsafe static void CopyFrom(LogMessageAllocator* self, LogMessageAllocator* other)
	{
		Module1.LogMessageAllocatorAssign(self, other);
	}
}
