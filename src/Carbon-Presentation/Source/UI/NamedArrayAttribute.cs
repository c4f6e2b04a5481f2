using System;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A property drawer attribute used to display an array as a colleciton of names defined by an enumeration.
	/// </summary>
	public class NamedArrayAttribute : PropertyAttribute
	{
		#region Fields

		public Type TargetEnum;

		#endregion // Fields

		/// <summary>
		/// Stores the Type as given; nothing here checks that it is an enum.
		/// </summary>
		public NamedArrayAttribute(Type t){TargetEnum=t;}
	}
}
