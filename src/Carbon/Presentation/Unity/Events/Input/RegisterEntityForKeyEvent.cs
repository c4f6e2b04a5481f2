/*
 * A synchronous event that carries a presentation entity and a KeyCode.
 * GetRegisterEntityForKeyEvent fills in an instance from the base GetEvent, and OnEventReleased
 * resets both values to Entity<Pres>.Null and KeyCode.None. The setters are private, so these two
 * methods are the only places the values change.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using System.Runtime.CompilerServices;
using UnityEngine;
using Carbon.Presentation;

namespace Carbon.Presentation.Events
{
	public sealed class RegisterEntityForKeyEvent : SynchronousEvent<RegisterEntityForKeyEvent>
	{
		private Entity<Pres> entityToSelect;
		private KeyCode keyToSelect;

		public Entity<Pres> EntityToSelect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return entityToSelect;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				entityToSelect = value;
			}
		}

		public KeyCode KeyToSelect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return keyToSelect;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				keyToSelect = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RegisterEntityForKeyEvent GetRegisterEntityForKeyEvent(Entity<Pres> entityToSelect, KeyCode keyToSelect)
		{
			RegisterEntityForKeyEvent ev = GetEvent();
			ev.EntityToSelect = entityToSelect;
			ev.KeyToSelect = keyToSelect;
			return ev;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
			// Resetting to the null entity and KeyCode.None means a released instance no longer
			// refers to the selected entity.
			EntityToSelect = Entity<Pres>.Null;
			KeyToSelect = KeyCode.None;
		}
	}
}
