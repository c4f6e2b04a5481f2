using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A method that handles a key code event.
	/// </summary>
	/// <param name="keyCode">The key code handled by the method.</param>
	/// <param name="isHandled">Whether or not subsequent handlers will receive the input.</param>
	/// <param name="removeHandler">Whether or not this handler will remain registered after this invocation.</param>
	public delegate void KeyInputHandlerAction(KeyCode keyCode, ref bool isHandled, ref bool removeHandler);
}
