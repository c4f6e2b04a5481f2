/*
 * Adapts the generic handler stack to key actions, passing each handler the key code and
 * forwarding the lock flag to the base Invoke.
 */
using Carbon.Core.Collections;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class KeyInputHandlerStack : InputHandlerStack<KeyInputHandlerAction>
    {
        public void Invoke(UnityEngine.KeyCode keyCode, bool controlsLocked)
        {
            Invoke(controlsLocked, (KeyInputHandlerAction action, ref bool isHandled, ref bool removeHandler) => action(keyCode, ref isHandled, ref removeHandler));
        }
    }
}
