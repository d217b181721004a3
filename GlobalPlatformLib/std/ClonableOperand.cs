/*
 * Assign forwards both struct pointers, in order, to Module1.dvt without checks.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct ClonableOperand
    {
        [SpecialName]
        public static unsafe void Assign(ClonableOperand* param1, ClonableOperand* param2)
            => Module1.dvt(param1, param2);
    }
}
