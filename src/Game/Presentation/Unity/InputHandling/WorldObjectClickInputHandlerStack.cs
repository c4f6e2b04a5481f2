/*
 * Handler stack for clicks on world objects; Invoke passes each handler the hit object and point
 * and always forwards false as the lock flag.
 */
using Carbon.Core.Collections;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class WorldObjectClickInputHandlerStack : InputHandlerStack<WorldObjectClickInputHandlerAction>
    {
        public void Invoke(GameObject collider, Vector3 collisionPoint)
        {
            Invoke(false, (WorldObjectClickInputHandlerAction action, ref bool isHandled, ref bool removeHandler) => action(collider, collisionPoint, ref isHandled, ref removeHandler));
        }
    }
}
