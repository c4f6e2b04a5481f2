namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A method that handles an axis change event.
	/// </summary>
	/// <param name="value">The current value of the axis input.</param>
	/// <param name="isHandled">Whether or not subsequent handlers will receive the input.</param>
	/// <param name="removeHandler">Whether or not this handler will remain registered after this invocation.</param>
	public delegate void AxisInputHandlerAction(float value, ref bool isHandled, ref bool removeHandler);
}
