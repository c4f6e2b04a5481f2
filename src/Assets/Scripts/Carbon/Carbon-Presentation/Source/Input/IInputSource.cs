using Carbon.Core;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// An interface describing an frame-by-frame input polling object.
	/// </summary>
	public interface IInputSource
	{
		#region Methods

		/// <summary>
		/// Calculates the input states for the current frame.
		/// </summary>
		void UpdateInputState();

		/// <summary>
		/// Returns true while the user holds down the key identified by key code.
		/// </summary>
		bool GetKey(KeyCode key);

		/// <summary>
		/// Returns true during the frame the user starts pressing down the key identified by key code.
		/// </summary>
		bool GetKeyDown(KeyCode key);

		/// <summary>
		/// Returns true during the frame the user releases the key identified by key code.
		/// </summary>
		bool GetKeyUp(KeyCode key);

		/// <summary>
		/// Returns whether the given mouse button is held down
		/// </summary>
		/// <param name="mouseButton">0 == left button, 1 == right button, 2 == middle</param>
		/// <returns>whether the mouse button is held down</returns>
		bool GetMouseButton(int mouseButton);

		/// <summary>
		/// Returns true during the frame the user pressed the given mouse button.
		/// </summary>
		/// <param name="mouseButton">0 == left button, 1 == right button, 2 == middle</param>
		/// <returns>whether the mouse button was first pressed this frame</returns>
		bool GetMouseButtonDown(int mouseButton);

		/// <summary>
		/// Returns true during the frame the user releases the given mouse button.
		/// </summary>
		/// <param name="mouseButton">0 == left button, 1 == right button, 2 == middle</param>
		/// <returns>whether the mouse button was released this frame</returns>
		bool GetMouseButtonUp(int mouseButton);

		#endregion // Methods

		#region Properties

		/// <summary>
		/// The current mouse position in pixel coordinates <see cref="Input.mousePosition"/>
		/// </summary>
		Vector3 MousePosition { get; }

		/// <summary>
		/// The current mouse scroll delta value <see cref="Input.mouseScrollDelta"/>
		/// </summary>
		float MouseScrollDelta { get; }

		#endregion // Properties
	}
}
