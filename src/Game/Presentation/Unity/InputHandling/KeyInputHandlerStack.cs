using Carbon.Core.Collections;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class KeyInputHandlerStack : InputHandlerStack<KeyInputHandlerAction>
    {
        public void Invoke(UnityEngine.KeyCode keyCode, bool controlsLocked)
        {
            var handlerCount = mActionList.Count;
            for (var i = 0; i < handlerCount; ++i)
            {
                mActionList[i].Invoke(keyCode, controlsLocked);
            }
        }
    }
}
