/*
 * Assign forwards both pointers unchanged to Module1.dvi, adding no logic.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct StreamOperand
    {
        [SpecialName]
        public static unsafe void Assign(StreamOperand* param1, StreamOperand* param2)
            => Module1.dvi(param1, param2);
    }
}
