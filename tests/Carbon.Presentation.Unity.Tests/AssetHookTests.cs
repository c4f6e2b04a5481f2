using System.Collections.Generic;
using Carbon.Attributes;
using Carbon.Core.Services;
using Carbon.Presentation.Unity.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class AssetHookTests : PresentationTest
    {
        private sealed class GlowLight : AssetComponentAttribute
        {
        }

        private sealed class GlowLightHandler : AssetComponentHandler<GlowLight, GlowLightHandler.Light>
        {
            public sealed class Light : AssetComponentInstanceData<Light>
            {
            }

            public readonly List<(GameObject Root, GlowLight Attribute, Transform Transform)> Initialized = new List<(GameObject, GlowLight, Transform)>();

            public int Instances
            {
                get { return mGameObjectDataMap.Count; }
            }

            protected override void InitializeInstanceData(Light light, GameObject rootGameObject, GlowLight componentAttribute)
            {
                Initialized.Add((rootGameObject, light.Attribute, light.Transform));
            }
        }

        [Fact]
        public void AHandlerForAComponentOfAnAssetGetsTheDataOfEachSpawnedInstance()
        {
            RunFrame();
            var database = Get<AttributeDatabase>();
            var light = new GlowLight { HierarchyPath = "Core" };
            database.Add("Assets/Glow", new AssetAttribute { Asset = mScene.GlowFX, Components = new Reference<AssetComponentAttribute>[] { light } });
            var hooks = Get<AssetHookService>();
            ((IUse<IAttributeDatabase>)hooks).Unbind(database);
            ((IUse<IAttributeDatabase>)hooks).Bind(database);
            var handler = new GlowLightHandler();
            ((IUse<AssetHookService>)handler).Bind(hooks);

            var fx = Get<CarbonFXSpawner>().Spawn(mScene.GlowFX, Vector3.zero, Quaternion.identity);
            Get<CarbonFXSpawner>().Spawn(mScene.SparkFX, Vector3.zero, Quaternion.identity);
            var initialized = Assert.Single(handler.Initialized);
            Assert.Same(fx.gameObject, initialized.Root);
            Assert.Same(light, initialized.Attribute);
            Assert.Same(fx.transform, initialized.Transform);

            Get<CarbonFXSpawner>().Despawn(fx);
            Assert.Equal(1, handler.Instances); // the spark's, which has no glow light

            // A second handler of the same component gets the same data.
            var second = new GlowLightHandler();
            ((IUse<AssetHookService>)second).Bind(hooks);
            Get<CarbonFXSpawner>().Spawn(mScene.GlowFX, Vector3.zero, Quaternion.identity);
            Assert.Same(light, Assert.Single(second.Initialized).Attribute);
            Assert.True(hooks.TryGetAllComponents<GlowLight>(out var components));
            Assert.Equal(1, components.Count);
        }
    }
}
