using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeRecordIx
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordIx* self, NativeRecordIx* other)
	{
		Module1.IxAssign(self, other);
	}
}
