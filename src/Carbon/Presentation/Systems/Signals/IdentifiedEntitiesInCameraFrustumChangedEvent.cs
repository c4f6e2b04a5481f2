/*
 * Works like the camera-frustum event, but for a set of entities called identified entities.
 * GetEvent takes an instance from the base class and sets its set and its added and removed
 * collections. OnEventReleased sets all three to null on release.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Collections;

using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation
{
	public class IdentifiedEntitiesInCameraFrustumChangedEvent : SynchronousEvent<IdentifiedEntitiesInCameraFrustumChangedEvent>
	{
		public HashSet<Entity<Pres>> IdentifiedEntitiesInCameraFrustum { get; private set; }

		public Collection<Entity<Pres>> EntitiesAdded { get; private set; }

		public Collection<Entity<Pres>> EntitiesRemoved { get; private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IdentifiedEntitiesInCameraFrustumChangedEvent GetEvent(HashSet<Entity<Pres>> identifiedEntitiesInCameraFrustum, Collection<Entity<Pres>> entitiesAdded, Collection<Entity<Pres>> entitiesRemoved)
		{
			// Each property is assigned on every call, so a reused instance cannot expose the
			// previous caller's collections.
			IdentifiedEntitiesInCameraFrustumChangedEvent ev = GetEvent();
			ev.IdentifiedEntitiesInCameraFrustum = identifiedEntitiesInCameraFrustum;
			ev.EntitiesAdded = entitiesAdded;
			ev.EntitiesRemoved = entitiesRemoved;
			return ev;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
			// Only references are dropped here; the set and collections the caller passed in are
			// left unchanged.
			IdentifiedEntitiesInCameraFrustum = null;
			EntitiesAdded = null;
			EntitiesRemoved = null;
		}
	}
}
