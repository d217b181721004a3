/*
 * Opaque value type given a 43-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[DebugInfoInPDB]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 43)]
[MiscellaneousBits(65)]
internal struct NativeBlock43
{
	private long _alignment;
}
