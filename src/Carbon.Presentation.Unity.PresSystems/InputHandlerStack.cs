using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Unity
{
    public abstract class InputHandlerStack<TActionDelegate> where TActionDelegate : class
    {
        const int kInitialActionListCapacity = 20;

        protected Collection<LockableInputHandler<TActionDelegate>> mActionList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToTop(TActionDelegate newAction, bool lockable = true)
        {
            mActionList ??= new(kInitialActionListCapacity);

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
