/*
 * Opaque value type given a 41-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[MiscellaneousBits(65)]
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 41)]
[DebugInfoInPDB]
internal struct NativeBlock41
{
	private long _alignment;
}
