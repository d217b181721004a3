using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct NativeRecordOz
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordOz* self, NativeRecordOz* other)
	{
		Module1.OzAssign(self, other);
	}
}
