/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to Module1.ipu.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeRecordHx
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordHx* self, NativeRecordHx* other)
	{
		Module1.ipu(self, other);
	}
}
