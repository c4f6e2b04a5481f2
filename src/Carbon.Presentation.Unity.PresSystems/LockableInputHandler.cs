/*
 * Pairs an input action, which must not be null, with a flag saying whether that input can be
 * locked; both are fixed at construction.
 */
using System.Runtime.CompilerServices;
using Carbon.Core;

namespace Carbon.Presentation.Unity
{
    public struct LockableInputHandler<TAction> where TAction : class
    {
        public readonly TAction Action;
        public readonly bool Lockable;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LockableInputHandler(TAction action, bool lockable)
        {
            DebugAssert.IsNotNull(action);
            Action = action;
            Lockable = lockable;
        }
    }
}
