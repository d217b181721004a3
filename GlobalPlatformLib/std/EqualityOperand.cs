/*
 * Assign does no work itself; it calls Module1.dqs with both pointers.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct EqualityOperand
    {
        [SpecialName]
        public static unsafe void Assign(EqualityOperand* param1, EqualityOperand* param2)
            => Module1.dqs(param1, param2);
    }
}
