using Carbon.Core.Collections;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class WorldObjectClickInputHandlerStack
    {
        private const int kInitialActionListCapacity = 10;
        private Collection<WorldObjectClickInputHandlerAction> mActionList;

        public void Invoke(GameObject collider, Vector3 collisionPoint)
        {
            var handlerCount = mActionList.Count;
            for (var i = 0; i < handlerCount; ++i)
            {
                mActionList[i].Invoke(collider, collisionPoint);
            }
        }

        public void AddToTop(WorldObjectClickInputHandlerAction newAction)
        {
            mActionList.Insert(0, newAction);
        }

        public void AddToBottom(WorldObjectClickInputHandlerAction newAction)
        {
            if (newAction == null)
            {
                return;
            }
            mActionList.Add(newAction);
        }

        public void Remove(WorldObjectClickInputHandlerAction action)
        {
            mActionList.Remove(action);
        }

        public void Clear()
        {
            mActionList.Clear();
        }

        public bool Contains(WorldObjectClickInputHandlerAction action)
        {
            return mActionList.Contains(action);
        }
    }
}
