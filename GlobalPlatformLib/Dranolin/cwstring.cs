/*
 * Opaque 20-byte struct with no declared fields, so its contents are reached only through
 * pointers: CopyFrom hands both pointers to Module1.AssignString and Release hands its pointer to
 * Module1.cur.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Dranolin
{
    [StructLayout(LayoutKind.Sequential, Size = 20)]
    internal struct cwstring
    {
        [SpecialName]
        public static unsafe void CopyFrom(cwstring* param1, cwstring* param2)
            => Module1.AssignString(param1, param2);
        [SpecialName]
        public static unsafe void Release(cwstring* param1)
            => Module1.cur(param1);
    }
}
