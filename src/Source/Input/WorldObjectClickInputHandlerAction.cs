using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A method that handles a game object click event.
	/// </summary>
	/// <param name="collider">The object hit by the RaycastHit.</param>
	/// <param name="collisionPoint">The point at which the collider was hit.</param>
	/// <param name="isHandled">Whether or not subsequent handlers will receive the input.</param>
	/// <param name="removeHandler">Whether or not this handler will remain registered after this invocation.</param>
	public delegate void WorldObjectClickInputHandlerAction(GameObject collider, Vector3 collisionPoint, ref bool isHandled, ref bool removeHandler);
}
