using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeRecordPd
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordPd* self, NativeRecordPd* other)
	{
		Module1.PdAssign(self, other);
	}
}
