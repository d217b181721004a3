/*
 * Opaque value type given a 36-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[NativeCppClass]
[DebugInfoInPDB]
[UnsafeValueType]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct NativeBlock36
{
	private long _alignment;
}
