/*
 * Checks the FX spawner in several areas: limit and pre-spawn policies on the scene's FX pool,
 * bound FX triggered and stopped by sim-to-presentation events, passive FX gated by requirements,
 * FX views over an entity's lifespan, and the laser and missile-trail line renderers. The helpers
 * write into the scene pool's shared spawn properties. A policy set early in a test therefore
 * governs every later spawn in that test. Many results only show after RunFrame, so a refused
 * spawn and the recycling it causes are asserted on separate frames.
 */
using System.Linq;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Core.Unity.Data;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class FXTests : PresentationTest
    {
        /// <summary>
        /// A requirement whose answer is its public Met field. A test can switch a passive FX's
        /// requirements on or off between frames.
        /// </summary>
        private sealed class Toggle : RequirementBase
        {
            public bool Met;

            public override bool IsMet<T>(Entity<T> entity)
            {
                return Met;
            }
        }

        // FX spawn where the camera sees them: the camera takes its place on the first frame.
        public FXTests()
        {
            RunFrame();
        }

        private CarbonFXSpawner Spawner
        {
            get { return Get<CarbonFXSpawner>(); }
        }

        /// <summary>
        /// Sparks differ only by x, so the distances that the radius and farthest-instance policies
        /// compare follow directly from the x values.
        /// </summary>
        private FXElement SpawnSpark(float x)
        {
            return Spawner.Spawn(mScene.SparkFX, new Vector3(x, 0f, 0f), Quaternion.identity);
        }

        /// <summary>
        /// The same properties object is returned so a test can swap its limit policy later without
        /// calling this again.
        /// </summary>
        private UnityObjectPoolAttributes.PoolsSpawnProperties LimitPool(int maxInstances, SpawnLimitExceededPolicy policy)
        {
            mScene.FXPool.SpawnProperties.MaxInstances = maxInstances;
            mScene.FXPool.SpawnProperties.SpawnPolicies.MaxInstancesLimitPolicies = new Reference<SpawnLimitExceededPolicy>[] { policy };
            return mScene.FXPool.SpawnProperties;
        }

        private void Trigger(Entity<Pres> host, BoundFXAttribute boundFX)
        {
            // The one-unit upward offset is why an FX on a host at (5, 0, 5) is expected at (5, 1,
            // 5).
            Bootstrap.SimToPresEventSystem.PostEvent(new TriggerBoundFXEvent { BoundFX = boundFX, Entity = host, LocalPositionOffset = Vector3.up });
        }

        private static FXElement[] HostedFX(Entity<Pres> host)
        {
            // Counts FXElements under the host's scene transform, which is separate from the
            // FXHostComponent's own list.
            return SceneTransform(host).GetComponentsInChildren<FXElement>();
        }

        [Fact]
        public void ALimitPolicyRecyclesTheFarthestInstance()
        {
            LimitPool(2, new FXPolicyRecycleFarthestInstances());
            var near = SpawnSpark(1f);
            var far = SpawnSpark(20f);

            // At a cap of 2 the third spawn returns null at once. The farthest instance is
            // deactivated only after the next frame, after which a spawn succeeds.
            Assert.Null(SpawnSpark(2f));
            RunFrame();
            Assert.False(far.gameObject.activeSelf);
            Assert.True(near.gameObject.activeSelf);
            Assert.NotNull(SpawnSpark(2f));
        }

        [Fact]
        public void TheOtherLimitPoliciesRefuseOrRecycleTheOldest()
        {
            var pool = LimitPool(2, new FXPolicyDontSpawnOnLimit());
            var first = SpawnSpark(1f);
            // The frame between the two spawns makes the first one the older.
            RunFrame();
            var second = SpawnSpark(20f);
            Assert.Null(SpawnSpark(2f));
            RunFrame();
            Assert.True(first.gameObject.activeSelf);

            pool.SpawnPolicies.MaxInstancesLimitPolicies = new Reference<SpawnLimitExceededPolicy>[] { new FXPolicyRecycleOldestInstances() };
            // Switching to recycle-oldest still refuses this call. After a frame the older first
            // spark is gone and the second remains.
            Assert.Null(SpawnSpark(2f));
            RunFrame();
            Assert.False(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);
        }

        [Fact]
        public void PreSpawnPoliciesDespawnOrRefuseWithinTheirRadius()
        {
            var policies = mScene.FXPool.SpawnProperties.SpawnPolicies;
            // A SqrRadius of 4 is a radius of 2. The spark at x 2 lies 1 from the spark at x 1, a
            // squared distance of 1, so the earlier spark is despawned after a frame.
            policies.SpawnPolicies = new Reference<PreSpawnPolicy>[] { new FXPolicyDespawnWithinRadius { SqrRadius = 4 } };
            var first = SpawnSpark(1f);
            var second = SpawnSpark(2f);
            RunFrame();
            Assert.False(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);

            policies.SpawnPolicies = new Reference<PreSpawnPolicy>[] { new FXPolicyDontSpawnWithinRadius { SqrRadius = 4 } };
            // At x 3 the nearest live spark is 1 away (squared 1 < 4), so the spawn is refused. At
            // x 10 it is 8 away (squared 64), so the spawn is allowed.
            Assert.Null(SpawnSpark(3f));
            Assert.NotNull(SpawnSpark(10f));
        }

        [Fact]
        public void AnFXWhoseAssetDoesNotLoadIsNotSpawned()
        {
            var host = Spawn(out _, new DamageViewAttributes());
            var missing = new StreamableAssetDescriptor("FX/Missing", StreamableAssetDescriptor.eAssetClass.VFX);
            var binding = new BoundFXAttribute { PrefabAssetDescriptor = missing, TeamColoringMethod = FxTeamColoringMethod.UnassignedTeamColorDefaultToGreyTeam };

            // A direct spawn, a bound spawn and a triggered event all use the missing asset. None
            // of them may leave an FX in the scene or in the host's list.
            Spawner.SpawnOffsetToTransformWithPolicy(missing, new Collection<Transform> { SceneTransform(host) }, BoundFXAttribute.SpawnPolicy.Default, Spawner.GetFXSpawnOptions());
            Get<IFXSpawnerService>().TrySpawnBoundFX(host, binding);
            Trigger(host, binding);
            RunFrame();
            Assert.Empty(HostedFX(host));
            Assert.Empty(host.GetComponent<FXHostComponent>().HostedFX);
        }

        [Fact]
        public void ATriggeredBoundFXIsPutOnItsHostAndAStopRemovesIt()
        {
            var host = Spawn(out var simHost);
            SceneTransform(host).position = new Vector3(5f, 0f, 5f);
            var glow = new BoundFXAttribute { PrefabAssetDescriptor = mScene.GlowFX };

            Trigger(host, glow);
            RunFrame();
            var fx = Assert.Single(HostedFX(host));
            Assert.Equal(new Vector3(5f, 1f, 5f), fx.transform.position);
            Assert.Equal(mScene.GlowFX, fx.CreatedFromAsset);

            // A single-iteration stop addressed to the sim entity removes the FX from its host and
            // deactivates it.
            Bootstrap.SimToPresEventSystem.PostEvent(new StopBoundFXEvent { Entity = simHost, BoundFX = glow, FxStopType = StopBoundFXEvent.FXStopType.SingleIteration });
            RunFrame();
            Assert.Empty(HostedFX(host));
            Assert.False(fx.gameObject.activeSelf);
        }

        [Fact]
        public void StoppingEveryInstanceOrReleasingTheHostDespawnsItsBoundFX()
        {
            var first = Spawn(out var simFirst);
            var second = Spawn(out _);
            var glow = new BoundFXAttribute { PrefabAssetDescriptor = mScene.GlowFX };
            var spark = new BoundFXAttribute { PrefabAssetDescriptor = mScene.SparkFX };
            Trigger(first, glow);
            Trigger(second, glow);
            Trigger(second, spark);
            RunFrame();

            // Stopping all instances of glow through the first entity also removes the second
            // entity's glow, while its spark stays.
            Bootstrap.SimToPresEventSystem.PostEvent(new StopBoundFXEvent { Entity = simFirst, BoundFX = glow, FxStopType = StopBoundFXEvent.FXStopType.AllInstanceOfFX });
            RunFrame();
            Assert.Empty(HostedFX(first));
            Assert.Equal(mScene.SparkFX, Assert.Single(HostedFX(second)).CreatedFromAsset);

            // Releasing the second entity despawns whatever bound FX it still holds.
            Bootstrap.SimToPresEventSystem.PostEvent(EntityLifetimeStageEvent<Pres>.GetEvent(second, second.Id, EntityLifetimeStage.Releasing));
            RunFrame();
            Assert.Empty(HostedFX(second));
        }

        [Fact]
        public void APassiveFXFollowsItsHost()
        {
            var host = Spawn(out _, new FXViewAttributes
            {
                ValidationRequirements = new Reference<RequirementBase>[0],
                FXBindings = new Collection<BoundFXAttribute> { new BoundFXAttribute { PrefabAssetDescriptor = mScene.GlowFX, LocalPositionOffset = Vector3.up } }
            });
            // The passive FX is expected at the host position plus its one-unit offset, (3, 1, 4).
            SceneTransform(host).position = new Vector3(3f, 0f, 4f);
            RunFrames(2);
            var fx = Assert.Single(host.GetComponent<PassiveFXComponent>().PassiveFXElements).Element;
            Assert.Equal(new Vector3(3f, 1f, 4f), fx.transform.position);

            SceneTransform(host).position = new Vector3(6f, 0f, 2f);
            RunFrames(2);
            Assert.Equal(new Vector3(6f, 1f, 2f), fx.transform.position);
            // After the move there is still one element, so the existing FX follows the host
            // rather than a new one being added.
            Assert.Single(host.GetComponent<PassiveFXComponent>().PassiveFXElements);
        }

        [Fact]
        public void PassiveFXPlayWhileTheirRequirementsAreMetAndAlwaysWhenThereAreNone()
        {
            var requirement = new Toggle();
            var host = Spawn(out _, new FXViewAttributes
            {
                ValidationRequirements = new Reference<RequirementBase>[] { requirement },
                FXBindings = new Collection<BoundFXAttribute> { new BoundFXAttribute { PrefabAssetDescriptor = mScene.GlowFX } }
            });
            // This host sets no ValidationRequirements at all, and its FX plays on the first
            // frame.
            var unconditional = Spawn(out _, new FXViewAttributes { FXBindings = new Collection<BoundFXAttribute> { new BoundFXAttribute { PrefabAssetDescriptor = mScene.GlowFX } } });
            RunFrame();
            Assert.Empty(host.GetComponent<PassiveFXComponent>().PassiveFXElements);
            Assert.Single(unconditional.GetComponent<PassiveFXComponent>().PassiveFXElements);

            requirement.Met = true;
            RunFrame();
            var fx = Assert.Single(host.GetComponent<PassiveFXComponent>().PassiveFXElements).Element;

            requirement.Met = false;
            RunFrame();
            Assert.Empty(host.GetComponent<PassiveFXComponent>().PassiveFXElements);
            // Once the requirement fails, the element leaves the list and its object is
            // deactivated.
            Assert.False(fx.gameObject.activeSelf);
        }

        [Fact]
        public void AnFXViewPlaysItsFXWhenSpawnedForItsLifespanAndWhenKilled()
        {
            var attributes = new FXViewAttributes { StartingUpEffects = new Reference<BoundFXAttribute>[] { new BoundFXAttribute { PrefabAssetDescriptor = mScene.GlowFX } } };
            // The effect is parented to the unit's transform. Three frames are expected to outlast
            // the 0.25 lifespan and deactivate it.
            var unit = Bootstrap.EntitySystem.CreateEntity(new EntityBlueprint { Type = EntityBlueprintType.SpawnRequested }.Add(attributes).Add(new StartLifespanAttributes { Lifespan = 0.25f }));
            var fx = unit.GetComponent<FXViewComponent>().Instance;
            Assert.Same(SceneTransform(unit), fx.transform.parent);
            Assert.Single(HostedFX(unit));
            RunFrames(3);
            Assert.False(fx.gameObject.activeSelf);

            // A Killed blueprint gets no FXViewComponent. The effect still plays, as an active
            // root object whose name ends with "@" and the asset path.
            var corpse = Bootstrap.EntitySystem.CreateEntity(new EntityBlueprint { Type = EntityBlueprintType.Killed }.Add(attributes));
            Assert.False(corpse.HasComponent<FXViewComponent>());
            Assert.Contains(PlayerLoop.RootObjects, root => root.activeSelf && root.name.EndsWith("@" + mScene.GlowFX.AssetPath));
        }

        [Fact]
        public void TheLaserLineReachesItsTarget()
        {
            var target = Spawn(out _);
            SceneTransform(target).position = new Vector3(10f, 0f, 10f);
            // OverrideOffset places the start at Vector3.up, and the end point tracks the target
            // at (10, 0, 10).
            var options = Spawner.GetFXSpawnOptions(positionOption: FXSpawnOptions.TransformOption.OverrideOffset, position: Vector3.up, endPoint: Target<Pres>.Create(target));

            var line = Spawner.Spawn(mScene.LaserFX, options).GetComponent<LineRenderer>();
            Assert.True(line.enabled);
            Assert.Equal(Vector3.up, line.GetPosition(0));
            Assert.Equal(new Vector3(10f, 0f, 10f), line.GetPosition(1));

            // Each frame the beam runs from the emitter and, with nothing in its way, ends at its target, give or take its wobble.
            RunFrames(2);
            Assert.Equal(Vector3.up, line.GetPosition(0));
            Assert.True(Vector3.Distance(new Vector3(10f, 0f, 10f), line.GetPosition(line.positionCount - 1)) < 2f);
            // Moving the line's transform moves its first point to the new position on the next
            // frame.
            line.transform.position = new Vector3(0f, 2f, 0f);
            RunFrame();
            Assert.Equal(new Vector3(0f, 2f, 0f), line.GetPosition(0));
        }

        [Fact]
        public void TheLaserFadesFromItsGradient()
        {
            // The settings are edited on the loaded prefab before spawning, so the spawned laser
            // picks them up.
            var settings = Get<AssetBundleManager>().GetAsset<GameObject>(mScene.LaserFX.AssetPath).GetComponent<LaserLineRender>().Settings;
            settings.ColorFade = true;
            settings.ColorFadeSpeed = 0.1f;
            settings.AlphaFadeSpeed = 0.1f;
            settings.Gradient = new Gradient
            {
                colorKeys = new[] { new GradientColorKey(Color.red, 0f), new GradientColorKey(Color.white, 1f) },
                alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0.5f, 1f) }
            };
            var target = Spawn(out _);
            var options = Spawner.GetFXSpawnOptions(positionOption: FXSpawnOptions.TransformOption.OverrideOffset, position: Vector3.up, endPoint: Target<Pres>.Create(target));
            var line = Spawner.Spawn(mScene.LaserFX, options).GetComponent<LineRenderer>();

            RunFrame();
            Assert.Equal(1f, line.startColor.a);
            Assert.True(line.endColor.g > 0f && line.endColor.a == 1f);
            RunFrame();
            // After a second frame the start alpha has faded below 1 but stays above 0.55.
            Assert.InRange(line.startColor.a, 0.55f, 0.95f);
        }

        [Fact]
        public void TheMissileTrailGrows()
        {
            var line = Spawner.Spawn(mScene.MissileTrailFX, new Vector3(0f, 5f, 0f), Quaternion.identity).GetComponent<LineRenderer>();
            // Counts the points that are not at the origin, so unused trail slots are not counted.
            int Points() => Enumerable.Range(0, line.positionCount).Count(i => line.GetPosition(i) != Vector3.zero);
            Assert.Equal(1, Points());
            RunFrames(6);
            Assert.True(Points() > 2);
        }
    }
}
