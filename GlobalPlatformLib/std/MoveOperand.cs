/*
 * Assign is a one-line pass-through of both pointers to Module1.dpd.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct MoveOperand
    {
        [SpecialName]
        public static unsafe void Assign(MoveOperand* param1, MoveOperand* param2)
            => Module1.dpd(param1, param2);
    }
}
