/*
 * Assign forwards its two pointer arguments directly to Module1.dwe.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct HashOperand
    {
        [SpecialName]
        public static unsafe void Assign(HashOperand* param1, HashOperand* param2)
            => Module1.dwe(param1, param2);
    }
}
