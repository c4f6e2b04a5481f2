using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Index 0 is the top of the stack. The list is allocated on the first add, and every read
    /// treats null as empty.
    /// </summary>
    public abstract class InputHandlerStack<TActionDelegate> where TActionDelegate : class
    {
        const int kInitialActionListCapacity = 20;

        protected Collection<LockableInputHandler<TActionDelegate>> mActionList;

        protected delegate void HandlerInvoker(TActionDelegate action, ref bool isHandled, ref bool removeHandler);

        // Calls the handlers from the top down, skipping the lockable ones while controls are locked, until one handles the input.
        protected void Invoke(bool controlsLocked, HandlerInvoker invoke)
        {
            if (mActionList == null)
                return;

            for (var i = 0; i < mActionList.Count; ++i)
            {
                var handler = mActionList[i];
                // Skipped lockable handlers are neither called nor removed while controls are
                // locked.
                if (controlsLocked && handler.Lockable)
                    continue;

                var isHandled = false;
                var removeHandler = false;
                invoke(handler.Action, ref isHandled, ref removeHandler);
                // i-- makes the handler that shifts into slot i run next instead of being skipped.
                // Removal happens even when the input was handled.
                if (removeHandler)
                    mActionList.RemoveAt(i--);
                if (isHandled)
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToTop(TActionDelegate newAction, bool lockable = true)
        {
            mActionList ??= new(kInitialActionListCapacity);

            // Inserting at 0 puts the newest handler first, ahead of all others.
            mActionList.Insert(0, new LockableInputHandler<TActionDelegate>(newAction, lockable));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToBottom(TActionDelegate newAction, bool lockable = true)
        {
            mActionList ??= new(kInitialActionListCapacity);

            mActionList.Append(new LockableInputHandler<TActionDelegate>(newAction, lockable));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(TActionDelegate action)
        {
            if (mActionList == null)
                return;

            // Walks backwards so that removals don't shift unvisited entries. Every matching entry
            // is removed, including duplicates.
            for (var i = mActionList.Count - 1; i >= 0; --i)
            {
                if (Equals(mActionList[i].Action, action))
                    mActionList.RemoveAt(i);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            mActionList?.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(TActionDelegate action)
        {
            if (mActionList == null)
                return false;

            foreach (var item in mActionList)
            {
                if (Equals(item.Action, action))
                    return true;
            }

            return false;
        }
    }
}
