/*
 * Opaque value type given a 47-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 47)]
[DebugInfoInPDB]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock47
{
	private long _alignment;
}
