/*
 * Opaque value type given a 35-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[UnsafeValueType]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 35)]
internal struct NativeBlock35
{
	private long _alignment;
}
