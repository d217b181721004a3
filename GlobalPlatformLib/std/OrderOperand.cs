/*
 * Assign forwards both pointers, first then second, to Module1.drt.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct OrderOperand
    {
        [SpecialName]
        public static unsafe void Assign(OrderOperand* param1, OrderOperand* param2)
            => Module1.drt(param1, param2);
    }
}
