using System;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Pooling;
using Carbon.Core.Unity;
using Carbon.Simulation;
using System.Runtime.CompilerServices;
using Pres = Carbon.Presentation.Unity.Pres;

namespace Carbon.Presentation.Unity
{
    public sealed class FXHostComponent : PooledComponentBase<Pres, FXHostComponent>
    {
        public readonly Collection<FXHostPayload> HostedFX;
        private readonly Collection<FXHostPayload> DespawnedHostedFX;
        private readonly Collection<Entity<Pres>> DespawnedFXEntities;
        public readonly Action<FXElement> OnHostedFXDespawnedDelegate;

        private const int kNumExpectedHostedFX = 20;

        public int DespawnedHostedFXCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => DespawnedHostedFX.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXHostPayload AddPayload(Entity<Pres> spawnedFX, int boneIndexToBind, AssetContextHook assetContextHook)
        {
            var payload = FXHostPayload.Reserve(spawnedFX, boneIndexToBind, assetContextHook);
            HostedFX.Add(payload);
            return payload;
        }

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

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            ClearDespawnedFxEntities(EntitySystem);
            ClearDespawnedHostedFx(EntitySystem);
        }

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
