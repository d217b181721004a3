/*
 * Opaque value type given a 39-byte layout size, declaring only an alignment field.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[MiscellaneousBits(65)]
[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 39)]
[DebugInfoInPDB]
internal struct NativeBlock39
{
	private long _alignment;
}
