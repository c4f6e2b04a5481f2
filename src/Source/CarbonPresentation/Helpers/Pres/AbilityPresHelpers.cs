/*
 * Static helpers the presentation layer uses when a player aims and casts abilities. They turn a
 * raycast hit into an entity or ground target, decide whether the local commander may target an
 * entity, narrow a set of casters by requirements and by the ability's caster-selection rule, and
 * broadcast the resulting cast command. Init must run before the grid-based and
 * requirement-checking helpers, because those read the grid map view service and requirement
 * validator kept in static fields, which Shutdown clears.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Core.Events;
using Carbon.Core.Events.Sim;
using Carbon.Core.Geometry;
using Carbon.Core.Grid;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Pathfinding;
using Carbon.Presentation.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Numerics;
using Carbon.Core.Services;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace Carbon.Presentation.Unity
{
	public static class AbilityPresHelpers
	{
		/// <summary>
		/// The same collection is passed to every requirement validation as its inventory cost data
		/// argument.
		/// </summary>
		private static readonly Collection<InventoryCostData> sInventoryCostDataScratchpad = new Collection<InventoryCostData>(32);

		private static GridMapViewService sGridMapViewService;
		private static RequirementValidator<Pres> sRequirementValidator;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Init(GridMapViewService gridMapViewService, RequirementValidator<Pres> requirementValidator)
		{
			sGridMapViewService     = gridMapViewService;
			sRequirementValidator   = requirementValidator;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Shutdown()
		{
			sGridMapViewService     = default;
			sRequirementValidator   = default;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryGetValidTargetEntityBasedOnRaycastHit(Vector3 raycastHitPosition, GameObject raycastHitColliderGameObject, Entity<Pres> localPresCommander, out Target<Pres> target)
		{
			// The tile content under the hit point is tried before the collider that was hit.
			if (TryGetValidTargetEntityBasedOnRaycastHitPosition(raycastHitPosition, localPresCommander, sGridMapViewService, out target))
			{
				return true;
			}
			
			if (TryGetValidTargetEntityBasedOnRaycastHitObject(raycastHitColliderGameObject, localPresCommander, out target))
			{
				return true;
			}
			
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryGetValidTargetEntityBasedOnRaycastHitObject(GameObject raycastHitColliderGameObject, Entity<Pres> localPresCommander, out Target<Pres> target)
		{
			// Only a collider whose GameObject has an EntityGameObjectReferenceComponent can give
			// an entity target.
			if (raycastHitColliderGameObject.TryGet(out EntityGameObjectReferenceComponent entityGameObjectReferenceComponent))
			{
				Entity<Pres> irrespectiveTargetEntity = entityGameObjectReferenceComponent.gameObjectEntity;

				// The interactable view's own entity is tried first. The referenced entity is the
				// fallback.
				if (IsEntityTargetable(localPresCommander, raycastHitColliderGameObject.GetComponent<InteractableViewComponent>(), out target))
				{
					return true;
				}
				
				if (irrespectiveTargetEntity.TryGetComponent(out SelectType entityType) && irrespectiveTargetEntity.TryGetComponent(out Ownership entityOwnership))
				{
					// sometimes we hit a sub-part of the actual object, such as in the example of a building when
					// we don't hit the ghost but rather the construction site or construction bars... so we've ended up
					// with a target that doesn't have a position yet... so we need to get the hit object position
					
					Target<Pres> possibleTarget = new Target<Pres>
					(
						position:   raycastHitColliderGameObject.transform.position.ToPosition(positionType: PositionType.XZ),
						entity: 	irrespectiveTargetEntity,
						type:       entityType,
						ownership:  entityOwnership,
						fromMap:    false
					);
					
					if (TargetIsTargetable(possibleTarget, localPresCommander, raycastHitColliderGameObject.GetComponent<InteractableViewComponent>()))
					{
						target = possibleTarget;
						return true;
					}
				}
			}

			target = default;
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryGetValidTargetEntityBasedOnRaycastHitPosition(Vector3 raycastHitPosition, Entity<Pres> localPresCommander, GridMapViewService gridMapViewService, out Target<Pres> target)
		{
			// The hit point needs a tile map and a tile, and the tile's raw content value must be
			// non-zero and cast to a presentation entity that has SelectType and Ownership.
			if (gridMapViewService.TryGetTileMapAtWorldPosition2D(raycastHitPosition.ToVector2(), out TileMapView tileMap) && tileMap.TryGetTileAtWorldPosition2D(raycastHitPosition.ToVector2(), out TileView tileView))
			{
				if (tileView.TileContent.RawValue != 0 && tileView.TileContentEntity.TryCast(out Entity<Pres> possibleHit) && (possibleHit.TryGetComponent(out SelectType hitEntityType) && possibleHit.TryGetComponent(out Ownership hitEntityOwnership)))
				{
					// The target uses the entity's own position, not the hit point.
					Target<Pres> possibleTarget = new Target<Pres>
					(
						position:   possibleHit.GetPosition().ToPosition(positionType: PositionType.XZ),
						entity:     possibleHit,
						type:       hitEntityType,
						ownership:  hitEntityOwnership,
						fromMap:    false
					);
					
					if (TargetIsTargetable(possibleTarget, localPresCommander, possibleHit.Get<InteractableViewComponent>()))
					{
						target = possibleTarget;
						return true;
					}
				}
			}
			
			target = default;
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryGetValidTargetPositionBasedOnRaycastHitPosition(Vector3 raycastHitPosition, out Target<Pres> target, out GridCellID targetMapCell)
		{
			// Always succeeds: any hit point becomes a position target tagged with the grid cell
			// beneath it.
			targetMapCell = sGridMapViewService.GetTileMapCellIDAtWorldPosition2D(raycastHitPosition.ToVector2());
			target = new Target<Pres>(new Position(raycastHitPosition.ToPosition(positionType: PositionType.XZ)), gridCellID: targetMapCell);
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsEntityTargetable(Entity<Pres> localPresCommander, InteractableViewComponent interactableView, out Target<Pres> target)
		{
			// Needs a non-null view whose PresEntity tests true. The target then takes that
			// entity's position, type and ownership.
			if (interactableView != null && interactableView.PresEntity)
			{
				Entity<Pres> targetEntity = interactableView.PresEntity;
				if (targetEntity)
				{
					if (targetEntity.TryGetComponent(out SelectType entityType) && targetEntity.TryGetComponent(out Ownership entityOwnership))
					{
						Target<Pres> possibleTarget = new Target<Pres>(targetEntity.GetPosition().ToPosition(positionType: PositionType.XZ), targetEntity, entityType, entityOwnership);
						
						if (TargetIsTargetable(possibleTarget, localPresCommander, interactableView))
						{
							target = possibleTarget;
							return true;
						}
					}
				}
			}

			target = default;
			return false;
		}
		
		/// <summary>
		/// A target is targetable when the commander can target its entity, and an interactable view that shows it lets
		/// the cursor hover it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool TargetIsTargetable(Target<Pres> target, Entity<Pres> localPresCommander, InteractableViewComponent interactableView)
		{
			// With no interactable view, only the commander check applies.
			return (interactableView == null || interactableView.AllowEntityCursorHover) && EntityCanBeTargetedByCommander(target.Entity, localPresCommander);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool EntityCanBeTargetedByCommander(Entity<Pres> presEntity, Entity<Pres> localPresCommander)
		{
			// Checks run in order: the commander itself, then selectability, then own or allied
			// team, then an inventory scan. An entity that fails the team check and has no
			// InventoryComponent is never targetable.
			if (presEntity == localPresCommander)
			{
				return true;
			}

			// it shouldn't work when the entity can't be selected anyway
			if (!presEntity.TryGetComponent(out Selectable selectable) || !selectable.IsSelectable)
			{
				return false;
			}

			// I can always target my own units
			if (localPresCommander.TryGetComponent(out Ownership ownership) && ownership.SelfAndAlliedMask.Contains(presEntity.TeamID))
			{
				return true;
			}

			if (presEntity.TryGetComponent(out InventoryComponent inventoryComponent))
			{
				// Inventories with no attributes or no slots are refused outright.
				if (inventoryComponent.InventoryAttributes == null || inventoryComponent.InventoryAttributes.Slots <= 0)
				{
					return false;
				}
		
				Collection<SlotAttributes>.Enumerator slotAttributesEnumerator = inventoryComponent.InventoryAttributes.SlotAttributes.GetEnumerator();
		
				try
				{
					while (slotAttributesEnumerator.MoveNext())
					{
						SlotAttributes slotAttributes = slotAttributesEnumerator.Current;
		
						// A stash with zero capacity ends the whole search with false, even if
						// later slot groups hold items that would qualify.
						if (slotAttributes.Type == SelectionType.Stash && slotAttributes.Capacity == 0)
						{
							return false;
						}
						
						// for the purposes of this search stash is not a valid type for a destroyable item
						if (slotAttributes.Type == SelectionType.Stash)
						{
							continue;
						}
						
						// Each non-stash group scans inventory slots from index 0 up to its
						// capacity, and an index past the filled slot list returns false. Example:
						// capacity 3 with two slots and no qualifying item returns false at index
						// 2.
						for (int index = 0; index < slotAttributes.Capacity; ++index)
						{
							int inventorySlotsCount = inventoryComponent.InventorySlots.Count;

							if (index < inventorySlotsCount)
							{
								Entity<Pres> item = inventoryComponent.InventorySlots[index];
								
								if (item)
								{
									// An item qualifies when any of its abilities has a Specific
									// command type.
									if (item.Get<ItemAttributes>().AbilityAttributes.TryFind(attributes => attributes.CommandTypes.ContainsAny(CommandTypeID.Specific), out AbilityAttributes _))
									{
										return true;
									}
								}
							}
							else
							{
								return false;
							}
						}
					}
				}
				finally
				{
					slotAttributesEnumerator.Dispose();
				}
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AbilityRequirementsCheckResult FilterNonReadyCastersForAbility
		(
			AbilityAttributes abilityAttributes,
			Collection<Entity<Pres>>  casterSet,
			Entity<Pres> issuingCommander,
			GameAttributes gameAttributes
		)
		{
			// Compacts casterSet in place, keeping only casters whose requirements pass, and
			// updates each caster's view state along the way. Example: for [A, B, C] where B
			// fails, A stays at 0, C moves to 1, the count becomes 2, and B's failure result is
			// returned.
			int validCastersCount = 0;

			AbilityRequirementsCheckResult casterFailReason = default;

			Collection<Entity<Pres>>.Enumerator casterEnumerator = casterSet.GetEnumerator();

			try
			{
				while (casterEnumerator.MoveNext())
				{
					Entity<Pres> entity = casterEnumerator.Current;

					AbilityRequirementsCheckResult abilityRequirementsCheckResult = ValidateAbilityForEntity(abilityAttributes, entity, issuingCommander, gameAttributes);

					if (abilityRequirementsCheckResult.ID == FailureID.Success)
					{
						// Writes only go to indices at or before the one being enumerated, so
						// casters not yet visited are never overwritten.
						casterSet[validCastersCount] = entity;
						validCastersCount++;
					}
					else
					{
						// Each failure overwrites the previous one. The result is the last failing
						// caster's, or default when every caster passes.
						casterFailReason = abilityRequirementsCheckResult;
					}

					if (entity.TryGet(out AbilityViewCollectionComponent viewCollection))
					{
						viewCollection.AbilityViews.Find(view => view.Attributes == abilityAttributes, out AbilityView abilityView);

						if (abilityView != null)
						{
							// Read before the state is overwritten, so the alert fires only when
							// the view enters Blocked and not on every repeated check.
							bool warningMessageWasDisplayed = abilityView.ViewState == AbilityViewState.Blocked;

							// The guarded LowPower arm comes before the plain
							// InsufficientResources arm. Power-grid building abilities therefore
							// show LowPower and all others NotEnoughResources. Success and
							// unlisted IDs keep the current state.
							abilityView.ViewState = abilityRequirementsCheckResult.ID switch
							{
								FailureID.Blocked => AbilityViewState.Blocked,
								FailureID.InsufficientResources when AbilityNeedsPowerGridView(abilityView.Attributes) => AbilityViewState.LowPower,
								FailureID.HitPointsMissing => AbilityViewState.NotReadyHP,
								FailureID.EnergyMissing => AbilityViewState.NotReadyEnergy,
								FailureID.Unavailable => AbilityViewState.Locked,
								FailureID.MinRangeMissed => AbilityViewState.MinRangeNotMet,
								FailureID.InsufficientResources => AbilityViewState.NotEnoughResources,
								_ => abilityView.ViewState
							};
							
							// reset the cooldown progress to force a refresh
							if (abilityRequirementsCheckResult.ID == FailureID.Blocked)
							{
								abilityView.CurrentCooldownDuration = 0f;
								abilityView.CurrentCooldownRemaining = 0f;
							}

							if (abilityView.ViewState == AbilityViewState.Blocked && !warningMessageWasDisplayed)
							{
								// Responses and the on-screen alert go out through the issuing
								// commander's broadcaster.
								EventBroadcaster eventBroadcaster = issuingCommander.Get<GeneralComponent>().EventBroadcaster;

								AbilityPresResponses.ProcessCommandFilteredByBlockedEventResponse(eventBroadcaster, abilityView.Attributes, casterSet);

								eventBroadcaster.Broadcast(OnScreenAlertEvents.GetEvent(ExternalLocalization.GenericUI(EnumLocalization.AbilityRequirementsCheckResult(abilityRequirementsCheckResult.ID)), ExternalLocalization.GenericUI(StringIDs.AbilityID_TPL, abilityView.Attributes.ID.RawValue), true, casterSet, ActionFailureHandlerSystem.OnScreenAlertResponse, textColor: Color.red));
							}
						}
					}
				}
			}
			finally
			{
				casterEnumerator.Dispose();
			}
			
			// Shrinks the count to the valid casters compacted at the front.
			casterSet.Resize(validCastersCount);
			
			return casterFailReason;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void FilterCastersByCasterSelectionType
		(
			AbilityAttributes abilityAttributes,
			Collection<Entity<Pres>> readyCasters,
			Target<Pres>  presTarget,
			Vector3 lastValidGroundRaycastHitPoint
		)
		{
			// A set of one or no caster, or a target that is itself an ability, is left unchanged.
			if (readyCasters.Count <= 1)
			{
				return;
			}
			
			if (presTarget.Type == SelectType.Ability)
			{
				return;
			}
			
			// as per GDD definition,
			// "Any (ground targeted or non-targeted) ability given to multiple units will only be cast once by the closest eligible unit."
			if ((abilityAttributes.CasterSelectionType == AbilityCasterSelectionType.Closest) || presTarget.Type == SelectType.Position)
			{
				// Closest abilities, and any ability aimed at a position, are reduced to the
				// single best caster. That caster is Entity<Pres>.Null when no caster has a
				// Position.
				Entity<Pres> bestCaster = GetBestCaster(abilityAttributes, readyCasters, presTarget, lastValidGroundRaycastHitPoint);

				readyCasters.Clear();
				readyCasters.Add(bestCaster);
			}
			// "A targeted ability [enemy entity] will be given to all eligible units who will autonomously move within range of cast and execute the ability.
			// If out of range all units will initiate the ability. When the target is gone the command will be queued to all units eligible."
			else if (abilityAttributes.CasterSelectionType == AbilityCasterSelectionType.InRange)
			{
				Entity<Pres> bestCaster = GetBestCaster(abilityAttributes, readyCasters, presTarget, lastValidGroundRaycastHitPoint);

				// InRange abilities keep the best caster's valid InRange entities and append the
				// best caster last. Ready casters outside that set are dropped.
				InRange<Pres> inRange = bestCaster.Get<InRange<Pres>>();

				RawInRangeCollection inRangeCasters = inRange.Entities;
				
				readyCasters.Clear();
				
				RawInRangeCollection.Enumerator rawInRangeEnumerator = inRangeCasters.GetRawIterator();
				
				while (rawInRangeEnumerator.MoveNext())
				{
					Entity<Pres> casterInRange = rawInRangeEnumerator.Current;

					if (casterInRange.IsNotValid())
					{
						continue;
					}

					// Items are written directly at Count, with CheckSize called before each write
					// and Count raised by hand.
					readyCasters.CheckSize();
					readyCasters[readyCasters.Count] = casterInRange;
					readyCasters.Count++;
				}
				
				readyCasters.CheckSize();
				readyCasters[readyCasters.Count] = bestCaster;
				readyCasters.Count++;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Entity<Pres> GetBestCaster<TCollection>(
			AbilityAttributes abilityAttributes,
			TCollection casterSet,
			Target<Pres> presTarget,
			Vector3 lastValidGroundRaycastHitPoint
		)
		where TCollection : ICollection<Entity<Pres>>
		{
			if (presTarget.Type == SelectType.Position)
			{
				// Free, Blocked and BlockedCircle ground abilities measure from the last valid
				// ground hit. Everything else measures from the target's position.
				if (abilityAttributes.GroundTargetType == AbilityGroundTargetType.Free || abilityAttributes.GroundTargetType == AbilityGroundTargetType.Blocked || abilityAttributes.GroundTargetType == AbilityGroundTargetType.BlockedCircle)
				{
					return GetClosestCasterToWorldPosition2D(casterSet, lastValidGroundRaycastHitPoint.ToVector2());
				}
			}

			return GetClosestCasterToWorldPosition2D(casterSet, presTarget.Position.ToVector2());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Entity<Pres> GetClosestCasterToWorldPosition2D<TCollection>(TCollection casterSet, Vector2 worldPosition2D)
		where TCollection : ICollection<Entity<Pres>>
		{
			// Starting at infinity lets the first caster with a Position win. The strict less-than
			// keeps the earlier caster on ties: distances 4, 4, 9 pick the first.
			Entity<Pres> bestCaster = Entity<Pres>.Null;
			float closestSqrDistance = Mathf.Infinity;

			foreach (Entity<Pres> caster in casterSet)
			{
				if (!TryGetCasterToPositionSqrDistance2D(caster, worldPosition2D, out float sqrDistance))
				{
					continue;
				}

				if (sqrDistance >= closestSqrDistance)
				{
					continue;
				}

				bestCaster = caster;
				
				closestSqrDistance = sqrDistance;
			}

			return bestCaster;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool TryGetCasterToPositionSqrDistance2D(Entity<Pres> casterEntity, Vector2 toPosition, out float sqrDistance)
		{
			// Casters without a Position component are skipped by the caller.
			if (!casterEntity.TryGet(out Position position))
			{
				sqrDistance = 0f;

				return false;
			}

			Vector2 curPosition = position.ToVector2();

			// Squared distance skips the square root and keeps the same order of casters.
			sqrDistance = (toPosition - curPosition).sqrMagnitude;

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static AbilityRequirementsCheckResult ValidateAbilityForEntity(AbilityAttributes abilityAttributes, Entity<Pres> entity, Entity<Pres> issuingCommander, GameAttributes gameAttributes)
		{
			// Uses the validator stored by Init and the shared scratch collection.
			return sRequirementValidator.ValidateAttributesForEntity(entity, issuingCommander, gameAttributes, abilityAttributes.Requirements, sInventoryCostDataScratchpad);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetCastersInRangeOfTarget(Collection<Entity<Pres>> casterSet, AbilityAttributes abilityAttributes, Target<Pres> target, Collection<Entity<Pres>> inRangeCasters)
		{
			// An invalid target entity returns without touching inRangeCasters. Otherwise
			// qualifying casters are appended after any existing entries.
			if (target.Entity.IsNotValid())
			{
				return;
			}
			
			inRangeCasters.CheckSize(casterSet.Count);

			Collection<Entity<Pres>>.Enumerator casterEnumerator = casterSet.GetEnumerator();

			try
			{
				while (casterEnumerator.MoveNext())
				{
					Entity<Pres> caster = casterEnumerator.Current;
					
					if (IsOrWillTryToGetInRange(caster, target, abilityAttributes))
					{
						inRangeCasters.Add(caster);
					}
				}
			}
			finally
			{
				casterEnumerator.Dispose();
			}
		}

		/// <summary>
		/// Given a caster and a target this will tell you if either they are already in range,
		/// or if they will try to get into range through a CommandBehaviour (such as movement sim)
		/// without any player interjection.
		///
		/// This includes a range buffer
		/// </summary>
		/// <param name="caster"></param>
		/// <param name="target"></param>
		/// <param name="abilityAttributes"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsOrWillTryToGetInRange(Entity<Pres> caster, Target<Pres> target, AbilityAttributes abilityAttributes)
		{
			UnityEngine.Assertions.Assert.IsFalse(target.Entity.IsNull(), "Cannot check range to a null entity.");
			
			// A caster targeting itself, or an ability with undefined range, does not count as in
			// range.
			if (!caster.AsID().Equals(target.Entity.AsID()) && !abilityAttributes.RangeToTarget.IsUndefined())
			{
				Shape casterShape = caster.GetShape();
				Shape targetShape = target.Entity.GetShape();
				
				// Compares squared distances, with the allowed range reduced by
				// SqrDistanceMinusBuffer using Real.Two as the buffer argument.
				return RawInteract.GetApproxSqrDistance(caster, casterShape, target.Entity, targetShape) <= abilityAttributes.RangeToTarget.SqrDistanceMinusBuffer(casterShape, targetShape, Real.Two);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool AbilityNeedsPowerGridView(AbilityAttributes abilityAttributes)
		{
			// Only building-cast abilities can need the power grid view. The blueprint comes from
			// their Specific command type.
			if (abilityAttributes is CastTypeBuildingAttributes castTypeBuildingAttributes)
			{
				EntityBlueprint blueprintToConstruct = castTypeBuildingAttributes.CommandTypes[CommandTypeID.Specific].BlueprintToUse;

				return AbilityNeedsPowerGridView(blueprintToConstruct);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool AbilityNeedsPowerGridView(EntityBlueprint blueprintToConstruct)
		{
			if (blueprintToConstruct == null)
			{
				return false;
			}

			// A blueprint needs the view when its Components have Power or
			// StructureFuelPackElements.
			return blueprintToConstruct.TryGet(out Components components) &&
			       (components.Power != null || components.StructureFuelPackElements != null);
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool PositionIsBlocked(Carbon.Core.Numerics.Q64.Vector2 positionToValidate, GridRect gridRect, PathfindingGridLayer pathfindingGridLayer)
		{
			// Positions without a collision map count as not blocked.
			if (sGridMapViewService.TryGetCollisionMapAtWorldPosition2D(positionToValidate, out CollisionMapView collisionMap))
			{
				// A rectangle reaching outside the map counts as blocked.
				if (collisionMap.IsOutsideRange(gridRect))
				{
					return true;
				}

				// Both bounds are inclusive: MinX 2, MaxX 3 with MinZ equal to MaxZ checks two
				// cells.
				for (Int pivotX = gridRect.MinX; pivotX <= gridRect.MaxX; ++pivotX)
				{
					for (Int pivotZ = gridRect.MinZ; pivotZ <= gridRect.MaxZ; ++pivotZ)
					{
						GridCellID pivot = new GridCellID(pivotX, pivotZ);

						byte collisionTypeID = collisionMap[pivot];

						CollisionType collisionType = (CollisionType)collisionTypeID;
						
						// Props and LargeStructures test the Units flag and DeploySpots tests
						// DeploySpot. Any other layer throws, but only once a cell is examined.
						bool isBlocked = EnumUtility.HasFlagFast(collisionType, pathfindingGridLayer switch
						{
							PathfindingGridLayer.Props            => CollisionType.Units,
							PathfindingGridLayer.LargeStructures  => CollisionType.Units,
							PathfindingGridLayer.DeploySpots      => CollisionType.DeploySpot,

							_ => throw new ArgumentOutOfRangeException(nameof(pathfindingGridLayer), pathfindingGridLayer, null)
						});

						if (isBlocked)
						{
							return true;
						}
					}
				}
			}

			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static OrderQueueOption GetAbilityQueueOption(InputService inputService)
		{
			OrderQueueOption result = OrderQueueOption.Clear;

			// Left Alt is checked before Left Shift, so holding both gives Append. Neither key
			// gives Clear.
			if (inputService.IsKeyDown(KeyCode.LeftAlt))
			{
				result = OrderQueueOption.Append;
			}
			else if (inputService.IsKeyDown(KeyCode.LeftShift))
			{
				result = OrderQueueOption.Insert;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryExecuteNoTargetAbility(
			AbilityAttributes abilityAttributes,
			Collection<Entity<Pres>> readyCasters,
			Vector3 lastValidGroundRaycastHitPoint,
			IEventBroadcaster eventBroadcaster
		)
		{
			Target<Pres> presTarget = new Target<Pres>(new Position(lastValidGroundRaycastHitPoint.ToPosition(PositionType.XZ)));

			FilterCastersByCasterSelectionType(abilityAttributes, readyCasters, presTarget, lastValidGroundRaycastHitPoint);

			if (readyCasters.Count == 0)
			{
				return false;
			}

			// The single target goes into a temporary collection that is cleared after dispatch.
			Collection<Target<Pres>> targets = Collection<Target<Pres>>.Construct(Allocator.Temp, capacity: 1);

			targets.Add(presTarget);

			DispatchAbilityCast(abilityAttributes, readyCasters, targets, eventBroadcaster);

			targets.Clear();

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool TryExecuteTargetedAbility(
			AbilityAttributes abilityAttributes,
			Collection<Entity<Pres>> readyCasters,
			Collection<Target<Pres>> targets,
			QuickcastOptions quickcastOptions,
			IEventBroadcaster eventBroadcaster
		)
		{
			if (readyCasters.Count == 0)
			{
				return false;
			}

			DispatchAbilityCast(abilityAttributes, readyCasters, targets, eventBroadcaster);

			// Clears the caller's targets collection after dispatching.
			targets.Clear();

			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DispatchAbilityCast(AbilityAttributes abilityAttributes, Collection<Entity<Pres>> readyCasters, Collection<Target<Pres>> targets, IEventBroadcaster eventBroadcaster)
		{
			// The command config always uses OrderQueueOption.Clear.
			RawCasterConfig config = new RawCasterConfig(OrderQueueOption.Clear, abilityAttributes);

			eventBroadcaster.Broadcast(OutboundCommandEvents.GetEvent(readyCasters, CommandFunction.Cast, config, targets));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AbilityCollection<AbilityView> GetEntityAbilities(Entity<Pres> entity)
		{
			// Entities without a view collection get a new empty collection.
			AbilityCollection<AbilityView> abilityViews = new AbilityCollection<AbilityView>();

			// Show ability from live entity
			if (entity.TryGet(out AbilityViewCollectionComponent viewComponent))
			{
				abilityViews = viewComponent.AbilityViews;
			}

			return abilityViews;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetAbilityCharges(Entity<Pres> entity, InventoryAttributes inventory, out int currentCharges, out int maxCharges)
		{
			currentCharges = 0;
			// The maximum comes from the inventory attributes' common slot capacity. The current
			// count is the number of occupied slots, or 0 without an InventoryComponent.
			maxCharges = inventory.CommonSlotCapacity;

			if (entity.TryGet(out InventoryComponent inventoryComponent))
			{
				int slots = inventoryComponent.InventorySlots.Count;

				for (int i = 0; i < slots; ++i)
				{
					if (inventoryComponent.InventorySlots[i])
					{
						currentCharges++;
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool ValidateActivationRequirementsWithFailureReason(Entity<Pres> casterEntity, Target<Pres> target, AbilityAttributes abilityAttrs, out FailureID failureID)
		{
			// Uses RequirementValidator<Pres>.Instance, not the validator stored by Init.
			failureID = RequirementValidator<Pres>.Instance.ValidateActivationRequirements(casterEntity, target, abilityAttrs.ActivationRequirements);

			return failureID == FailureID.Success;
		}
	}
}
