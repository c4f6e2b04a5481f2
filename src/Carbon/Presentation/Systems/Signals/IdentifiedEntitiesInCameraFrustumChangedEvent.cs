using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Collections;

using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation
{
	public class IdentifiedEntitiesInCameraFrustumChangedEvent : SynchronousEvent<IdentifiedEntitiesInCameraFrustumChangedEvent>
	{
		public readonly Collection<Entity<Pres>> IdentifiedEntitiesInCameraFrustum;

		public readonly Collection<Entity<Pres>> EntitiesAdded;

		public readonly Collection<Entity<Pres>> EntitiesRemoved;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static IdentifiedEntitiesInCameraFrustumChangedEvent GetEvent(HashSet<Entity<Pres>> identifiedEntitiesInCameraFrustum, Collection<Entity<Pres>> entitiesAdded, Collection<Entity<Pres>> entitiesRemoved)
		{
			return default(IdentifiedEntitiesInCameraFrustumChangedEvent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
		}
	}
}
