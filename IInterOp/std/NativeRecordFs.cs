/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to Module1.ghp.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeRecordFs
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordFs* self, NativeRecordFs* other)
	{
		Module1.ghp(self, other);
	}
}
