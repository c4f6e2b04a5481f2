/*
 * Checks the sight radius visual and the sight service. SpawnScout puts a radius prefab into the
 * asset bundle manager under the bundle and prefab names that its SightViewAttributes give, so the
 * view can spawn the radius from it. The tests then place entities near observers and check what
 * each fan radius covers.
 */
using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.Statuses;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using SimTransform = Carbon.Simulation.Components.TransformComponent;
using Vector2 = Carbon.Core.Numerics.Q64.Vector2;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class SightTests : PresentationTest
    {
        private const string kRadiusBundle = "ui/fow";
        private const string kRadiusPrefab = "SightRadius";

        private Entity<Pres> SpawnScout(out Entity<Sim> simEntity)
        {
            // The prefab is hidden and inactive, while the instance made from it is expected to be
            // active under the scout.
            var radius = new GameObject(kRadiusPrefab, typeof(MeshRenderer), typeof(SightRadiusSpawnedHandler)) { hideFlags = HideFlags.HideAndDontSave };
            radius.SetActive(false);
            radius.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(kRadiusPrefab) };
            // The asset key joins the bundle name, a fixed folder and the prefab name with
            // .prefab, so it matches the names passed in SightViewAttributes below.
            Get<AssetBundleManager>().AddAsset(kRadiusBundle + "/Assets/ObtemexLib/Art/07_Prefabs/Game/" + kRadiusPrefab + ".prefab", radius);
            return Spawn(out simEntity,
                new SightViewAttributes { SightRadiusPrefabName = kRadiusPrefab, SightRadiusBundleAssetName = kRadiusBundle },
                new SightAttributes { SightRange = 20f },
                new ShapeAttributes { ShapeRadius = 2f });
        }

        [Fact]
        public void TheSightRadiusSpawnsUnderItsEntityEasesAndGoesWhenItIsKilled()
        {
            var scout = SpawnScout(out var simScout);
            var sightView = scout.GetComponent<SightViewComponent>();
            var radius = sightView.SightRadiusInstance;
            Assert.Same(SceneTransform(scout), radius.transform.parent);
            Assert.True(radius.activeInHierarchy);

            // Over these two frames the radius scale eases in by 0.25 a frame: 0.25, then 0.5.
            RunFrame();
            Assert.Equal(0.25f, sightView.CurrentScale);
            RunFrame();
            Assert.Equal(0.5f, sightView.CurrentScale);

            // The kill event is posted, so it takes effect only in the next frame; after that the
            // view drops its instance and the old radius object is inactive.
            Bootstrap.SimToPresEventSystem.PostEvent(PresEntitiesKilledEvent.GetEvent(simScout, scout));
            RunFrame();
            Assert.Null(sightView.SightRadiusInstance);
            Assert.False(radius.activeSelf);
        }

        [Fact]
        public void ASightRadiusShowsWhileThePlayersObserverCoversIt()
        {
            // The player commander owns the observer, and the scout is recorded as the player's
            // own entity.
            var player = Bootstrap.EntitySystem.CreateEntity();
            player.AddComponent(new CommanderComponent { OwningEntityId = player.ID });
            Get<CommandScheduler>().CommanderEntity = player;
            var observer = Spawn(out _);
            observer.AddComponent(new SightObserverData { FanRadius = 10f });
            observer.AddComponent(new SimTransform());
            observer.AddComponent(new CommanderComponent { OwningEntityId = player.ID });
            Bootstrap.SimToPresEventSystem.PostEvent(ObserverAddedEvent.GetEvent(new CommanderRef { ID = observer.ID }));
            var scout = SpawnScout(out _);
            scout.AddComponent(new VisionReceiverComponent());
            Get<GameAttributes>().PlayerEntities[scout.Id] = EntityRelationship.Player;
            var sightView = scout.GetComponent<SightViewComponent>();

            // At (5,0,0) the scout is inside the observer's fan radius of 10 around the origin and
            // its radius shows after three frames; at (50,0,0) it is outside, and one frame later
            // the view drops the instance.
            SceneTransform(scout).position = new UnityEngine.Vector3(5f, 0f, 0f);
            RunFrames(3);
            Assert.True(sightView.SightRadiusInstance.activeInHierarchy);

            SceneTransform(scout).position = new UnityEngine.Vector3(50f, 0f, 0f);
            RunFrame();
            Assert.Null(sightView.SightRadiusInstance);
        }

        [Fact]
        public void TheSightServiceAnswersFromItsObserversSight()
        {
            var sight = Get<SightService>();
            var observer = Bootstrap.EntitySystem.CreateEntity();
            observer.AddComponent(new SightObserverData { FanRadius = 10f });
            observer.AddComponent(new SimTransform());
            var target = Bootstrap.EntitySystem.CreateEntity();
            // Before the observer is added, even (3,4), at distance 5, is not seen.
            Assert.False(sight.EntityCanSeePosition(target, new Vector2(3, 4)));

            Bootstrap.SimToPresEventSystem.PostEvent(ObserverAddedEvent.GetEvent(new CommanderRef { ID = observer.ID }));
            RunFrame();
            // (3,4) lies 5 from the observer, inside its radius of 10, and (30,4) lies outside it;
            // the circle at (14,0) with radius 5 reaches to 9 from the observer, so it counts as
            // seen.
            Assert.True(sight.EntityCanSeePosition(target, new Vector2(3, 4)));
            Assert.False(sight.EntityCanSeePosition(target, new Vector2(30, 4)));
            Assert.True(sight.EntityCanSeeCircle(target, new Circle(new Vector2(14, 0), 5)));
            Assert.True(sight.EntityCanDetectStealthAtCircle(target, new Circle(new Vector2(14, 0), 5)));

            // ProvidesVisionOnEntity uses the target's scene position: at 5 it is covered, at 50
            // it is not.
            SceneTransform(target).position = new UnityEngine.Vector3(5f, 0f, 0f);
            Assert.True(sight.ProvidesVisionOnEntity(observer, target));
            SceneTransform(target).position = new UnityEngine.Vector3(50f, 0f, 0f);
            Assert.False(sight.ProvidesVisionOnEntity(observer, target));

            var farObserver = Bootstrap.EntitySystem.CreateEntity();
            farObserver.AddComponent(new SightObserverData { FanRadius = 5f });
            farObserver.AddComponent(new SimTransform());
            SceneTransform(farObserver).position = new UnityEngine.Vector3(50f, 0f, 0f);
            Bootstrap.SimToPresEventSystem.PostEvent(ObserverAddedEvent.GetEvent(new CommanderRef { ID = farObserver.ID }));
            RunFrame();
            // Once the target's sight is limited to farObserver, (3,4) is no longer seen, while
            // (55,0) lies exactly 5 from farObserver at (50,0) and counts as inside its radius of
            // 5.
            target.AddComponent(new VisibleToCommanderSightAccess { Commanders = new[] { new CommanderRef { ID = farObserver.ID } } });
            Assert.False(sight.EntityCanSeePosition(target, new Vector2(3, 4)));
            Assert.True(sight.EntityCanSeePosition(target, new Vector2(55, 0)));

            // After the first observer is removed, (3,4) stays unseen.
            Bootstrap.SimToPresEventSystem.PostEvent(ObserverRemovedEvent.GetEvent(new CommanderRef { ID = observer.ID }));
            RunFrame();
            Assert.False(sight.EntityCanSeePosition(target, new Vector2(3, 4)));
        }
    }
}
