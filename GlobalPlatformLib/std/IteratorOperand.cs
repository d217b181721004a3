/*
 * Assign relays both struct pointers unchanged to Module1.dxj and returns nothing.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct IteratorOperand
    {
        [SpecialName]
        public static unsafe void Assign(IteratorOperand* param1, IteratorOperand* param2)
            => Module1.dxj(param1, param2);
    }
}
