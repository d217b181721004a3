/*
 * Its only member, Assign, forwards both pointers unchanged to Module1.dsx.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct DestructibleOperand
    {
        [SpecialName]
        public static unsafe void Assign(DestructibleOperand* param1, DestructibleOperand* param2)
            => Module1.dsx(param1, param2);
    }
}
