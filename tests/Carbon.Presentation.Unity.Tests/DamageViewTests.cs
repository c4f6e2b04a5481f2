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
            var health = new HealthComponent { Health = 100f, MaxHealth = 100f };
            tank.SetWriteReadableAttribute(ModelAttributes.Health, health);

            void Damage(float delta)
            {
                var ev = new AttributeAppliedEvent { SimEntity = simTank };
                ev.AdjustedAttributeChangedEvent.Delta = delta;
                Bootstrap.SimToPresEventSystem.PostEvent<TransactionAppliedEvent>(ev);
                RunFrame();
                health.Health += delta;
            }

            Damage(-30f);
            Assert.False(tank.HasComponent<FXHostComponent>());

            Damage(-30f);
            var attributes = mScene.GameAttributes;
            var fxHost = tank.GetComponent<FXHostComponent>();
            Assert.Equal(new[] { attributes.DamageViewLowSmokeColorFXBindings, attributes.DamageViewHighSmokeColorFXBindings }, fxHost.HostedFX.Select(payload => payload.FxBinding));
            Assert.Equal(2, SceneTransform(tank).GetComponentsInChildren<Carbon.Core.Unity.FXElement>().Length);
            Assert.Equal(new[] { HexAudioEvents.EntityDamaged }, Get<AudioService>().OneShots.Select(oneShot => oneShot.Key));

            Damage(-10f);
            Assert.Equal(2, fxHost.HostedFX.Count);
            Damage(-10f);
            Assert.Equal(5, fxHost.HostedFX.Count);
            Assert.Equal(HexAudioEvents.EntityFireStart, Get<AudioService>().OneShots.Last().Key);
        }
    }
}
