/*
 * Owns each entity's list of ability views and the static pool that creates and recycles them.
 * InitializePooledComponentID builds the pool and ShutdownPooledComponentID disposes it, so
 * ReserveAbilityView and ReleaseAbilityView are only usable between those two calls. When the
 * component itself goes back to its pool, it removes and releases every view it still holds, so no
 * view outlives the entity it belonged to.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using Carbon.Presentation.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Carbon.Core;

namespace Carbon.Presentation.Unity
{
	public class AbilityViewCollectionComponent : PooledComponentBase<Pres, AbilityViewCollectionComponent>
	{
		private const int AbilityViewsCapacity = 10;

		public readonly AbilityCollection<AbilityView> AbilityViews = new AbilityCollection<AbilityView>(AbilityViewsCapacity);
		
		private static StackPool<AbilityView> sAbilityViewPool;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitializePooledComponentID(EntitySystem<Pres> entitySystem, PoolManager componentPools)
		{
			InitializeAbilityViewPool();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ShutdownPooledComponentID()
		{
			ShutdownAbilityViewPool();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPoolObjectReleased()
		{
			if(AbilityViews == null || AbilityViews.Count == 0)
			{
				return;
			}
			
			// Use slightly safer iteration since we're removing items while we iterate
			for (int i = AbilityViews.Count - 1; i >= 0; i--)
			{
				AbilityView pooledObject = AbilityViews[i];

				// The view is taken out of the list before it is released, so the list never holds
				// a view that has already gone back to the pool.
				AbilityViews.AtIndexRemove(i);

				pooledObject.Release();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void InitializeAbilityViewPool()
		{
			AbilityView ObjectFactory()
			{
				return new AbilityView();
			}
			
			void ReleaseObject(int index, AbilityView item)
			{
				item.Attributes = null;
			}
			// Reset callback given to the pool. It clears every state field and then drops
			// Attributes through ReleaseObject, so a reused view stays uninitialized until
			// ReserveAbilityView assigns new attributes.
			void ResetObject(ref AbilityView abilityView)
			{
				abilityView.CurrentState = typeof(AbilityAttributes);
				abilityView.ViewState = default;
				abilityView.AbilityTarget = default;
				abilityView.CurrentCooldownStartFrame = SimulationConstants.FrameZero;
				abilityView.CurrentCooldownDuration = default;
				abilityView.CurrentCooldownRemaining = default;
				abilityView.ToggleToAbility = default;
				abilityView.AutocastActive = default;
				ReleaseObject(-1, abilityView);
			}
			
			sAbilityViewPool = new StackPool<AbilityView>(ObjectFactory, ResetObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ShutdownAbilityViewPool()
		{
			sAbilityViewPool.Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AbilityView ReserveAbilityView(AbilityAttributes attributes)
		{
			// Attributes are assigned after Reserve because the reset callback leaves them null.
			AbilityView abilityView = sAbilityViewPool.Reserve();
			
			abilityView.Attributes = attributes;

			return abilityView;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReleaseAbilityView(AbilityView abilityView)
		{
			// A null view is ignored instead of being passed to the pool.
			if (abilityView == null)
			{
				return;
			}

			sAbilityViewPool.Release(abilityView);
		}
	}
}
