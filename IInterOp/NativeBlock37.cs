/*
 * Opaque value type given a 37-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 37)]
[UnsafeValueType]
internal struct NativeBlock37
{
	private long _alignment;
}
