using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[StructLayout(LayoutKind.Sequential, Size = 48)]
internal struct NativeRecord48
{
	/// <summary>
	/// Only this field is declared; the layout size of 48 reserves the rest for native code.
	/// </summary>
	private long _Cnt;

	[SpecialName]
	public unsafe static void CopyFrom(NativeRecord48* self, NativeRecord48* other)
	{
		Module1.ggs(self, other);
	}

	[SpecialName]
	public unsafe static void Release(NativeRecord48* self)
	{
		Module1.ggt(self);
	}
}
