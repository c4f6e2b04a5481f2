/*
 * Spawns FX prefabs and ties each instance to a presentation entity that stands for it. A bound-FX
 * request first scans the entity's host component for a payload with an equal binding, and spawns
 * and hosts a new instance only when none matches. A hosted instance is recorded twice: in a
 * payload that keeps its spawn settings, and in the host's SpawnedFX map from that payload to the
 * instance. The instance also registers the host's despawn delegate. CreateFXEntity links the
 * instance and its entity both ways, and ClearPayload works through that entity.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed partial class CarbonFXSpawner
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CarbonFXSpawner(SpawnPoolManager fxPrefabPool)
        {
            // Assigned before Setup runs, so the field is already set while the pool is being set
            // up.
            mFxDespawnedCallback = OnFXDespawned;
            Setup(fxPrefabPool);
        }

        /// <summary>
        /// Hosts the bound FX on the entity, coloured for its team, unless the entity hosts it already.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TrySpawnOrAssignBoundFX(Entity<Pres> forEntity, BoundFXAttribute binding, Target<Pres> endPoint, FxAssignTeamColor teamColoring,
            float extraScale, Color extraTint, Vector3 additionalOffset, Quaternion additionalRotation, int boneIndexToBind, bool ignoreStealthVisibility, AssetContextHook assetContextHook)
        {
            // GetOrAddTo gives the entity a host component on its first bound FX, so the scan
            // below also works for an entity that hosts nothing yet.
            foreach (FXHostPayload hostedFX in FXHostComponent.GetOrAddTo(forEntity).HostedFX)
            {
                if (binding.Equals(hostedFX.FxBinding))
                {
                    // A matching binding counts as success, and nothing is respawned, so the
                    // scale, tint and offsets of this call are ignored.
                    return true;
                }
            }

            // Colors multiply component by component: a white extraTint (1,1,1,1) times the allied
            // colour (0.2,0.5,1,1) gives (0.2,0.5,1,1). The result is false only when the returned
            // entity is not valid.
            return SpawnAndHostFXPrefab(forEntity, binding, true, endPoint, extraScale, extraTint * teamColoring.TeamColor,
                additionalOffset, additionalRotation, boneIndexToBind, assetContextHook, ignoreStealthVisibility).IsValid;
        }

        /// <summary>
        /// Despawns the FX the payload holds, with its FX entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearPayload(FXHostPayload hostedFXPayload)
        {
            // Only the FX entity is destroyed here; the payload is not removed from its host in
            // this method.
            mEntitySystem.DestroyEntity(hostedFXPayload.HostedFX);
        }

        // The binding's FX on the host's transform, held by the host under a payload that records how it was spawned.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddSpawnedFX(FXHostComponent fxHost, BoundFXAttribute binding, bool bindImmediately, Target<Pres> endPoint, FXSpawnOptions spawnOptions)
        {
            Transform hostTransform = fxHost.Entity.CarbonTransform.UnityTransform;
            FXElement spawnedFX = SpawnOffsetToTransform(binding.PrefabAssetDescriptor, LoadFXElementForDescriptor(binding.PrefabAssetDescriptor), hostTransform, spawnOptions);
            // A failed spawn leaves no trace: no payload, no FX entity and no map entry.
            if (spawnedFX == null)
            {
                return;
            }

            if (bindImmediately)
            {
                // Passing true keeps the world pose it was spawned at. Without bindImmediately the
                // instance stays unparented at that pose.
                spawnedFX.transform.SetParent(hostTransform, true);
            }

            // The payload's bone index comes from the binding.
            FXHostPayload payload = fxHost.AddPayload(CreateFXEntity(mEntitySystem, spawnedFX), binding.BoneIndex, spawnOptions.AssetContextHook);
            payload.FxBinding = binding;
            payload.EndPoint = endPoint;
            payload.ExtraScale = spawnOptions.Scale;
            payload.ExtraTint = spawnOptions.TintOverride;
            payload.AdditionalOffset = spawnOptions.PositionOverride;
            payload.AdditionalRotation = spawnOptions.RotationOverride;
            payload.IgnoreStealthVisibility = spawnOptions.IsStealthed;
            // This keys the host's map by payload, which lets the host find the instance again
            // from a payload.
            fxHost.SpawnedFX[payload] = spawnedFX;
            spawnedFX.AddSpawnedCallback(fxHost.OnHostedFXDespawnedDelegate);
        }

        // The FX element at the position, bound to the transform, with its FX entity.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FXElement SpawnFXElement(StreamableAssetDescriptor assetDescriptor, FXElement element, EntitySystem<Pres> entitySystem, BoundFXAttribute binding,
            Transform transformToBind, Vector3 position, Quaternion rotation)
        {
            FXElement spawnedFX = Spawn(assetDescriptor, element, position, rotation, mRuntimeDefaultOptions);
            if (spawnedFX == null)
            {
                return null;
            }

            spawnedFX.transform.SetParent(transformToBind, true);
            // The new entity is not returned, but it stays reachable through spawnedFX.Host.
            CreateFXEntity(entitySystem, spawnedFX);
            return spawnedFX;
        }

        // The entity an FX instance stands for: destroying it despawns the instance, and despawning the instance
        // destroys it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Entity<Pres> CreateFXEntity(EntitySystem<Pres> entitySystem, FXElement spawnedFX)
        {
            Entity<Pres> fxEntity = entitySystem.CreateEntity(FXViewComponent.Reserve(spawnedFX));
            // The link is two-way: Host on the element, and FXOwner on an FXHosted component. An
            // existing FXHosted is reused, so a pooled instance that is spawned again keeps a
            // single one.
            spawnedFX.Host = fxEntity;
            (spawnedFX.GetComponent<FXHosted>() ?? spawnedFX.gameObject.AddComponent<FXHosted>()).FXOwner = fxEntity;
            return fxEntity;
        }
    }
}
