/*
 * Opaque value type given a 46-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 46)]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
internal struct NativeBlock46
{
	private long _alignment;
}
