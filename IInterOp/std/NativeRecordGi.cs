using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeRecordGi
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordGi* self, NativeRecordGi* other)
	{
		Module1.gie(self, other);
	}
}
