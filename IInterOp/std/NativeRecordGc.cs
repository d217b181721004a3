/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to Module1.ghv.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct NativeRecordGc
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordGc* self, NativeRecordGc* other)
	{
		Module1.ghv(self, other);
	}
}
