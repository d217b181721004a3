/*
 * Native C++ type with no managed fields; CopyFrom hands self, then other, unchanged to
 * Module1.JaAssign.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeRecordJa
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordJa* self, NativeRecordJa* other)
	{
		Module1.JaAssign(self, other);
	}
}
