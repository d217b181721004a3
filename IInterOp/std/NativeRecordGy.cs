/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to Module1.gir.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeRecordGy
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordGy* self, NativeRecordGy* other)
	{
		Module1.gir(self, other);
	}
}
