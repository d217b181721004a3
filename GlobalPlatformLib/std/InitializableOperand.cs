/*
 * The special-name Assign method passes both pointers, in the same order, to Module1.dts.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct InitializableOperand
    {
        [SpecialName]
        public static unsafe void Assign(InitializableOperand* param1, InitializableOperand* param2)
            => Module1.dts(param1, param2);
    }
}
