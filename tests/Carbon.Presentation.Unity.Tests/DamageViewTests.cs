/*
 * Drives damage effects and the FX host through the presentation harness. A tank with
 * DamageViewAttributes gets damage events posted from simulation to presentation. The tests expect
 * smoke and then fire, each with its audio one-shot. The FX spawner service binds, despawns,
 * rebinds and cleans up FX held in the tank's FXHostComponent. The host component is pooled, so a
 * reserved host must come back empty.
 */
using System.Linq;
using Carbon.Audio.Unity;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class DamageViewTests : PresentationTest
    {
        [Fact]
        public void DamagePastTheThresholdStartsSmokeAndFurtherDamageFire()
        {
            RunFrame();
            var tank = Spawn(out var simTank, new DamageViewAttributes());
            // Health starts full, and the same object is kept so Damage can lower it in place.
            var health = new HealthComponent { Health = 100f, MaxHealth = 100f };
            tank.SetWriteReadableAttribute(ModelAttributes.Health, health);

            // The event is posted and a frame runs before health is lowered. The view therefore
            // sees each delta while health still holds its earlier value: 100, 70, 40 and then 30.
            void Damage(float delta)
            {
                var ev = new AttributeAppliedEvent { SimEntity = simTank };
                ev.AdjustedAttributeChangedEvent.Delta = delta;
                Bootstrap.SimToPresEventSystem.PostEvent<TransactionAppliedEvent>(ev);
                RunFrame();
                health.Health += delta;
            }

            Damage(-30f);
            // The first hit, seen at health 100, creates no FX host at all.
            Assert.False(tank.HasComponent<FXHostComponent>());

            Damage(-30f);
            var attributes = mScene.GameAttributes;
            var fxHost = tank.GetComponent<FXHostComponent>();
            // The second hit, seen at health 70, hosts the low and the high smoke bindings in that
            // order. It also places two FXElements under the tank's scene transform.
            Assert.Equal(new[] { attributes.DamageViewLowSmokeColorFXBindings, attributes.DamageViewHighSmokeColorFXBindings }, fxHost.HostedFX.Select(payload => payload.FxBinding));
            Assert.Equal(2, SceneTransform(tank).GetComponentsInChildren<Carbon.Core.Unity.FXElement>().Length);
            // Across both hits exactly one one-shot, EntityDamaged, is expected.
            Assert.Equal(new[] { HexAudioEvents.EntityDamaged }, Get<AudioService>().OneShots.Select(oneShot => oneShot.Key));

            Damage(-10f);
            Assert.Equal(2, fxHost.HostedFX.Count);
            Damage(-10f);
            // The third hit, at health 40, leaves two hosted FX. The fourth, at 30, raises the
            // count to five and ends on the fire-start one-shot.
            Assert.Equal(5, fxHost.HostedFX.Count);
            Assert.Equal(HexAudioEvents.EntityFireStart, Get<AudioService>().OneShots.Last().Key);
        }

        [Fact]
        public void ABoundFXDespawnedCleanedUpOrAtTheEndOfItsLifetimeLeavesItsHostAndCanBeBoundAgain()
        {
            RunFrame();
            var tank = Spawn(out _, new DamageViewAttributes());
            var fxSpawner = Get<IFXSpawnerService>();
            var smoke = mScene.GameAttributes.DamageViewLowSmokeColorFXBindings;
            fxSpawner.TrySpawnBoundFX(tank, smoke);
            var fxHost = tank.GetComponent<FXHostComponent>();

            // Each of three routes must empty the host and leave the binding free to spawn again:
            // despawning the binding, cleaning up the host, and letting the FX outlive its
            // lifetime.
            fxSpawner.TryDespawnBoundFX(tank, smoke);
            Assert.Empty(fxHost.HostedFX);
            fxSpawner.TrySpawnBoundFX(tank, smoke);
            fxSpawner.DestroyAndCleanUpHostedFX(tank);
            Assert.Empty(fxHost.HostedFX);
            fxSpawner.TrySpawnBoundFX(tank, smoke);
            // A lifetime of one frame means two frames are enough for the host to drop the FX.
            Assert.Single(fxHost.HostedFX).HostedFX.GetComponent<FXViewComponent>().Instance.Lifetime = kFrameTime;
            RunFrames(2);
            Assert.Empty(fxHost.HostedFX);
        }

        [Fact]
        public void AnFXHostGivenBackToItsPoolAndReservedAgainHoldsNothingOfItsLastEntity()
        {
            RunFrame();
            var fxSpawner = Get<IFXSpawnerService>();
            var first = Spawn(out _, new DamageViewAttributes());
            fxSpawner.TrySpawnBoundFX(first, mScene.GameAttributes.DamageViewLowSmokeColorFXBindings);
            var fxHost = first.GetComponent<FXHostComponent>();
            var fx = Assert.Single(fxHost.HostedFX).HostedFX;
            // The dirty flag is set so the test can see it cleared once the host is reused.
            fxHost.TeamColorDirty = true;
            Delete(first);

            // The entity spawned after the delete is expected to receive the very same pooled
            // host. Both FX lists must be empty, the flag cleared, and the old FX object no longer
            // alive.
            Assert.Same(fxHost, FXHostComponent.GetOrAddTo(Spawn(out _)));
            Assert.Empty(fxHost.HostedFX);
            Assert.Empty(fxHost.SpawnedFX);
            Assert.False(fxHost.TeamColorDirty);
            Assert.False(fx.IsAlive);
        }

        [Fact]
        public void ABoundFXAskedToIgnoreStealthVisibilityIsHostedSoAndRebound()
        {
            RunFrame();
            var tank = Spawn(out _, new DamageViewAttributes());
            var fxSpawner = Get<IFXSpawnerService>();
            // The options come from CarbonFXSpawner with ignoreStealthVisibility set. The flag
            // must be recorded on the payload and survive a rebind.
            fxSpawner.TrySpawnBoundFX(tank, mScene.GameAttributes.DamageViewLowSmokeColorFXBindings, Get<CarbonFXSpawner>().GetFXSpawnOptions(ignoreStealthVisibility: true));
            var fxHost = tank.GetComponent<FXHostComponent>();
            Assert.True(Assert.Single(fxHost.HostedFX).IgnoreStealthVisibility);

            fxSpawner.RebindFX(tank);
            Assert.True(Assert.Single(fxHost.HostedFX).IgnoreStealthVisibility);
        }

        [Fact]
        public void RebindingRespawnsTheBoundFXOnTheirHost()
        {
            RunFrame();
            var tank = Spawn(out _, new DamageViewAttributes());
            var fxSpawner = Get<IFXSpawnerService>();
            fxSpawner.TrySpawnBoundFX(tank, mScene.GameAttributes.DamageViewLowSmokeColorFXBindings);
            var fxHost = tank.GetComponent<FXHostComponent>();
            var oldFX = Assert.Single(fxHost.HostedFX).HostedFX;

            // Rebinding destroys the old FX and hosts a single new payload. The new payload
            // carries a Corpse lifespan.
            fxSpawner.RebindFX(tank);
            Assert.False(oldFX.IsAlive);
            var payload = Assert.Single(fxHost.HostedFX);
            Assert.Equal(FXLifespan.Corpse, payload.HostedFX.GetComponent<FXLifespanComponent>().Lifespan);
        }
    }
}
