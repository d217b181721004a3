/*
 * Declares no fields; Assign just calls Module1.dwv with both pointers.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct IndexOperand
    {
        [SpecialName]
        public static unsafe void Assign(IndexOperand* param1, IndexOperand* param2)
            => Module1.dwv(param1, param2);
    }
}
