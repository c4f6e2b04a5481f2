/*
 * Holds the presentation state the UI reads for one ability of one entity: the simulation
 * attributes it mirrors, its view attributes, a target, a display state, an autocast flag,
 * cooldown timing and a link to a paired toggle view. Instances are pooled.
 * AbilityViewCollectionComponent reserves them with Attributes already set and resets every field
 * when they return, and Release hands the instance back to that pool. A view counts as initialized
 * only while Attributes is non-null, and the pool's reset clears it.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Pooling;
using Carbon.Presentation.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Carbon.Core.Numerics;
using Carbon.Core.Sequencing;

namespace Carbon.Presentation.Unity
{
	public class AbilityView : IKeyedAbility, IReleasable
	{
		public AbilityAttributes Attributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => mChosenAbility;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => mChosenAbility = value;
		}
		public AbilityViewAttributes ViewAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => mAbilityViewToUse;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => mAbilityViewToUse = value;
		}
		
		private AbilityAttributes       mChosenAbility;
		private AbilityViewAttributes   mAbilityViewToUse;

		public Target<Pres>             AbilityTarget;
		
		/// <summary>
		/// Type of the ability state last applied to this view. The processor compares it with
		/// incoming state types and only updates the view when they differ.
		/// </summary>
		public Type                     CurrentState;
		public AbilityViewState         ViewState;
		public bool                     AutocastActive;
		
		/// <summary>
		/// Simulation frame on which the shown cooldown began. It is set together with
		/// CurrentCooldownDuration when a cooldown state is applied.
		/// </summary>
		public SimFrameNumber           CurrentCooldownStartFrame;
		public float                    CurrentCooldownDuration;
	
		public float                    CurrentCooldownRemaining;

		/// <summary>
		/// For toggle abilities, the views made for the toggle's to and from attributes point at
		/// each other through this field.
		/// </summary>
		public AbilityView              ToggleToAbility;

		public bool Initialized                 { [MethodImpl(MethodImplOptions.NoInlining)] get => Attributes != null; }
		/// <summary>
		/// Depends on the duration alone, so the processor's zeroing of CurrentCooldownDuration on
		/// Ready or Blocked also makes this false.
		/// </summary>
		public bool OnCooldown                  { [MethodImpl(MethodImplOptions.NoInlining)] get => CurrentCooldownDuration > 0; }
		public bool IsHidden                    { [MethodImpl(MethodImplOptions.NoInlining)] get => ViewState == AbilityViewState.Hidden; }
		public bool IsLocked                    { [MethodImpl(MethodImplOptions.NoInlining)] get => ViewState == AbilityViewState.Locked; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Release()
		{
			AbilityViewCollectionComponent.ReleaseAbilityView(this);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			if (ViewAttributes != null)
			{
				// Prefers the tooltip name of the view attributes, falls back to the simulation
				// attributes, and otherwise uses the default object text.
				return $"AbilityViewName = \"{ViewAttributes.TooltipName}\" and AbilityView = [{base.ToString()}]";
			}

			if (Attributes != null)
			{
				return $"AbilityAttribute = \"{Attributes.ToString()}\" and AbilityView = [{base.ToString()}]";
			}

			return base.ToString();
		}
	}
}
