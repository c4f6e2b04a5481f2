using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Collections;

using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation
{
	public class EntitiesInCameraFrustumChangedEvent : SynchronousEvent<EntitiesInCameraFrustumChangedEvent>
	{
		public readonly Collection<Entity<Pres>> EntitiesInCameraFrustum;

		public readonly Collection<Entity<Pres>> EntitiesAdded;

		public readonly Collection<Entity<Pres>> EntitiesRemoved;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EntitiesInCameraFrustumChangedEvent GetEvent(HashSet<Entity<Pres>> entitiesInCameraFrustum, Collection<Entity<Pres>> entitiesAdded, Collection<Entity<Pres>> entitiesRemoved)
		{
			return default(EntitiesInCameraFrustumChangedEvent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
		}
	}
}
