using System;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// How an ability is quick-cast, without entering its targeting.
	/// </summary>
	[Flags]
	public enum QuickcastOptions
	{
		None = 0
	}
}
