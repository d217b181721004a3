/*
 * A field-less struct whose Assign hands both pointers straight to Module1.dtg.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct ConvertibleOperand
    {
        [SpecialName]
        public static unsafe void Assign(ConvertibleOperand* param1, ConvertibleOperand* param2)
            => Module1.dtg(param1, param2);
    }
}
