/*
 * Opaque native list value with a 48-byte layout. CopyFrom passes self and then other to
 * Module1.ggs, and Release passes self to Module1.ggt.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct CwStringList
{
	private long _Cnt;

	[SpecialName]
	public unsafe static void CopyFrom(CwStringList* self, CwStringList* other)
	{
		Module1.ggs(self, other);
	}

	[SpecialName]
	public unsafe static void Release(CwStringList* self)
	{
		Module1.ggt(self);
	}
}
