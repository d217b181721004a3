using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeRecordPm
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordPm* self, NativeRecordPm* other)
	{
		Module1.PmAssign(self, other);
	}
}
