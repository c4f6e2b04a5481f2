using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A method that handles a click event.
	/// </summary>
	/// <param name="screenPosition">The position of the cursor (in screen space coordinates) when the button was pushed.</param>
	/// <param name="isHandled">Whether or not subsequent handlers will receive the input.</param>
	/// <param name="removeHandler">Whether or not this handler will remain registered after this invocation.</param>
	public delegate void ClickInputHandlerAction(Vector2 screenPosition, ref bool isHandled, ref bool removeHandler);
}
