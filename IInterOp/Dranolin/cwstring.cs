/*
 * Opaque native string value with a 40-byte layout. CopyFrom passes self and then other to
 * Module1.goe, and Release passes self to Module1.gof.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace Dranolin;

[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 40)]
internal struct cwstring
{
	private long _alignment;

	[SpecialName]
	public unsafe static void CopyFrom(cwstring* self, cwstring* other)
	{
		Module1.goe(self, other);
	}

	[SpecialName]
	public unsafe static void Release(cwstring* self)
	{
		Module1.gof(self);
	}
}
