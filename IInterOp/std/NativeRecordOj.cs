/*
 * Native C++ type with no managed fields; CopyFrom hands self, then other, unchanged to
 * Module1.OjAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeRecordOj
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordOj* self, NativeRecordOj* other)
	{
		Module1.OjAssign(self, other);
	}
}
