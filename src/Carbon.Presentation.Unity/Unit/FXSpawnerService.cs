/*
 * Drives bound FX for presentation entities on top of CarbonFXSpawner. The public TrySpawnBoundFX
 * overloads reduce a binding and its anchor joint, spawn options or explicit target to one private
 * call. That call drops hidden or dead targets, then picks a team color from the binding's
 * coloring method before handing off to the spawner. RebindFX replays each payload stored in an
 * entity's BoundFX attribute, primary attributes first, while the Unbind, Despawn and
 * DestroyAndCleanUp calls tear FX down through the entity's attached FX clump. FX created by Spawn
 * are tracked per host; entries queued by element callbacks are pruned in Tick, and Visit culls
 * them on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carbon.Attributes;
using Carbon.Core;
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Graphs;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Simulation.Data;
using Carbon.Simulation;
using Carbon.Simulation.Modules.AttributeIntercepts;
using Carbon.Presentation.Unity.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class FXSpawnerService : IFXSpawnerService, IUse<LocalCommanderService>, IUse<ITeamColors>, IUse<CarbonFXSpawner>
    {
        private CarbonFXSpawner mFXSpawner;
        private ITeamColors mTeamColors;
        private LocalCommanderService mLocalCommanderService;

        /// <summary>
        /// Static, so one list is shared by every instance; RebindFX clears and refills it on each
        /// call, so its contents only hold for the duration of one rebind.
        /// </summary>
        private static readonly List<FXHostPayload> sScratchFXSpawnList = new List<FXHostPayload>(10);
        private static readonly Collection<Transform> sTransformScratch;

        // The bound FX spawned for the simulation, with their hosts, and those that have since been despawned.
        private readonly Dictionary<FXBaseComponent, Entity<Pres>> mBoundFX = new Dictionary<FXBaseComponent, Entity<Pres>>();
        /// <summary>
        /// Filled by the callback registered on each FXElement in Spawn and drained by Tick, so
        /// entries leave mBoundFX on the next Tick rather than inside the callback.
        /// </summary>
        private readonly Collection<FXBaseComponent> mDespawnedBoundFX = new Collection<FXBaseComponent>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RebindFX(Entity<Pres> presEntity)
        {
            // Callers must only pass entities carrying a readable TeamColorFXHost, because its
            // dirty flag is written back at the end of the rebind.
            DebugAssert.Debug.Assert(presEntity.CanReadAttribute(PresAttributes.TeamColorFXHost));

            var boundFX = presEntity.GetReadableAttribute(PresAttributes.BoundFX);

            // Clearing first discards whatever a previous rebind left in the shared list.
            sScratchFXSpawnList.Clear();

            // Make sure primary attributes are rebound first, since everything depends on their lifespan.
            foreach (var binding in boundFX.Elements)
            {
                // Two passes over the same elements give a stable order: bindings [secondary A,
                // primary B, secondary C] are replayed as B, A, C.
                if (binding.Value.FxBinding.Role == FxRole.PrimaryAttribute)
                {
                    sScratchFXSpawnList.Add(binding.Value);
                }
            }

            foreach (var binding in boundFX.Elements)
            {
                if (binding.Value.FxBinding.Role != FxRole.PrimaryAttribute)
                {
                    sScratchFXSpawnList.Add(binding.Value);
                }
            }

            // TryRebindSingleFX returns true unconditionally, so each replayed binding reaches the
            // lifespan marking below, which applies to whichever FX is last in HostedFX at that
            // moment.
            foreach (var fxBinding in sScratchFXSpawnList)
            {
                if (TryRebindSingleFX(presEntity, fxBinding))
                {
                    // Mark these so they can be culled when the corpse exists
                    FXLifespanComponent.SetFXPresentationLifespan(boundFX.HostedFX.Last().HostedFX, FXLifespan.Corpse);
                }
            }
            
            // Clearing the dirty flag last marks the host's team colors as up to date only after
            // every binding has been replayed.
            presEntity.GetWriteableAttribute(PresAttributes.TeamColorFXHost).TeamColorDirty = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryRebindSingleFX(Entity<Pres> fxHostEntity, FXHostPayload hostedFXPayload)
        {
            // The end point is resolved to a position now, so the respawn aims at where the stored
            // target is at rebind time.
            var fxBinding = hostedFXPayload.FxBinding;
            var endTarget = hostedFXPayload.EndPoint.ResolveTargetPosition();

            // Invalidate the old payload the host would have had.
            mFXSpawner.ClearPayload(hostedFXPayload);

            // Every stored setting of the payload (scale, tint, offsets, bone index, stealth flag,
            // context hook) is passed back unchanged, so the respawned FX matches the old one
            // apart from the team color chosen now.
            TrySpawnBoundFX(fxHostEntity, fxBinding, endTarget, hostedFXPayload.ExtraScale, hostedFXPayload.ExtraTint,
                hostedFXPayload.AdditionalOffset, hostedFXPayload.AdditionalRotation, hostedFXPayload.BoundIndex, hostedFXPayload.IgnoreStealthVisibility, hostedFXPayload.ContextHookSource);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnbindFX(Entity<Pres> presEntity)
        {
            // Entities without an attached FX clump have nothing bound, so the call is a no-op;
            // otherwise every bound FX in the clump is destroyed, not just one binding.
            var fxComp = presEntity.GetMaybeReadableAttribute(PresAttributes.AttachedFXClump);

            if (fxComp == null)
            {
                return;
            }
            
            fxComp.DestroyBoundFXHostedInClump();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding)
        {
            var characterDataView = forEntity.ComponentOfType<CharacterDataView>();

            // The anchor is the entity position plus the offset of the FX joint indexed by the
            // binding's AnchorFx in the entity's CharacterDataView; defaults are unit scale, white
            // tint, no extra offset or rotation and bone index 0.
            TrySpawnBoundFX(forEntity, fxBinding, forEntity.GetPosition() + characterDataView.FXJoints[fxBinding.AnchorFx].Offset,
                1f, Color.white, Vector3.zero, Quaternion.identity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, FXSpawnOptions spawnOptions)
        {
            // A valid end point in the options wins over the anchor joint; IsBone selects the
            // binding's BoneIndex, otherwise bone 0 is bound.
            if (spawnOptions.EndPoint != null && spawnOptions.EndPoint.IsValid())
            {
                TrySpawnBoundFX(forEntity, fxBinding, spawnOptions.EndPoint.Point, spawnOptions.Scale,Color.white, Vector3.zero, Quaternion.identity, spawnOptions.IsBone ? fxBinding.BoneIndex : 0, spawnOptions.IsStealthed, spawnOptions.AssetContextHook);
                return;
            }

            var characterDataView = forEntity.ComponentOfType<CharacterDataView>();
            TrySpawnBoundFX(forEntity, fxBinding, forEntity.GetPosition() + characterDataView.FXJoints[fxBinding.AnchorFx].Offset, spawnOptions.Scale,
                Color.white, Vector3.zero, Quaternion.identity, spawnOptions.IsBone ? fxBinding.BoneIndex : 0, spawnOptions.IsStealthed, spawnOptions.AssetContextHook);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, Target<Pres> endPoint, FXSpawnOptions spawnOptions)
        {
            // Unlike the other overloads the target comes straight from the caller, so no
            // CharacterDataView is read.
            TrySpawnBoundFX(forEntity, fxBinding, endPoint, spawnOptions.Scale, Color.white, Vector3.zero,
                Quaternion.identity, spawnOptions.IsBone ? fxBinding.BoneIndex : 0, spawnOptions.IsStealthed, spawnOptions.AssetContextHook);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, Target<Pres> endPoint,
            float extraScale, Color extraTint, Vector3 additionalOffset, Quaternion additionalRotation,
            int boneIndexToBind = 0, bool ignoreStealthVisibility = false, AssetContextHook assetContextHook = null)
        {
            // Both the local commander service and the spawner are used without null checks, so
            // they must be bound before any spawn.
            var localCommander = mLocalCommanderService.LocalCommanderEntity;
            var presModel = forEntity.ComponentOfType<PresModel>();

            // A missing end point, or an entity end point that is no longer alive, spawns nothing.
            if (!endPoint.HasValue || endPoint.TargetType == Target.Type.TargetEntity && !endPoint.Entity.IsAlive)
            {
                return;
            }

            var fxEndPointIsAnEntity = endPoint.TargetType == Target.Type.TargetEntity;

            // When the entity's model has a valid local commander, an entity end point that
            // commander cannot read is skipped, so no FX is spawned toward such a target.
            if (presModel.LocalCommanderEntity.IsValid && fxEndPointIsAnEntity)
            {
                if (fxEndPointIsAnEntity && !endPoint.Entity.CanBeReadBy(localCommander))
                {
                    return;
                }
            }

            // Unassigned has no case below and reaches the default branch, which throws
            // ArgumentOutOfRangeException.
            DebugAssert.Debug.Assert(fxBinding.TeamColoringMethod != FxTeamColoringMethod.Unassigned, $"Tried to spawn a bound FX that didn't have a team coloring method: {fxBinding.Prefab.Manifest.Id}");

            switch (fxBinding.TeamColoringMethod)
            {
                case FxTeamColoringMethod.UnassignedTeamColorDefaultToGreyTeam:
                    mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                        TeamColorConstants.AssignGreyTeamColorForMissingTeamColor,
                        extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                    return;
                case FxTeamColoringMethod.StrictlyEnemyTeam:
                    // Enemy color is assigned first; if the end point entity has a writable
                    // ActiveFXColor, the binding is passed again with that component as its color
                    // source.
                    mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, TeamColorConstants.AssignEnemyTeamColor, extraScale,
                        extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);

                    // It could be a live fx target
                    if (endPoint.TryGetEntityWriteableAttribute(PresAttributes.ActiveFXColor,
                        out FXColorComponent componentTint))
                    {
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, componentTint, extraScale,
                            extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                    }

                    return;
                // Same two steps as the enemy case, with the neutral color as the first
                // assignment.
                case FxTeamColoringMethod.StrictlyNeutralTeam:
                    {
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, TeamColorConstants.AssignNeutralTeamColor,
                            extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);

                        // It could be a live fx target
                        if (endPoint.TryGetEntityWriteableAttribute(PresAttributes.ActiveFXColor,
                            out FXColorComponent neutralComponentTint))
                        {
                            mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, neutralComponentTint, extraScale,
                                extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                        }
                        return;
                    }

                // Colors follow the spawner's relation to the local commander: an unreadable
                // spawner gets enemy color, a readable one tries allied first, then enemy if it is
                // hostile to the local team, and neutral otherwise.
                case FxTeamColoringMethod.SpawnerAllyEnemyNeutral:
                    // Use the color of the spawner as their team color
                    if (!forEntity.CanBeReadBy(localCommander))
                    {
                        // Bind with the "non-local" teamcolor
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                            TeamColorConstants.AssignEnemyTeamColor, extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                        return;
                    }

                    // The allied attempt is made only for a valid entity; an invalid entity or a
                    // successful allied assignment ends the case here.
                    if (!forEntity.IsValid || mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                        TeamColorConstants.AssignAlliedTeamColor, extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook))
                    {
                        return;
                    }

                    if (!forEntity.IsValid || forEntity.IsEnemyOfTeam(localCommander.GetTeamId()))
                    {
                        // Bind with the "non-local" teamcolor
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                            TeamColorConstants.AssignEnemyTeamColor, extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                        return;
                    }

                    // Just default to grey
                    mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, TeamColorConstants.AssignNeutralTeamColor,
                        extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                    break;
                // Same shape as the previous case but with the attempts reordered: enemy first,
                // then neutral if the spawner is neutral to the local team, and allied as the last
                // fallback.
                case FxTeamColoringMethod.SpawnerAllyEnemyNeutralMovementRules:
                    // Use the color of the spawner as their team color
                    if (!forEntity.CanBeReadBy(localCommander))
                    {
                        // Bind with the "non-local" teamcolor
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                            TeamColorConstants.AssignEnemyTeamColor, extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                        return;
                    }

                    if (!forEntity.IsValid || mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                        TeamColorConstants.AssignEnemyTeamColor, extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook))
                    {
                        return;
                    }

                    if (!forEntity.IsValid || forEntity.IsNeutralToTeam(localCommander.GetTeamId()))
                    {
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                            TeamColorConstants.AssignNeutralTeamColor, extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                        return;
                    }

                    mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, TeamColorConstants.AssignAlliedTeamColor,
                        extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryDespawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding)
        {
            // Only FX created for this particular binding are destroyed; entities without a clump
            // are ignored.
            if (!forEntity.TryGetReadableAttribute(PresAttributes.AttachedFXClump, out FXHostComponent fxClump))
            {
                return;
            }

            fxClump.DestroyBoundFXHostedInClump(fxBinding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyAndCleanUpHostedFX(FXHostComponent fromHost, FXHostPayload hostedFXPayload)
        {
            // The payload is removed from the host's cache before its FX object goes back to the
            // pool, so the cache stops referring to it before the object can be reused.
            fromHost.RemoveBindingFromCachedPayload(hostedFXPayload);
            ObjectPool.Release(hostedFXPayload.HostedFX);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyAndCleanUpHostedFX(Entity<Pres> hostEntity)
        {
            // Invalid hosts are ignored, and valid hosts without a clump are a no-op.
            if (!hostEntity.IsValid)
            {
                return;
            }

            if (hostEntity.TryGetReadableAttribute(PresAttributes.AttachedFXClump,
                out FXHostComponent presHostCleanUpComponent))
            {
                presHostCleanUpComponent.DestroyBoundFXHostedInClump();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetPresEntityBoundingCircleFXScalar(Entity<Pres> entity)
        {
            // The bounding circle radius becomes the FX scale, e.g. radius 3 scales FX by 3;
            // entities without a bounding circle get 1.
            return entity.HasAttribute(CommonAttributes.BoundingCircle) ? entity.GetReadableAttribute(CommonAttributes.BoundingCircle).Radius : 1f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Spawn(GameObject prefab, string poolLabel, Entity<Pres> entity, FXBaseComponent fxComponent)
        {
            // The host component is created on demand and takes the binding's prefab asset as its
            // blueprint before the FX is created.
            FXHostComponent fxHost = FXHostComponent.GetOrAddTo(entity);
            Transform hostTransform = entity.CarbonTransform.UnityTransform;
            fxHost.BlueprintAsset = fxComponent.Binding.PrefabAssetDescriptor;
            // Local offsets are converted to world space through the host transform: position via
            // TransformPoint, rotation by composing the host rotation with the local rotation
            // offset. A null prefab passes a null FXElement.
            mFXSpawner.CreateSpawnedFX(fxHost, fxComponent, prefab?.GetComponent<FXElement>(), fxComponent.Binding, hostTransform,
                hostTransform.TransformPoint(fxComponent.LocalPositionOffset), hostTransform.rotation * fxComponent.LocalRotationOffset);
            // Only FX that produced a GameObject are tracked; the callback queues the component
            // for removal on the next Tick instead of editing mBoundFX directly.
            if (fxComponent.FXGameObject != null)
            {
                mBoundFX[fxComponent] = entity;
                fxComponent.FXGameObject.GetComponent<FXElement>().AddSpawnedCallback(despawnedFX => mDespawnedBoundFX.Add(fxComponent));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Tick()
        {
            // Drains the queue filled by the element callbacks; removing a component that Visit
            // already culled leaves the dictionary unchanged.
            foreach (FXBaseComponent fxComponent in mDespawnedBoundFX)
            {
                mBoundFX.Remove(fxComponent);
            }
            mDespawnedBoundFX.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Visit(Func<Entity<Pres>, FXBaseComponent, bool> despawnVisitor)
        {
            // Iterating a snapshot lets entries be removed inside the loop; the visitor returns
            // true for each host and FX pair that should be destroyed, which also drops it from
            // the map.
            foreach (var boundFX in mBoundFX.ToArray())
            {
                if (despawnVisitor(boundFX.Value, boundFX.Key))
                {
                    mFXSpawner.DestroyAndCleanUpSpawnedFX(boundFX.Value.GetComponent<FXHostComponent>(), boundFX.Key);
                    mBoundFX.Remove(boundFX.Key);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXElement Spawn(Entity<Pres> entity, EntityBlueprint entityBlueprint)
        {
            // An entity that already has an FXViewComponent, as added by AddPersistentFX, gets its
            // existing instance back without spawning.
            if (entity.TryGetComponent(out FXViewComponent fxView))
            {
                return fxView.Instance;
            }

            FXElement instance = null;
            // Only the first FXViewAttributes element of the blueprint is used.
            if (entityBlueprint.Elements.OfType<FXViewAttributes>().FirstOrDefault() is FXViewAttributes attributes)
            {
                foreach (var effect in attributes.StartingUpEffects)
                {
                    // Each starting effect is spawned at the entity's position and rotation, but
                    // only the last non-null instance is returned; the ?? keeps an earlier result
                    // when a later spawn yields null. Returns null when nothing spawns.
                    instance = mFXSpawner.Spawn(effect.Value.PrefabAssetDescriptor, entity.GetPosition(), entity.CarbonTransform.UnityTransform.rotation) ?? instance;
                }
            }
            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPersistentFX(Entity<Pres> entity, FXElement instance)
        {
            // worldPositionStays true keeps the FX at its world pose while parenting it; the
            // FXViewComponent makes later Spawn calls for this entity return this instance.
            instance.transform.SetParent(entity.CarbonTransform.UnityTransform, true);
            entity.AddComponent(FXViewComponent.Reserve(instance));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStartLifespanFX(Entity<Pres> entity, FXElement instance, string blueprintIdentifier, EntityId entityId, StartLifespanAttributes attributes)
        {
            // Only the lifespan from the attributes is applied; the remaining arguments are not
            // read.
            instance.Lifetime = attributes.Lifespan;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXElement SpawnFX(StreamableAssetDescriptor fxAssetKey)
        {
            // Spawned at the origin with no rotation, so the caller has to place it.
            return mFXSpawner.Spawn(fxAssetKey, Vector3.zero, Quaternion.identity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DespawnFX(EntitySystem<Pres> entitySystem, FXElement fxElement)
        {
            // After the element is despawned, a process dispatched over the entity system destroys
            // every entity whose FXComponent points at that same element.
            mFXSpawner.Despawn(fxElement);
            entitySystem.DispatchProcess(entity =>
            {
                if (entity.TryGetComponent(out FXComponent fxComponent) && fxComponent.Element == fxElement)
                {
                    entitySystem.DestroyEntity(entity);
                }
            });
        }

        /// <summary>
        /// Null until IUse&lt;CarbonFXSpawner&gt;.Bind runs and again after Unbind.
        /// </summary>
        public CarbonFXSpawner VfxSpawner
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mFXSpawner;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CarbonFXSpawner>.Bind(CarbonFXSpawner service) => mFXSpawner = service;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CarbonFXSpawner>.Unbind(CarbonFXSpawner service) => mFXSpawner = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ITeamColors>.Bind(ITeamColors service) => mTeamColors = service;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ITeamColors>.Unbind(ITeamColors service) => mTeamColors = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<LocalCommanderService>.Bind(LocalCommanderService service) => mLocalCommanderService = service;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<LocalCommanderService>.Unbind(LocalCommanderService service) => mLocalCommanderService = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FXSpawnerService() => sTransformScratch = new Collection<Transform>();
    }
}
