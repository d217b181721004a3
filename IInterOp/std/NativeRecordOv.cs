using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeRecordOv
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordOv* self, NativeRecordOv* other)
	{
		Module1.OvAssign(self, other);
	}
}
