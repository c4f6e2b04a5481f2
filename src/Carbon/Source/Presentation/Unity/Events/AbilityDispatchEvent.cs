/*
 * Carries one ability dispatch from the presentation layer as a synchronous event: the ability's
 * attributes, the presentation entities casting it, and zero, one or many presentation targets.
 * Each GetEvent overload takes an instance from the base GetEvent, asserts its inputs and then
 * fills the fields. OnEventReleased empties those fields again.
 */
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
	public class AbilityDispatchEvent : SynchronousEvent<AbilityDispatchEvent>
	{
		public AbilityAttributes            Ability           { get; private set; }
		public readonly Collection<Entity<Pres>> CasterPresEntities = new Collection<Entity<Pres>>();
		public readonly Collection<Target<Pres>> PresTargets = new Collection<Target<Pres>>();

		/// <summary>
		/// Dispatch with no target, so PresTargets stays empty. The casters are appended rather
		/// than assigned because the list field is readonly.
		/// </summary>
		public static AbilityDispatchEvent GetEvent(AbilityAttributes ability, Collection<Entity<Pres>> casterPresEntities)
		{
			var event_ = GetEvent();

			AssertValid(ability);

			event_.Ability = ability;
			event_.CasterPresEntities.Append(casterPresEntities);

			return event_;
		}

		public static AbilityDispatchEvent GetEvent(AbilityAttributes ability, Collection<Entity<Pres>> casterPresEntities, Target<Pres> target)
		{
			var event_ = GetEvent();

			AssertValid(ability);
			// A single target must also not be a none target, whereas the collection overload
			// below only asserts validity.
			AssertValidAndNotNone(target);

			event_.Ability             = ability;
			event_.CasterPresEntities.Append(casterPresEntities);
			event_.PresTargets.Append(target);

			return event_;
		}

		public static AbilityDispatchEvent GetEvent(AbilityAttributes ability, Collection<Entity<Pres>> casterPresEntities,
			Collection<Target<Pres>> presTargets)
		{
			var event_ = GetEvent();

			AssertValid(ability);
			AssertValid(presTargets);

			event_.Ability             = ability;
			event_.CasterPresEntities.Append(casterPresEntities);
			event_.PresTargets.Append(presTargets);

			return event_;
		}

		/// <summary>
		/// Both lists are cleared here. If a later GetEvent hands back this same instance, its
		/// appends then start from empty lists instead of landing after the previous event's
		/// casters and targets.
		/// </summary>
		protected override void OnEventReleased()
		{
			Ability        = null;
			CasterPresEntities.Clear();
			PresTargets.Clear();
		}
	}
}
