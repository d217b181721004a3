/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to Module1.gis.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeRecordHi
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordHi* self, NativeRecordHi* other)
	{
		Module1.gis(self, other);
	}
}
