using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct NativeRecordPy
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordPy* self, NativeRecordPy* other)
	{
		Module1.PyAssign(self, other);
	}
}
