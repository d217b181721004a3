/*
 * Assign hands its two pointers, in order, to Module1.dum, adding nothing.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct ResettableOperand
    {
        [SpecialName]
        public static unsafe void Assign(ResettableOperand* param1, ResettableOperand* param2)
            => Module1.dum(param1, param2);
    }
}
