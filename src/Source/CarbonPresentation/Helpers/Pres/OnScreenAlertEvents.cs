using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// An alert shown on screen: its title and text, whether it is an error, the entities it is about, the response
	/// the UI gives it, and its text's colour.
	/// </summary>
	public sealed class OnScreenAlertEvents : SynchronousEvent<OnScreenAlertEvents>
	{
		public string Title { get; private set; }
		public string Text { get; private set; }
		public bool IsError { get; private set; }
		public Collection<Entity<Pres>> Entities { get; } = new Collection<Entity<Pres>>();
		public string ResponseID { get; private set; }
		public Color TextColor { get; private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static OnScreenAlertEvents GetEvent(string title, string text, bool isError, Collection<Entity<Pres>> entities, string responseID, Color textColor = default)
		{
			var ev = GetEvent();
			ev.Title = title;
			ev.Text = text;
			ev.IsError = isError;
			ev.Entities.Append(entities);
			ev.ResponseID = responseID;
			ev.TextColor = textColor;
			return ev;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
			Entities.Clear();
		}
	}

	/// <summary>
	/// Handles the actions that failed: the UI answers their alerts with its on-screen alert response.
	/// </summary>
	public static class ActionFailureHandlerSystem
	{
		public const string OnScreenAlertResponse = nameof(OnScreenAlertResponse);
	}

	/// <summary>
	/// The UI's strings. The game's tables are not part of the presentation: a string's id is its text, filled in with
	/// its arguments.
	/// </summary>
	public static class ExternalLocalization
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenericUI(string stringID, params object[] arguments)
		{
			return string.Format(stringID, arguments);
		}
	}

	/// <summary>
	/// The ids of the UI's strings for enumerations' values.
	/// </summary>
	public static class EnumLocalization
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string AbilityRequirementsCheckResult(Carbon.Simulation.FailureID failureID)
		{
			return $"{nameof(AbilityRequirementsCheckResult)}.{failureID}";
		}
	}

	public static class StringIDs
	{
		public const string AbilityID_TPL = "Ability {0}";
	}
}
