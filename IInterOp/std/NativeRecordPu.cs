using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct NativeRecordPu
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordPu* self, NativeRecordPu* other)
	{
		Module1.ByteListAssign(self, other);
	}
}
