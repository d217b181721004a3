/*
 * Opaque value type given a 32-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 32)]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct NativeBlock32
{
	private long _alignment;
}
