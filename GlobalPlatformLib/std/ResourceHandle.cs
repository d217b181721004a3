/*
 * Opaque struct fixed at 24 bytes with no fields of its own. CopyFrom forwards both pointers to
 * Module1.djs, and Release forwards its single pointer to Module1.djt.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct ResourceHandle
    {
        [SpecialName]
        public static unsafe void CopyFrom(ResourceHandle* param1, ResourceHandle* param2)
            => Module1.djs(param1, param2);
        [SpecialName]
        public static unsafe void Release(ResourceHandle* param1)
            => Module1.djt(param1);
    }
}
