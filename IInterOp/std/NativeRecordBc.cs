/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to Module1.gdm.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct NativeRecordBc
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordBc* self, NativeRecordBc* other)
	{
		Module1.gdm(self, other);
	}
}
