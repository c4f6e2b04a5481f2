/*
 * A pooled component listing the FX an entity hosts as FXHostPayload entries, with queues for the
 * despawned ones. When a hosted FX element despawns, OnHostedFXDespawnedDelegate finds its payload
 * and RemovePayload queues the payload's entity. FXProcessor's cleanup pass later destroys the
 * queued entities. On release the queues are flushed first and then every hosted payload is
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Pooling;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using System.Runtime.CompilerServices;
using Pres = Carbon.Presentation.Pres;

namespace Carbon.Presentation.Unity
{
    public sealed class FXHostComponent : PooledComponentBase<Pres, FXHostComponent>
    {
        /// <summary>
        /// Each list starts with room for kNumExpectedHostedFX (20) items.
        /// </summary>
        public readonly Collection<FXHostPayload> HostedFX = new Collection<FXHostPayload>(kNumExpectedHostedFX);
        private readonly Collection<FXHostPayload> DespawnedHostedFX = new Collection<FXHostPayload>(kNumExpectedHostedFX);
        private readonly Collection<Entity<Pres>> DespawnedFXEntities = new Collection<Entity<Pres>>(kNumExpectedHostedFX);
        /// <summary>
        /// Created once in the constructor, so handing it out costs no allocation and the same
        /// instance can later be removed by equality.
        /// </summary>
        public readonly Action<FXElement> OnHostedFXDespawnedDelegate;
        public readonly Dictionary<object, FXElement> SpawnedFX = new Dictionary<object, FXElement>();
        public StreamableAssetDescriptor BlueprintAsset;
        public bool TeamColorDirty;
        public readonly Collection<FXHostPayload> PhysicalFXs = new Collection<FXHostPayload>();

        private const int kNumExpectedHostedFX = 20;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private FXHostComponent()
        {
            OnHostedFXDespawnedDelegate = OnHostedFXDespawned;
        }

        /// <summary>
        /// A lazy LINQ projection of HostedFX that pairs each payload with its FxBinding. It is
        /// evaluated anew on each enumeration.
        /// </summary>
        public IEnumerable<KeyValuePair<BoundFXAttribute, FXHostPayload>> Elements
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => HostedFX.Select(payload => new KeyValuePair<BoundFXAttribute, FXHostPayload>(payload.FxBinding, payload));
        }

        // The entity's FX host, which it reads as the clump of its attached FX; made when first asked for.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXHostComponent GetOrAddTo(Entity<Pres> entity)
        {
            if (!entity.TryGetComponent(out FXHostComponent fxHost))
            {
                fxHost = Reserve();
                entity.AddComponent(fxHost);
                entity.SetWriteReadableAttribute(PresAttributes.AttachedFXClump, fxHost);
            }
            return fxHost;
        }

        // Drops the payloads the host holds for the binding (no binding: all of them) and gives back their FX entities, which despawns their FX.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyBoundFXHostedInClump(BoundFXAttribute binding = null)
        {
            // A null binding matches every payload. Otherwise a payload matches when
            // binding.Equals returns true for its FxBinding.
            using (HostedFX.GetIterator(out var itr))
            {
                while (itr.HasCurrent)
                {
                    if (binding == null || binding.Equals(itr.Current.FxBinding))
                    {
                        RemoveBindingFromCachedPayload(itr.Current);
                        ObjectPool.Release(itr.Current.HostedFX);
                    }
                    itr.MoveNext();
                }
            }
        }

        /// <summary>
        /// Takes the payload out of HostedFX and removes any SpawnedFX entry keyed by that payload.
        /// Unlike RemovePayload, it queues nothing for destruction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveBindingFromCachedPayload(FXHostPayload fxPayload)
        {
            HostedFX.Remove(fxPayload);
            SpawnedFX.Remove(fxPayload);
        }

        public int DespawnedHostedFXCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => DespawnedHostedFX.Count;
        }

        /// <summary>
        /// Reserves a pooled payload and adds it to HostedFX. The payload is returned so the caller
        /// can fill in its remaining fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXHostPayload AddPayload(Entity<Pres> spawnedFX, int boneIndexToBind, AssetContextHook assetContextHook)
        {
            var payload = FXHostPayload.Reserve(spawnedFX, boneIndexToBind, assetContextHook);
            HostedFX.Add(payload);
            return payload;
        }

        /// <summary>
        /// Takes the payload out of HostedFX and queues its entity for destruction. The entity is
        /// destroyed on the next ClearDespawnedFxEntities, while the payload itself is not released
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemovePayload(FXHostPayload fxPayload)
        {
            HostedFX.Remove(fxPayload);
            DespawnedFXEntities.Add(fxPayload.HostedFX);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearDespawnedHostedFx(EntitySystem<Pres> entitySystem)
        {
            using (DespawnedHostedFX.GetIterator(out var itr))
            {
                while (itr.HasCurrent)
                {
                    entitySystem.ReleaseAndDestroy(itr.Current);
                    itr.MoveNext();
                }
            }

            // The collection is cleared only after the loop ends, so it is never changed while it
            // is being iterated.
            DespawnedHostedFX.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearDespawnedFxEntities(EntitySystem<Pres> entitySystem)
        {
            using (DespawnedFXEntities.GetIterator(out var itr))
            {
                while (itr.HasCurrent)
                {
                    entitySystem.DestroyEntity(itr.Current);
                    itr.MoveNext();
                }
            }

            DespawnedFXEntities.Clear();
        }

        /// <summary>
        /// The despawn queues are flushed before the remaining payloads are dropped. Then the
        /// dictionaries, lists and flags go back to their empty state for the next use from the
        /// pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            ClearDespawnedFxEntities(EntitySystem);
            ClearDespawnedHostedFx(EntitySystem);
            DestroyBoundFXHostedInClump();
            SpawnedFX.Clear();
            PhysicalFXs.Clear();
            BlueprintAsset = null;
            TeamColorDirty = false;
        }

        /// <summary>
        /// Queues the first payload whose HostedFX is the despawned element's Host. The break ends
        /// the search after the first match, so only one payload is removed during iteration. When
        /// nothing matches, nothing changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHostedFXDespawned(FXElement despawnedFX)
        {
            using(HostedFX.GetIterator(out var itr))
            {
                while(itr.HasCurrent)
                {
                    FXHostPayload fxPayload = itr.Current;
                    if (fxPayload.HostedFX == despawnedFX.Host)
                    {
                        RemovePayload(fxPayload);
                        break;
                    }
                    itr.MoveNext();
                }
            }
        }
    }
}
