/*
 * Native record type with no managed fields. CopyFrom forwards self and then other to
 * Module1.JjAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeRecordJj
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordJj* self, NativeRecordJj* other)
	{
		Module1.JjAssign(self, other);
	}
}
