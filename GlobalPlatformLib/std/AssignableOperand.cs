/*
 * Exposes a special-name Assign that forwards both pointers unchanged to
 * Module1.AssignAssignableOperand.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct AssignableOperand
    {
        [SpecialName]
        public static unsafe void Assign(AssignableOperand* param1, AssignableOperand* param2)
            => Module1.AssignAssignableOperand(param1, param2);
    }
}
