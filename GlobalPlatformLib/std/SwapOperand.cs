/*
 * Assign passes both pointers to Module1.dpy; Module1's range helpers also take SwapOperand
 * pointers.
 */
using System.Runtime.CompilerServices;

namespace std
{
    internal struct SwapOperand
    {
        [SpecialName]
        public static unsafe void Assign(SwapOperand* param1, SwapOperand* param2)
            => Module1.dpy(param1, param2);
    }
}
