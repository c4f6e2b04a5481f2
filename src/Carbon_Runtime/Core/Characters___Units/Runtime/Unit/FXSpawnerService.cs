using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Graphs;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Simulation.Data;
using Carbon.Simulation;
using Carbon.Simulation.Modules.AttributeIntercepts;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class FXSpawnerService : IFXSpawnerService, IUse<LocalCommanderService>, IUse<ITeamColors>
    {
        private CarbonFXSpawner mFXSpawner;
        private ITeamColors mTeamColors;
        private LocalCommanderService mLocalCommanderService;

        private static readonly List<FXElementTransformBinding> sScratchFXSpawnList = new List<FXElementTransformBinding>(10);
        private static readonly Collection<Transform> sTransformScratch;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RebindFX(Entity<Pres> presEntity)
        {
            DebugAssert.Debug.Assert(presEntity.CanReadAttribute(PresAttributes.TeamColorFXHost));

            var boundFX = presEntity.GetReadableAttribute(PresAttributes.BoundFX);

            sScratchFXSpawnList.Clear();

            // Make sure primary attributes are rebound first, since everything depends on their lifespan.
            foreach (var binding in boundFX.Elements)
            {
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

            foreach (var fxBinding in sScratchFXSpawnList)
            {
                if (TryRebindSingleFX(presEntity, fxBinding))
                {
                    // Mark these so they can be culled when the corpse exists
                    FXLifespanComponent.SetFXPresentationLifespan(fxBinding.HostedFX, FXLifespan.Corpse);
                }
            }
            
            presEntity.GetWriteableAttribute(PresAttributes.TeamColorFXHost).TeamColorDirty = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryRebindSingleFX(Entity<Pres> fxHostEntity, FXHostPayload hostedFXPayload)
        {
            var fxBinding = hostedFXPayload.FxBinding;
            var endTarget = hostedFXPayload.EndPoint.ResolveTargetPosition();

            TrySpawnBoundFX(fxHostEntity, fxBinding, endTarget, hostedFXPayload.ExtraScale, hostedFXPayload.ExtraTint,
                hostedFXPayload.AdditionalOffset, hostedFXPayload.AdditionalRotation, hostedFXPayload.BoneIndexToFollow, hostedFXPayload.IgnoreStealthVisibility, hostedFXPayload.AssetContextHook);

            // Invalidate the old payload the host would have had.
            mFXSpawner.ClearPayload(hostedFXPayload);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnbindFX(Entity<Pres> presEntity)
        {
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
            var presModel = forEntity.ComponentOfType<CharacterDataView>();

            TrySpawnBoundFX(forEntity, fxBinding, forEntity.GetPosition() + presModel.FXJoints[fxBinding.AnchorFx].Offset,
                1f, Color.white, Vector3.zero, Quaternion.identity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, FXSpawnOptions spawnOptions)
        {
            if (spawnOptions.OverrideEndPoint != null && spawnOptions.OverrideEndPoint.HasValue)
            {
                TrySpawnBoundFX(forEntity, fxBinding, spawnOptions.OverrideEndPoint, spawnOptions.ExtraScale,Color.white, Vector3.zero, Quaternion.identity, spawnOptions.BoneIndexOverride, spawnOptions.IgnoreStealthVisibility, spawnOptions.AssetContextHook);
                return;
            }

            var presModel = forEntity.ComponentOfType<CharacterDataView>();
            TrySpawnBoundFX(forEntity, fxBinding, forEntity.GetPosition() + presModel.FXJoints[fxBinding.AnchorFx].Offset, spawnOptions.ExtraScale,
                Color.white, Vector3.zero, Quaternion.identity, spawnOptions.BoneIndexOverride, spawnOptions.IgnoreStealthVisibility, spawnOptions.AssetContextHook);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, Target<Pres> endPoint, FXSpawnOptions spawnOptions)
        {
            TrySpawnBoundFX(forEntity, fxBinding, endPoint, spawnOptions.ExtraScale, Color.white, Vector3.zero,
                Quaternion.identity, spawnOptions.BoneIndexOverride, spawnOptions.IgnoreStealthVisibility, spawnOptions.AssetContextHook);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TrySpawnBoundFX(Entity<Pres> forEntity, BoundFXAttribute fxBinding, Target<Pres> endPoint,
            float extraScale, Color extraTint, Vector3 additionalOffset, Quaternion additionalRotation,
            int boneIndexToBind = 0, bool ignoreStealthVisibility = false, AssetContextHook assetContextHook = null)
        {
            var localCommander = mLocalCommanderService.LocalCommanderEntity;
            var presModel = forEntity.ComponentOfType<PresModel>();

            if (!endPoint.HasValue || !endPoint.Entity.IsAlive)
            {
                return;
            }

            var fxEndPointIsAnEntity = endPoint.TargetType == Target.Type.TargetEntity;

            if (presModel.LocalCommanderEntity.IsValid && fxEndPointIsAnEntity)
            {
                if (fxEndPointIsAnEntity && !endPoint.Entity.CanBeReadBy(localCommander))
                {
                    return;
                }
            }

            DebugAssert.Debug.Assert(fxBinding.TeamColoringMethod != FxTeamColoringMethod.Unassigned, $"Tried to spawn a bound FX that didn't have a team coloring method: {fxBinding.Prefab.Manifest.Id}");

            switch (fxBinding.TeamColoringMethod)
            {
                case FxTeamColoringMethod.UnassignedTeamColorDefaultToGreyTeam:
                    mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                        TeamColorConstants.AssignTeamColorAssuagedToGreyteamForMissingTeamColor,
                        extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                    return;
                case FxTeamColoringMethod.StrictlyEnemyTeam:
                    FxAssignTeamColor teamColoring = TeamColorConstants.AssignEnemyTeamColor;

                    mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, teamColoring, extraScale,
                        extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);

                    // It could be a live fx target
                    if (endPoint.TryGetEntityWriteableAttribute(PresAttributes.ActiveFXColor,
                        out FXColorComponent componentTint))
                    {
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, componentTint, extraScale,
                            extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                    }

                    return;
                case FxTeamColoringMethod.StrictlyNeutralTeam:
                    {
                        FxAssignTeamColor neutralTeamColoring = TeamColorConstants.AssignNeutralTeamColor;
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, neutralTeamColoring,
                            extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);

                        // It could be a live fx target
                        if (endPoint.TryGetEntityWriteableAttribute(PresAttributes.ActiveFXColor,
                            out FXColorComponent neutralToolcolor))
                        {
                            mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint, neutralToolcolor, extraScale,
                                extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                        }
                        return;
                    }

                case FxTeamColoringMethod.SpawnerAllyEnemyNeutral:
                    // Use the color of the spawner as their team color
                    if (!forEntity.CanBeReadBy(localCommander))
                    {
                        // Bind with the "non-local" teamcolor
                        mFXSpawner.TrySpawnOrAssignBoundFX(forEntity, fxBinding, endPoint,
                            TeamColorConstants.AssignEnemyTeamColor, extraScale, extraTint, additionalOffset, additionalRotation, boneIndexToBind, ignoreStealthVisibility, assetContextHook);
                        return;
                    }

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

                    if (!forEntity.IsValid || endPoint.Entity.IsNeutralToTeam(localCommander.GetTeamId()))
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
            if (!forEntity.TryGetReadableAttribute(PresAttributes.AttachedFXClump, out FXHostComponent fxClump))
            {
                return;
            }

            fxClump.DestroyBoundFXHostedInClump(fxBinding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyAndCleanUpHostedFX(FXHostComponent fromHost, FXHostPayload hostedFXPayload)
        {
            fromHost.RemoveBindingFromCachedPayload(hostedFXPayload);
            ObjectPool.Release(hostedFXPayload.HostedFX);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyAndCleanUpHostedFX(Entity<Pres> hostEntity)
        {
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
            return entity.HasAttribute(CommonAttributes.BoundingCircle) ? entity.GetReadableAttribute(CommonAttributes.BoundingCircle).Radius : 1f;
        }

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
