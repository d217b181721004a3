/*
 * Assign delegates entirely to Module1.exa, passing both pointers in order.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct CopyOperand
    {
        [SpecialName]
        public static unsafe void Assign(CopyOperand* param1, CopyOperand* param2)
            => Module1.exa(param1, param2);
    }
}
