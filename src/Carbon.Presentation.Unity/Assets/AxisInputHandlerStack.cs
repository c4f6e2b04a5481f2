using System.Runtime.CompilerServices;
using Carbon.Core;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// Implements the <see cref="InputHandlerStack{T}"/> class with <see cref="AxisInputHandlerAction"/> being its generic type
    /// </summary>
    public class AxisInputHandlerStack : InputHandlerStack<AxisInputHandlerAction> {
        /// <summary>
        /// Invokes all item callbacks at push order until one returns true
        /// </summary>
        /// <param name="value">Always the Y axis thrown by the UnityInputComponent</param>
        /// <param name="controlsLocked">Locks controls specified by whoever overrides this from being callable.</param>
        [MethodImpl(Optimization.Inline)]
        public void Invoke(float value, bool controlsLocked) {
            // Each handler gets the same captured value and sets the handled and remove flags by
            // reference, so the base stack can stop the walk or drop that handler.
            Invoke(controlsLocked, (AxisInputHandlerAction item, ref bool isHandled, ref bool removeHandler) => item(value, ref isHandled, ref removeHandler));
        }
    }
}
