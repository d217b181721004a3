/*
 * All Assign logic lives in Module1.dsn; both pointers pass through unchanged.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct RangeOperand
    {
        [SpecialName]
        public static unsafe void Assign(RangeOperand* param1, RangeOperand* param2)
            => Module1.dsn(param1, param2);
    }
}
