/*
 * Keeps each presentation entity's ability views in step with the simulation's abilities.
 * Simulation-to-presentation events create and remove views as abilities appear and disappear,
 * copy autocast flags, and pass state transitions to UpdateAbilityViewForEntity. That method picks
 * a display state and cooldown timing and records the changed view in mUpdatedAbilityViews.
 * Process runs each frame: it rechecks inventory-item abilities and abilities in cooldown, then
 * broadcasts everything recorded since the last broadcast as one GroupAbilityViewUpdatedEvent and
 * empties the list. Lifetime, suspension and cast events also fire the trigger responses
 * configured on each view's attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Events.Sim;
using Carbon.Core.Grid;
using Carbon.Core.Logging;
using Carbon.Core.Numerics;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Services;
using Carbon.Presentation.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// One changed view together with the entity that owns it, as listed in
	/// GroupAbilityViewUpdatedEvent.
	/// </summary>
	public struct AbilityViewUpdateEntry
	{
		public Entity<Pres> Entity;
		public AbilityView AbilityView;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AbilityViewUpdateEntry(Entity<Pres> entity, AbilityView abilityView)
		{
			Entity = entity;
			AbilityView = abilityView;
		}
	}
	
	public sealed partial class GroupAbilityViewUpdatedEvent : SynchronousEvent<GroupAbilityViewUpdatedEvent>
	{
		/// <summary>
		/// Reused across pooled instances. OnEventReleased clears it, so a newly reserved event
		/// starts with no entries from its previous use.
		/// </summary>
		private readonly Collection<AbilityViewUpdateEntry> mUpdatedAbilityViews = new Collection<AbilityViewUpdateEntry>();
		
		public Collection<AbilityViewUpdateEntry> UpdatedAbilityViews
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get => mUpdatedAbilityViews;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GroupAbilityViewUpdatedEvent GetEvent(AbilityViewUpdateEntry entry)
		{
			return GenericPool<GroupAbilityViewUpdatedEvent>.Shared.Reserve().FillWith(entry);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static GroupAbilityViewUpdatedEvent GetEvent(Collection<AbilityViewUpdateEntry> entries)
		{
			return GenericPool<GroupAbilityViewUpdatedEvent>.Shared.Reserve().FillWith(entries);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
			mUpdatedAbilityViews.Clear();
		}
	}
	
	public sealed class AbilityViewCollectionProcessor : PresentationProcessor, IUse<AudioViewController>, IUse<IFXSpawnerService>, IUse<ITeamColors>
	{
		private readonly IEventBroadcaster mPresentationEventSystem;
		private readonly IFrameController mFrameController;
		private readonly EntityMap<Sim, Pres> mEntityMapper;
		/// <summary>
		/// Filled by UpdateAbilityViewForEntity, both from Process and from event handlers that run
		/// between frames. It is emptied after each broadcast and on TearDown.
		/// </summary>
		private readonly Collection<AbilityViewUpdateEntry> mUpdatedAbilityViews = new Collection<AbilityViewUpdateEntry>();
		private ICommandScheduler mCommandScheduler;
		private CarbonFXSpawner mFXSpawner;
		private IFXSpawnerService mFxSpawnerService;
		private ITeamColors mTeamColors;
		private readonly Action<Entity<Pres>>  mProcessAbilitiesViewDelegate;

		private AudioViewController mAudioViewController;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AbilityViewCollectionProcessor(IEventBroadcaster presentationEventSystem, IFrameController frameController, EntityMap<Sim, Pres> entityMapper)
		{
			mPresentationEventSystem = presentationEventSystem;
			mFrameController = frameController;
			mEntityMapper = entityMapper;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetUp()
		{
			// Each service is fetched from the service world and passed to Own. The IUse Bind and
			// Unbind hooks below can later replace or clear the same fields.
			Own(mCommandScheduler = ServiceWorld.Get<ICommandScheduler>());
			Own(mTeamColors = ServiceWorld.Get<ITeamColors>());
			Own(mAudioViewController = ServiceWorld.Get<AudioViewController>());
			Own(mFxSpawnerService = ServiceWorld.Get<IFXSpawnerService>());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void TearDown()
		{
			mUpdatedAbilityViews.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Process(EntitySystem<Pres> entitySystem, 
		float subframeInterpolant, float deltaTime)
		{
			// Only entities with an AbilityViewCollectionComponent are visited. The initializer
			// attaches that component only next to an AbilityCollectionComponent<Pres>, which
			// ProcessAbilitiesView reads without a check.
			Collection<Entity<Pres>>.Enumerator entityEnumerator = entitySystem.GetView<AbilityViewCollectionComponent>().GetEnumerator();

			while (entityEnumerator.MoveNext())
			{
				ProcessAbilitiesView(entityEnumerator.Current);
			}

			// One event carries every view changed since the last broadcast. Clearing right
			// afterwards makes the next batch start empty, so no entry is reported twice.
			if(mUpdatedAbilityViews.Count > 0)
			{
				mPresentationEventSystem.Broadcast(GroupAbilityViewUpdatedEvent.GetEvent(mUpdatedAbilityViews));
				mUpdatedAbilityViews.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
		{
			// Every handler attached here has a matching RemoveHandler call in RemoveHandlers, and
			// any new subscription needs both.
			simToPresEventSystem.AttachHandler<AbilityCollectionComponentAttachedEvent>(AbilityCollectionComponentAttachedEventHandler);
			simToPresEventSystem.AttachHandler<AbilityCreatedEvent>(AbilityCreatedEventHandler);
			simToPresEventSystem.AttachHandler<AbilityRemovedEvent>(AbilityRemovedEventHandler);
			simToPresEventSystem.AttachHandler<AbilityCastedEvent>(OnAbilityCastedEventHandler);
			simToPresEventSystem.AttachHandler<GroupAbilityStateTransitionEvent>(GroupAbilityStateTransitionEventHandler);
			simToPresEventSystem.AttachHandler<AbilityAutocastToggledEvent>(AbilityAutocastToggledEventHandler);
			simToPresEventSystem.AttachHandler<AbilityOrderTransitionEvent>(AbilityOrderTransitionEventHandler);
			simToPresEventSystem.AttachHandler<EntityLifetimeStageEvent<Pres>>(EntityLifetimeStageEventHandler);
			simToPresEventSystem.AttachHandler<EntitySuspensionStateChangedEvent<Pres>>(EntitySuspensionStateChangedEventHandler);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
		{
			simToPresEventSystem.RemoveHandler<AbilityCollectionComponentAttachedEvent>(AbilityCollectionComponentAttachedEventHandler);
			
			simToPresEventSystem.RemoveHandler<AbilityCreatedEvent>(AbilityCreatedEventHandler);
			simToPresEventSystem.RemoveHandler<AbilityRemovedEvent>(AbilityRemovedEventHandler);
		
			simToPresEventSystem.RemoveHandler<GroupAbilityStateTransitionEvent>(GroupAbilityStateTransitionEventHandler);
			simToPresEventSystem.RemoveHandler<AbilityAutocastToggledEvent>(AbilityAutocastToggledEventHandler);
			simToPresEventSystem.RemoveHandler<AbilityCastedEvent>(OnAbilityCastedEventHandler);
			simToPresEventSystem.RemoveHandler<AbilityOrderTransitionEvent>(AbilityOrderTransitionEventHandler);
			simToPresEventSystem.RemoveHandler<EntityLifetimeStageEvent<Pres>>(EntityLifetimeStageEventHandler);
			simToPresEventSystem.RemoveHandler<EntitySuspensionStateChangedEvent<Pres>>(EntitySuspensionStateChangedEventHandler);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ProcessAbilitiesView(Entity<Pres> entity)
		{
			// The enumerator is created before the inventory check and is disposed before the
			// second pass, even when the inventory pass does not run.
			AbilityCollection<AbilityObjectBase>.Enumerator abilityEnumerator =
				entity.Get<AbilityCollectionComponent<Pres>>().ChosenAbilities.GetEnumerator();

			// Search for the entity attached to this entity's collection component
			// This handles updating inventory slot items when an ability has been removed 
			if (entity.Has<InventoryComponent>() && entity.TryGet(out AbilityViewCollectionComponent abilityViewCollection))
			{
				// Enumerate through entity collection
				while (abilityEnumerator.MoveNext())
				{
					AbilityAttributes ability = (AbilityAttributes) abilityEnumerator.Current;
					// Only inventory-item abilities with a parent object get an owner here. For
					// every other ability parentOwner stays default, and that default is what gets
					// compared with this entity's ID below.
					Entity<Pres> parentOwner = default;

					if(ability.ParentAbilityTypeID == ParentAbilityTypeID.InventoryItem && !ability.ParentObject.IsNull())
						parentOwner = (Entity<Pres>) ability.ParentObject;

					// Is this ability attribute being referenced by an entity
					if(parentOwner.ID == entity.ID)
					{
						// Every view of the entity is visited for each matching ability, so the
						// work per entity per frame is abilities times views.
						for (int i = 0; i < abilityViewCollection.AbilityViews.Count; ++i)
						{
							AbilityView abilityView = abilityViewCollection.AbilityViews[i];

							// Check if there's ability behind the ability we are trying to trigger cast
							if(abilityView.Attributes.ParentAbilityTypeID == ParentAbilityTypeID.InventoryItem &&
							   (abilityView.Attributes.ParentObject is Entity<Pres> casterParent && (casterParent.ID == parentOwner.ID || casterParent.OriginalID == parentOwner.ID)) &&
							   (abilityView.Attributes.ID.CheckSequenceDivergence(ability.ID)))
							{
								// When a view of an item owned by this entity (matched by current
								// or original ID) holds an ID whose sequence has diverged from the
								// live ability's, the view takes the live ID. The equality check
								// just below then matches the view to this ability.
								abilityView.Attributes.ID = ability.ID;
							}

							// Is there a view pointing to this ability
							if (abilityView.Attributes.ID.Equals(ability.ID))
							{
								// Check if we have any target for this ability
								abilityView.AbilityTarget = new Target<Pres>();
			
								// The target is first reset to empty. Only a support config whose
								// target mask includes NonTargeted points it at the owning entity,
								// with SelectType.None.
								if(ability.RawCommandTypes.TryFind(out RawSupportTargetConfig rawSupportTargetConfig))
								{

									if(rawSupportTargetConfig.Config.TargetMask.Has(TargetType.NonTargeted))
									{
										abilityView.AbilityTarget.Entity = parentOwner;
										abilityView.AbilityTarget.Type = SelectType.None;
									}
								}

								// Update ability cooldown if any
								if (ability.CurrentState is CooldownState cooldownState)
								{
									// Passing null as the previous state gets past the transition
									// guard in UpdateAbilityViewForEntity. The view's own recorded
									// state type then decides whether anything changes.
									UpdateAbilityViewForEntity(entity, ability, null, cooldownState.GetType(), cooldownState.Duration);
								}
							}
						}
					}
				}
			}
			
			abilityEnumerator.Dispose();
			// A fresh enumerator starts again at the first chosen ability, because the inventory
			// pass may already have run the first one to its end.
			abilityEnumerator = entity.Get<AbilityCollectionComponent<Pres>>().ChosenAbilities.GetEnumerator();

			while (abilityEnumerator.MoveNext())
			{
				AbilityAttributes chosenAbility = (AbilityAttributes) abilityEnumerator.Current;
				
				if(chosenAbility.CurrentState is CooldownState cooldownState)
				{
					// Abilities in cooldown are sent again every frame. UpdateAbilityViewForEntity
					// only changes a view whose recorded state type differs, so a view already
					// showing this cooldown is left alone and is not reported again.
					UpdateAbilityViewForEntity(entity, chosenAbility, null, cooldownState.GetType(), cooldownState.Duration);
				}
			}

			abilityEnumerator.Dispose();
		}

		/// <summary>
		/// Turns an ability's current state into its view's display state and cooldown fields, then
		/// queues the view for the next GroupAbilityViewUpdatedEvent. Block reasons are folded in
		/// list order through the local handlers. Each handler may replace only certain earlier
		/// states, and this sets the precedence between reasons.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAbilityViewForEntity(Entity<Pres> presentationCasterEntity,
			AbilityAttributes ability, Type fromStateType, Type currentStateType, Real currentStateDuration)
		{
			// Per-frame calls pass null and a cooldown state's type, which is never null, so they
			// always get past this check. Event calls stop here when the from and to types are the
			// same.
			if(fromStateType == currentStateType)
			{
				// Only update on transitions
				return;
			}
			
			if (presentationCasterEntity.TryGet(out AbilityViewCollectionComponent viewCollection))
			{
				// Views are matched by reference to the same attributes object.
				viewCollection.AbilityViews.Find(view => view.Attributes == ability, out AbilityView abilityView);

				if (ability is InventorySummonAbilityAttributes summonAbilityAttributes)
				{
					// Summon item abilities are looked up again by raw ID and PairedToIndex.
					// Whatever this lookup returns replaces the reference match, so summon slots
					// that share an ability ID each resolve to their own view.
					viewCollection.AbilityViews.Find(view => (view.Attributes is InventorySummonAbilityAttributes attributes) && (attributes.ID.RawValue == ability.ID.RawValue) && (attributes.PairedToIndex == summonAbilityAttributes.PairedToIndex), out abilityView);
				}

				if (abilityView != null && abilityView.CurrentState != currentStateType)
				{
					// Records the ability's actual current state type. The check above compares
					// against this value on the next call.
					abilityView.CurrentState = ability.CurrentState.GetType();
					
					List<string> blockReasons = ability.BlockReasons;

					if (blockReasons is { Count: > 0 })
					{
						// Folding starts from Blocked, and a reason that no handler knows, or
						// whose handler refuses the current state, changes nothing. For reasons
						// [BLOCKED_INSUFFICIENT_HP, BLOCKED_NOT_ENOUGH_ENERGY] the state goes
						// Blocked, then NotReadyHP, then NotReadyEnergy. In the reverse order it
						// goes Blocked, then NotReadyEnergy, and the HP handler refuses
						// NotReadyEnergy, so both orders end as NotReadyEnergy.
						AbilityViewState viewState = AbilityViewState.Blocked;
						
						for (int i = 0; i < blockReasons.Count; ++i)
						{
							string reason = blockReasons[i];
							
							bool state = reason switch
							{
								AbilityBlockReason.BLOCKED_MANUAL_CONTROL    => HandleManualControlState(ref viewState),
								AbilityBlockReason.BLOCKED_UI                => HandleBlockedUIState(ref viewState),
								AbilityBlockReason.BLOCKED_LOW_RESOURCES     => HandleLowResourcesState(ref viewState, ability),
								AbilityBlockReason.BLOCKED_NOT_ENOUGH_ENERGY => HandleNotEnoughEnergyState(ref viewState),
								AbilityBlockReason.BLOCKED_INSUFFICIENT_HP   => HandleInsufficientHPState(ref viewState),
								AbilityBlockReason.BLOCKED_RESEARCH          => HandleBlockedResearchState(ref viewState, ability),
								AbilityBlockReason.BLOCKED_COOLDOWN          => HandleBlockedCDState(ref viewState),
								AbilityBlockReason.BLOCKED_GLOBAL_COOLDOWN   => HandleGlobalBlockedCDState(ref viewState),
								_                                            => false
							};
						}
						
						// if there's already a view state we don't really need to set one....
						if(abilityView.IsHidden || (abilityView.ViewState != viewState))
						{
							abilityView.ViewState = viewState;
							// reset the cooldown progress to force a refresh
							abilityView.CurrentCooldownDuration = 0f;
							abilityView.CurrentCooldownRemaining = 0f;
						}
					}
					else if (ability.CurrentState is ReadyState)
					{
						// Ready clears both cooldown fields, which also makes OnCooldown false.
						abilityView.ViewState = AbilityViewState.Ready;

						abilityView.CurrentCooldownDuration = 0f;
						abilityView.CurrentCooldownRemaining = 0f;
					}
					else if (ability.CurrentState is CooldownState cooldown)
					{
						// The start frame is the frame controller's simulation frame at the time
						// of this update. CurrentCooldownRemaining is not set in this branch.
						abilityView.CurrentCooldownDuration = (float) cooldown.Duration;
						abilityView.CurrentCooldownStartFrame = mFrameController.SimFrameNumber;
						abilityView.ViewState = AbilityViewState.Unavailable;
					}
					else
					{
						// CurrentState can only be in a CooldownState, ReadyState or in a BlockedState
						// For now if the current state is not in nor of this states, we will throw a warning
						Logger.Warning($"Update view '{abilityView.ViewState}' not supplied by state '{ability.CurrentState}'");
					}
  					
  					// The view is queued whenever its recorded state type changed, even if the
  					// state branch only logged a warning.
  					mUpdatedAbilityViews.Add(new AbilityViewUpdateEntry(presentationCasterEntity, abilityView));
				}
			}

			// Each local handler has a fixed list of states it may replace. A non-zero checkCount
			// only marks a listed state, and zero means refuse. This one replaces only Ready and
			// Blocked, so any state a later-ranked reason has already set wins over missing HP.
			bool HandleInsufficientHPState(ref AbilityViewState viewState)
			{
				int checkCount = viewState switch
				{
					AbilityViewState.Ready => 1,
					AbilityViewState.Blocked => 2,
					_ => 0
				};

				if (checkCount == 0)
				{
					return false;
				}

				viewState = AbilityViewState.NotReadyHP;
				return true;
			}
			
			// Replaces Ready, Blocked or NotReadyHP, so lack of energy outranks missing HP in
			// either order.
			bool HandleNotEnoughEnergyState(ref AbilityViewState viewState)
			{
				int checkCount = viewState switch
				{
					AbilityViewState.Ready => 1,
					AbilityViewState.Blocked => 2,
					AbilityViewState.NotReadyHP => 3,
					_ => 0
				};

				if (checkCount == 0)
				{
					return false;
				}

				viewState = AbilityViewState.NotReadyEnergy;
				return true;
			}
			
			// Only abilities that build power-grid structures can show LowPower. For any other
			// ability this reason leaves the state as it was.
			bool HandleLowResourcesState(ref AbilityViewState viewState, AbilityAttributes abilityAttributes)
			{
				if(AbilityPresHelpers.AbilityNeedsPowerGridView(abilityAttributes))
				{
					int checkCount = viewState switch
					{
						AbilityViewState.Ready => 1,
						AbilityViewState.Blocked => 2,
						AbilityViewState.NotReadyHP => 3,
						AbilityViewState.NotReadyEnergy => 4,
						_ => 0
					};

					if (checkCount == 0)
					{
						return false;
					}
					
					viewState = AbilityViewState.LowPower;
					return true;
				}
				return false;
			}
			
			// A research block becomes Locked for power-grid building abilities and Unavailable
			// for all others. A state that is already Locked, Unavailable, Cooldown or
			// ManualControlling is kept.
			bool HandleBlockedResearchState(ref AbilityViewState viewState, AbilityAttributes abilityAttributes)
			{
				int checkCount = viewState switch
				{
					AbilityViewState.Ready => 1,
					AbilityViewState.Blocked => 2,
					AbilityViewState.NotReadyHP => 3,
					AbilityViewState.LowPower => 4,
					AbilityViewState.NotReadyEnergy => 5,
					_ => 0
				};

				if (checkCount == 0)
				{
					return false;
				}

				if (AbilityPresHelpers.AbilityNeedsPowerGridView(abilityAttributes))
				{
					viewState = AbilityViewState.Locked;
				}
				else
				{
					viewState = AbilityViewState.Unavailable;
				}
				
				return true;
			}
			
			// Manual control replaces every earlier rank, including Locked and Cooldown, but not
			// Unavailable or GlobalCooldown.
			bool HandleManualControlState(ref AbilityViewState viewState)
			{
				int checkCount = viewState switch
				{
					AbilityViewState.Ready => 1,
					AbilityViewState.Blocked => 2,
					AbilityViewState.NotReadyHP => 3,
					AbilityViewState.LowPower => 4,
					AbilityViewState.NotReadyEnergy => 5,
					AbilityViewState.Locked => 6,
					AbilityViewState.Cooldown => 7,
					_ => 0
				};

				if (checkCount == 0)
				{
					return false;
				}
				
				viewState = AbilityViewState.ManualControlling;
				return true;
			}
			
			// A UI block shows as Unavailable and may also replace ManualControlling.
			bool HandleBlockedUIState(ref AbilityViewState viewState)
			{
				int checkCount = viewState switch
				{
					AbilityViewState.Ready => 1,
					AbilityViewState.Blocked => 2,
					AbilityViewState.NotReadyHP => 3,
					AbilityViewState.LowPower => 4,
					AbilityViewState.NotReadyEnergy => 5,
					AbilityViewState.Locked => 6,
					AbilityViewState.Cooldown => 7,
					AbilityViewState.ManualControlling => 8,
					_ => 0
				};

				if (checkCount == 0)
				{
					return false;
				}
				
				viewState = AbilityViewState.Unavailable;
				return true;
			}
			
			// Cooldown may replace Unavailable, so it overrides a research or UI block earlier in
			// the list. It does not replace GlobalCooldown.
			bool HandleBlockedCDState(ref AbilityViewState viewState)
			{
				int checkCount = viewState switch
				{
					AbilityViewState.Ready => 1,
					AbilityViewState.Blocked => 2,
					AbilityViewState.NotReadyHP => 3,
					AbilityViewState.LowPower => 4,
					AbilityViewState.NotReadyEnergy => 5,
					AbilityViewState.Locked => 6,
					AbilityViewState.Cooldown => 7,
					AbilityViewState.ManualControlling => 8,
					AbilityViewState.Unavailable => 9,
					_ => 0
				};

				if (checkCount == 0)
				{
					return false;
				}
				
				viewState = AbilityViewState.Cooldown;
				return true;
			}
			
			// Accepts the same states as the cooldown handler, including Cooldown itself. A global
			// cooldown therefore wins over a regular one whichever comes first.
			bool HandleGlobalBlockedCDState(ref AbilityViewState viewState)
			{
				int checkCount = viewState switch
				{
					AbilityViewState.Ready => 1,
					AbilityViewState.Blocked => 2,
					AbilityViewState.NotReadyHP => 3,
					AbilityViewState.LowPower => 4,
					AbilityViewState.NotReadyEnergy => 5,
					AbilityViewState.Locked => 6,
					AbilityViewState.Cooldown => 7,
					AbilityViewState.ManualControlling => 8,
					AbilityViewState.Unavailable => 9,
					_ => 0
				};

				if (checkCount == 0)
				{
					return false;
				}
				
				viewState = AbilityViewState.GlobalCooldown;
				return true;
			}
		}
		
// Event Handlers
//--------------------------------------------------------------------------------
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AbilityCollectionComponentAttachedEventHandler(AbilityCollectionComponentAttachedEvent ev)
		{
			// Maps the simulation entity to its presentation entity. Views are built only if the
			// view collection is already attached: one per chosen ability, or two to three for a
			// toggle.
			Entity<Pres> presentationEntity = mEntityMapper.GetPresAtID(ev.Entity);

			if (presentationEntity.Has<AbilityViewCollectionComponent>())
			{
				foreach (AbilityObjectBase ability in presentationEntity.Get<AbilityCollectionComponent<Pres>>().ChosenAbilities)
				{
					if(ability is ToggleAbilityAttributes toggleAbility)
					{
						AddToggleAbilityView(presentationEntity.Get<AbilityViewCollectionComponent>(), toggleAbility);
					}
					else if (ability is AbilityAttributes abilityAttributes)
					{
						AddAbilityView(presentationEntity.Get<AbilityViewCollectionComponent>(), abilityAttributes);
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AbilityCreatedEventHandler(AbilityCreatedEvent ev)
		{
			if (ev.Object is ToggleAbilityAttributes toggleAbility)
			{
				// Requires that the caster's presentation entity already has an
				// AbilityViewCollectionComponent, because Get is called without a Has check.
				AddToggleAbilityView(mEntityMapper.GetPresAtID(ev.CasterID).Get<AbilityViewCollectionComponent>(), toggleAbility);
			}
			else if (ev.Object is AbilityAttributes abilityAttributes)
			{
				AddAbilityView(mEntityMapper.GetPresAtID(ev.CasterID).Get<AbilityViewCollectionComponent>(), abilityAttributes);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AbilityRemovedEventHandler(AbilityRemovedEvent ev)
		{
			if (ev.Object is ToggleAbilityAttributes toggleAbility)
			{
				// Mirrors creation: a toggle drops the views for its to, from and current
				// attributes.
				RemoveToggleAbilityView(mEntityMapper.GetPresAtID(ev.CasterID).Get<AbilityViewCollectionComponent>(), toggleAbility);
			}
			else if (ev.Object is AbilityAttributes abilityAttributes)
			{
				RemoveAbilityView(mEntityMapper.GetPresAtID(ev.CasterID).Get<AbilityViewCollectionComponent>(), abilityAttributes);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAbilityCastedEventHandler(AbilityCastedEvent ev)
		{
			Entity<Pres> presentationEntity = mEntityMapper.GetPresAtID(ev.Entity);

			// A cast of an ability that has no view on this entity is ignored.
			AbilityView abilityView = GetAbilityViewMatchingAttributes(presentationEntity, ev.Ability);

			if (abilityView == null)
			{
				return;
			}

			// Cast responses run as one-shot here, directly and not through TriggerEventResponse,
			// whose stateful path refuses ON_COMMAND_CAST.
			TriggerOneShotEventResponse((int) AbilityTriggerEventID.ON_COMMAND_CAST, presentationEntity, abilityView);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GroupAbilityStateTransitionEventHandler(GroupAbilityStateTransitionEvent ev)
		{
			// Blocked states below Required priority stop here, so only required blocks reach the
			// views. All other state types pass through.
			if (ev.State is BlockedState blockedState)
			{
				if(blockedState.Priority != AbilityBlockedPriority.Required)
				{
					return;
				}
			}

			Entity<Pres> presentationEntity = mEntityMapper.GetPresAtID(ev.Entity);
			
			UpdateAbilityViewForEntity(presentationEntity, ev.Ability, ev.FromStateType, ev.ToStateType, ev.CurrentStateDuration);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AbilityAutocastToggledEventHandler(AbilityAutocastToggledEvent ev)
		{
			Entity<Pres> presentationEntity = mEntityMapper.GetPresAtID(ev.Entity);

			AbilityView abilityView = GetAbilityViewMatchingAttributes(presentationEntity, ev.Ability);

			if (abilityView != null)
			{
				// The flag is copied from the attributes carried by the event.
				abilityView.AutocastActive = ev.Ability.AutocastActive;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AbilityOrderTransitionEventHandler(AbilityOrderTransitionEvent ev)
		{
			// Only casts issued with a RawCasterConfig that reach Queued or Ordered trigger
			// responses. The Cast responses then run, with an empty target, for every chosen
			// ability of the entity and not just the one being cast.
			if ((ev.ToState == OrderState.Queued || ev.ToState == OrderState.Ordered) && ev.OrderStatus.DispatchFunction == CommandFunction.Cast && ev.OrderStatus.CommandConfig is RawCasterConfig)
			{
				Entity<Pres> presentationEntity = mEntityMapper.GetPresAtID(ev.Entity);

				foreach (AbilityObjectBase ability in presentationEntity.Get<AbilityCollectionComponent<Pres>>().ChosenAbilities)
				{
					ExecuteResponses<Pres>.ExecuteResponsesForID(OrderID.Cast, presentationEntity, new Target<Pres>(), (AbilityAttributes) ability);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EntityLifetimeStageEventHandler(EntityLifetimeStageEvent<Pres> ev)
		{
			Entity<Pres> presentationEntity = ev.Entity;

			if (!presentationEntity.Has<AbilityViewCollectionComponent>())
			{
				return;
			}

			foreach (AbilityView abilityView in presentationEntity.Get<AbilityViewCollectionComponent>().AbilityViews)
			{
				// BUILT, DESTROYING, ACTIVE and INACTIVE map to add, remove, active and inactive
				// triggers. Any other stage triggers nothing.
				if (ev.Stage == EntityLifetimeStage.BUILT)
				{
					TriggerEventResponse(AbilityTriggerEventID.ON_ADD, presentationEntity, abilityView);
				}
				else if (ev.Stage == EntityLifetimeStage.DESTROYING)
				{
					TriggerEventResponse(AbilityTriggerEventID.ON_REMOVE, presentationEntity, abilityView);
				}
				else if (ev.Stage == EntityLifetimeStage.ACTIVE)
				{
					TriggerEventResponse(AbilityTriggerEventID.ON_ACTIVE, presentationEntity, abilityView);
				}
				else if (ev.Stage == EntityLifetimeStage.INACTIVE)
				{
					TriggerEventResponse(AbilityTriggerEventID.ON_INACTIVE, presentationEntity, abilityView);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EntitySuspensionStateChangedEventHandler(EntitySuspensionStateChangedEvent<Pres> ev)
		{
			Entity<Pres> presentationEntity = ev.Entity;

			if (!presentationEntity.Has<AbilityViewCollectionComponent>())
			{
				return;
			}

			foreach (AbilityView abilityView in presentationEntity.Get<AbilityViewCollectionComponent>().AbilityViews)
			{
				// Resuming runs the same ON_ACTIVE responses as the ACTIVE lifetime stage, and
				// suspending runs the same ON_INACTIVE responses as INACTIVE.
				if (!ev.IsSuspended)
				{
					TriggerEventResponse(AbilityTriggerEventID.ON_ACTIVE, presentationEntity, abilityView);
				}
				else
				{
					TriggerEventResponse(AbilityTriggerEventID.ON_INACTIVE, presentationEntity, abilityView);
				}
			}
		}
		
//--------------------------------------------------------------------------------
 		
		// Adding/Removing  Ability Views
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddAbilityView(AbilityViewCollectionComponent abilityViewCollectionComponent, AbilityObjectBase abilityObjectBase)
		{
			if (abilityObjectBase is AbilityAttributes attributes)
			{
				AddAbilityViewInstance(abilityViewCollectionComponent, attributes);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddToggleAbilityView(AbilityViewCollectionComponent abilityViewCollectionComponent, ToggleAbilityAttributes toggleAbilityAttributes)
		{
			// Views for both sides of the toggle are created first and then linked to each other
			// through ToggleToAbility.
			AbilityView toAbilityView = AddAbilityViewInstance(abilityViewCollectionComponent, toggleAbilityAttributes.ToAbilityAttributes);
			AbilityView fromAbilityView = AddAbilityViewInstance(abilityViewCollectionComponent, toggleAbilityAttributes.FromAbilityAttributes);

			toAbilityView.ToggleToAbility = fromAbilityView;
			fromAbilityView.ToggleToAbility = toAbilityView;

			// A view for the current side is added only when no view already holds that exact
			// attributes object, for example when it is neither the to nor the from object.
			abilityViewCollectionComponent.AbilityViews.Find(view => view.Attributes == toggleAbilityAttributes.CurrentAbilityAttributes, out AbilityView abilityView);

			if (abilityView == null)
			{
				AddAbilityViewInstance(abilityViewCollectionComponent, toggleAbilityAttributes.CurrentAbilityAttributes);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static AbilityView AddAbilityViewInstance(AbilityViewCollectionComponent abilityViewCollectionComponent, AbilityAttributes abilityAttributes)
		{
			// Reserve fills Attributes. The attributes are told about the view before it is
			// appended to the collection.
			AbilityView newAbilityView = AbilityViewCollectionComponent.ReserveAbilityView(abilityAttributes);

			abilityAttributes.ViewAddedToCollection(newAbilityView);

			abilityViewCollectionComponent.AbilityViews.Add(newAbilityView);

			return newAbilityView;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveAbilityView(AbilityViewCollectionComponent abilityViewCollectionComponent, AbilityObjectBase abilityObjectBase)
		{
			if (abilityObjectBase is AbilityAttributes attributes)
			{
				RemoveAbilityViewInstance(abilityViewCollectionComponent, attributes);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveToggleAbilityView(AbilityViewCollectionComponent abilityViewCollectionComponent, ToggleAbilityAttributes toggleAbilityAttributes)
		{
			// A side with no view is simply not found. If the current attributes are the to or
			// from object, their view is already gone by the third call.
			RemoveAbilityViewInstance(abilityViewCollectionComponent, toggleAbilityAttributes.ToAbilityAttributes);
			RemoveAbilityViewInstance(abilityViewCollectionComponent, toggleAbilityAttributes.FromAbilityAttributes);
			RemoveAbilityViewInstance(abilityViewCollectionComponent, toggleAbilityAttributes.CurrentAbilityAttributes);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveAbilityViewInstance(AbilityViewCollectionComponent abilityViewCollectionComponent, AbilityAttributes abilityAttributes)
		{
			// Removes every view holding these attributes. Stepping the index back after RemoveAt
			// keeps the shifted item from being skipped: for [A, B, A] with A removed, the list
			// becomes [B, A], then [B].
			for (int index = 0; index < abilityViewCollectionComponent.AbilityViews.Count; index++)
			{
				AbilityView abilityView = abilityViewCollectionComponent.AbilityViews[index];
				
				if (abilityView.Attributes != abilityAttributes)
				{
					continue;
				}

				abilityViewCollectionComponent.AbilityViews.RemoveAt(index);
				index--;

				AbilityViewCollectionComponent.ReleaseAbilityView(abilityView);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TriggerEventResponse(AbilityTriggerEventID triggerEventID, Entity<Pres> abilityEntity, AbilityView abilityView)
		{
			// Enum.HasFlag is true only when every bit of ONE_SHOT_MASK is set in the ID. Such IDs
			// fire once, and all others go to the stateful path.
			if(triggerEventID.HasFlag(AbilityTriggerEventID.ONE_SHOT_MASK))
			{
				TriggerOneShotEventResponse((int) triggerEventID, abilityEntity, abilityView);
			}
			else
			{
				TriggerStatefulEventResponse(triggerEventID, abilityEntity, abilityView);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TriggerOneShotEventResponse(int triggerEventIDInt, Entity<Pres> casterEntity, AbilityView abilityView)
		{
			AbilityTriggerEventID triggerEventID = (AbilityTriggerEventID) triggerEventIDInt;
			// The lookup key is the enum's name, so ON_COMMAND_CAST looks up the trigger event
			// named "ON_COMMAND_CAST".
			if (abilityView.Attributes.TriggerEvents.TryGet($"{triggerEventID}", out TriggerEvent triggerEvent))
			{
				TriggerEventHelper.ExecuteResponsesForOneShot(mPresentationEventSystem, casterEntity, abilityView, triggerEvent.Responses);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TriggerStatefulEventResponse(AbilityTriggerEventID triggerEventID, Entity<Pres> casterEntity, AbilityView abilityView)
		{
			// A cast never runs statefully. It is handled only by TriggerOneShotEventResponse.
			if (triggerEventID.HasFlag(AbilityTriggerEventID.ON_COMMAND_CAST))
			{
				return;
			}
			
			if (abilityView.Attributes.TriggerEvents.TryGet($"{triggerEventID}", out TriggerEvent triggerEvent))
			{
				TriggerEventHelper.ExecuteResponsesForStateful(mPresentationEventSystem, casterEntity, abilityView, triggerEvent.Responses);
			}
			else if (abilityView.Attributes.TriggerEvents.TryGet($"{triggerEventID}_ORIGIN", out TriggerEvent originTriggerEvent))
			{
				TriggerEventHelper.ExecuteResponsesForOneShot(mPresentationEventSystem, casterEntity, abilityView, originTriggerEvent.Responses);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AbilityView GetAbilityViewMatchingAttributes(Entity<Pres> casterEntity, AbilityAttributes abilityAttributes)
		{
			TryGetAbilityViewMatchingAttributes(casterEntity, abilityAttributes, out AbilityView abilityView);
			return abilityView;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryGetAbilityViewMatchingAttributes(Entity<Pres> casterEntity, AbilityAttributes abilityAttributes, out AbilityView abilityView)
		{
			abilityView = null;
			
			if (casterEntity.Has<AbilityViewCollectionComponent>())
			{
				// Every view is checked and the last matching view wins. Entities without a view
				// collection give null and false.
				foreach (AbilityView currentAbilityView in casterEntity.Get<AbilityViewCollectionComponent>().AbilityViews)
				{
					if (Equals(currentAbilityView.Attributes, abilityAttributes))
					{
						abilityView = currentAbilityView;
					}
				}
			}

			return abilityView != null;
		}
		
		/// <summary>
		/// Service hooks from the IUse interfaces: Bind stores the service it is given and Unbind
		/// resets the field to default.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<AudioViewController>.Bind(AudioViewController service)
		{
			mAudioViewController = service;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<AudioViewController>.Unbind(AudioViewController service)
		{
			mAudioViewController = default;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<ITeamColors>.Bind(ITeamColors service)
		{
			mTeamColors = service;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<ITeamColors>.Unbind(ITeamColors service)
		{
			mTeamColors = default;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<IFXSpawnerService>.Bind(IFXSpawnerService service)
		{
			mFxSpawnerService = service;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<IFXSpawnerService>.Unbind(IFXSpawnerService service)
		{
			mFxSpawnerService = default;
		}
	}
}
