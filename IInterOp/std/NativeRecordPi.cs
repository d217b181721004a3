using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
internal struct NativeRecordPi
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordPi* self, NativeRecordPi* other)
	{
		Module1.PiAssign(self, other);
	}
}
