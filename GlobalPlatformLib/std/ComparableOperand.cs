/*
 * Assign passes its two pointers, unchanged and in order, to Module1.dqg.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct ComparableOperand
    {
        [SpecialName]
        public static unsafe void Assign(ComparableOperand* param1, ComparableOperand* param2)
            => Module1.dqg(param1, param2);
    }
}
