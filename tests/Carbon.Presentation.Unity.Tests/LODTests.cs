/*
 * Spawns tank entities with a model view, moves their scene transforms and runs frames. It then
 * checks the LOD change events, whether the model instance is active, the frustum set carried by
 * frustum events, and the LOD population's requester count.
 */
using System.Collections.Generic;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Modules.AttributeIntercepts;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class LODTests : PresentationTest
    {
        private Entity<Pres> SpawnTank()
        {
            var element = new EntityBlueprintElement();
            element[AttributeTypes.ModelView] = new AttributeValue(GameplayConstants.kInvalidModelID);
            return Spawn(out _, element);
        }

        [Fact]
        public void TheModelsLevelOfDetailFollowsItsDistanceFromTheCamera()
        {
            var changes = 0;
            var entity = Entity<Pres>.Null;
            LOD from = default, to = default;
            // Keeps only the last change, so each check below reads the most recent transition.
            Bootstrap.PresEventSystem.AddHandler<PresLODStateChangedEvent>(ev => { ++changes; entity = ev.Entity; from = ev.FromLOD; to = ev.ToLOD; });
            var tank = SpawnTank();
            RunFrames(2);
            var instance = tank.GetPooledComponent<ModelView>().ModelInstance;
            Assert.Equal(1, changes);
            Assert.Equal(tank, entity);
            Assert.Equal(0, to.Level);
            Assert.True(instance.activeSelf);

            // At 300 units out the LOD is not visible and the instance is switched off; back at 60
            // units it becomes level 1 and active again.
            SceneTransform(tank).position = new Vector3(0f, 0f, 300f);
            RunFrames(2);
            Assert.False(to.IsVisible);
            Assert.Equal(0, from.Level);
            Assert.False(instance.activeSelf);

            SceneTransform(tank).position = new Vector3(0f, 0f, 60f);
            RunFrames(2);
            Assert.Equal(1, to.Level);
            Assert.True(instance.activeSelf);
        }

        [Fact]
        public void EntitiesEnterAndLeaveTheFrustumSetAsTheCameraSeesThem()
        {
            var inFrustum = new HashSet<Entity<Pres>>();
            Bootstrap.PresEventSystem.AddHandler<EntitiesInCameraFrustumChangedEvent>(ev => inFrustum = ev.EntitiesInCameraFrustum);
            var tank = SpawnTank();
            var hidden = SpawnTank();
            // Placed at z -80, the second tank is expected to be out of the camera's view, so only
            // the first is in the set.
            SceneTransform(hidden).position = new Vector3(0f, 0f, -80f);
            RunFrames(2);
            Assert.Equal(new[] { tank }, inFrustum);
            tank.GetPooledComponent<ModelView>().DespawnModelInstance();
            // The handler swaps in each event's own set, so the empty set here comes from the
            // events these two calls raise.
            Bootstrap.PresEventSystem.Broadcast(HideViewEvent.GetEvent(hidden));
            Assert.Empty(inFrustum);

            SceneTransform(tank).position = new Vector3(0f, 0f, -80f);
            SceneTransform(hidden).position = Vector3.zero;
            RunFrames(2);
            Assert.Equal(new[] { hidden }, inFrustum);

            // A deletion from the simulation side also drops the entity from the set.
            Bootstrap.SimToPresEventSystem.Broadcast(EntityDeletedEvent<Pres>.GetEvent(hidden));
            Assert.Empty(inFrustum);
        }

        [Fact]
        public void IdentifiedEntitiesAskForDetailUntilTheyAreKilled()
        {
            var commander = Bootstrap.EntitySystem.CreateEntity();
            Get<LocalCommanderService>().LocalCommanderEntity = commander;
            var tank = SpawnTank();
            var unknown = SpawnTank();
            // Only this tank carries identity data, so after one frame the population has one
            // requester; the kill event for it takes the count back to 0.
            tank.SetWriteReadableAttribute(PresAttributes.IdentityAndProgressData, true);
            var population = mScene.MainCamera.GetComponent<LODGroupController>().PopulationDynamics;

            RunFrame();
            Assert.Equal(1, population.RequesterCount);

            Bootstrap.SimToPresEventSystem.Broadcast(PresEntitiesKilledEvent.GetEvent(Entity<Sim>.Null, tank));
            Assert.Equal(0, population.RequesterCount);
        }
    }
}
