/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to Module1.ghu.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeRecordFy
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordFy* self, NativeRecordFy* other)
	{
		Module1.ghu(self, other);
	}
}
