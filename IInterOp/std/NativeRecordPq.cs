using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std;

[MiscellaneousBits(64)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct NativeRecordPq
{
	[SpecialName]
	public unsafe static void CopyFrom(NativeRecordPq* self, NativeRecordPq* other)
	{
		Module1.PriorityQueueAssign(self, other);
	}
}
