using System;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Carbon.Presentation.Unity.Tests
{
    /// <summary>
    /// Loads the example's scene, which starts the presentation, and shuts the scene down after the test.
    /// </summary>
    public abstract class PresentationTest : IDisposable
    {
        /// <summary>
        /// RunFrame advances this much, so delays and timeouts in the tests count in 0.1 s steps.
        /// </summary>
        protected const float kFrameTime = 0.1f;

        /// <summary>
        /// Each test gets its own scene; Dispose shuts it down, and tests run one at a time because
        /// PlayerLoop is static.
        /// </summary>
        protected readonly Scene mScene = Scene.Load();
        protected readonly EntitySystem<Sim> mSimulation = new EntitySystem<Sim>();

        protected PresentationBootstrap Bootstrap
        {
            get { return mScene.Bootstrap; }
        }

        protected InputService Input
        {
            get { return Bootstrap.Services.Get<InputService>(); }
        }

        protected T Get<T>()
        {
            return Bootstrap.Services.Get<T>();
        }

        // Plays the simulation's part: a simulation entity and the presentation entity made from the same blueprint.
        protected Entity<Pres> Spawn(out Entity<Sim> simEntity, params EntityBlueprintElement[] elements)
        {
            var blueprint = new EntityBlueprint();
            foreach (var element in elements)
                blueprint.Add(element);
            simEntity = mSimulation.CreateEntity();
            var presEntity = Bootstrap.EntitySystem.CreateEntity(blueprint);
            // Without this mapping, events keyed by the simulation entity would not reach the
            // presentation entity.
            Bootstrap.EntityMap.Register(simEntity, presEntity);
            return presEntity;
        }

        // Plays the simulation's part: the entity is deleted, then the presentation lets it go.
        protected void Delete(Entity<Pres> entity)
        {
            // The deletion event goes out while the entity still exists; it is destroyed only
            // afterwards.
            Bootstrap.SimToPresEventSystem.Broadcast(EntityDeletedEvent<Pres>.GetEvent(entity));
            Bootstrap.EntitySystem.DestroyEntity(entity);
        }

        protected static Transform SceneTransform(Entity<Pres> entity)
        {
            return entity.GetComponent<PresentationEntityComponent>().Transform;
        }

        protected static void RunFrame()
        {
            PlayerLoop.RunFrame(kFrameTime);
        }

        protected static void RunFrames(int count)
        {
            for (var i = 0; i < count; ++i)
                RunFrame();
        }

        public void Dispose()
        {
            // This ends the static player loop so the next test starts from a fresh scene.
            PlayerLoop.Shutdown();
        }
    }
}
