/*
 * A synchronous event that carries a set of presentation entities and two collections of entities
 * that were added and removed. GetEvent fills in an instance taken from the base class's GetEvent.
 * OnEventReleased clears all three references when the event is released.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Collections;

using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation
{
	public class EntitiesInCameraFrustumChangedEvent : SynchronousEvent<EntitiesInCameraFrustumChangedEvent>
	{
		public HashSet<Entity<Pres>> EntitiesInCameraFrustum { get; private set; }

		public Collection<Entity<Pres>> EntitiesAdded { get; private set; }

		public Collection<Entity<Pres>> EntitiesRemoved { get; private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EntitiesInCameraFrustumChangedEvent GetEvent(HashSet<Entity<Pres>> entitiesInCameraFrustum, Collection<Entity<Pres>> entitiesAdded, Collection<Entity<Pres>> entitiesRemoved)
		{
			// The base GetEvent with no parameters supplies the instance, and all three properties
			// are then overwritten, so values from an earlier use never carry over.
			EntitiesInCameraFrustumChangedEvent ev = GetEvent();
			ev.EntitiesInCameraFrustum = entitiesInCameraFrustum;
			ev.EntitiesAdded = entitiesAdded;
			ev.EntitiesRemoved = entitiesRemoved;
			return ev;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
			// The collections are held by reference, not copied, so setting them to null drops
			// this event's hold on the caller's set and collections.
			EntitiesInCameraFrustum = null;
			EntitiesAdded = null;
			EntitiesRemoved = null;
		}
	}
}
