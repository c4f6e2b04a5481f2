using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The handlers of one mouse click, called in stack order with the click's screen position.
    /// </summary>
    public class ClickInputHandlerStack : InputHandlerStack<ClickInputHandlerAction>
    {
        public void FireWorldObjectAction(Vector3 screenPosition)
        {
            Invoke(false, (ClickInputHandlerAction action, ref bool isHandled, ref bool removeHandler) => action(screenPosition, ref isHandled, ref removeHandler));
        }
    }
}
