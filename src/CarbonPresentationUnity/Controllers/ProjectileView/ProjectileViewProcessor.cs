/*
 * Turns projectile simulation events into changes to projectile views. The handlers are registered
 * on the pres event receiver. Each maps the simulation entity to its presentation entity through
 * mEntityMapper and acts only when that entity has a live ProjectileViewComponent. Creation moves
 * the projectile object to its spawn point. A target change re-aims the entity's web view, looked
 * up through ProjectileService. Collision, arrival and detonation each pass a trigger ID and a
 * world position to the view's flight controller. The audio controller and FX spawner are set only
 * through the IUse Bind calls.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using System.Runtime.CompilerServices;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using ManagerOutOfBoundsException = Carbon.Core.Entities.ManagerOutOfBoundsException;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// This processor handles the presentation of projectiles.
    /// </summary>
    public sealed class ProjectileViewProcessor : PresentationProcessor,
                                                  IUse<AudioViewController>,
                                                  IUse<IFXSpawnerService>
    {
        /// <summary>
        /// The constructor assigns mEntityMapper, which every handler uses to turn a simulation
        /// entity into its presentation counterpart.
        /// </summary>
        private readonly EntityMap<Sim, Pres> mEntityMapper;
        private readonly CarbonFXSpawner mFXSpawner;
        private readonly UnityDebugDraw mDebugDraw;
        private readonly ICommandScheduler mCommandScheduler;
        private readonly ICarbonRaycaster mTerrainRaycaster;

        /// <summary>
        /// These fields are set only between the matching Bind and Unbind calls.
        /// </summary>
        private IFXSpawnerService mFxSpawnerService;
        private AudioViewController mAudioViewController;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProjectileViewProcessor(EntityMap<Sim, Pres> entityMapper)
        {
            mEntityMapper = entityMapper;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioViewController>.Bind(AudioViewController service)
        {
            mAudioViewController = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioViewController>.Unbind(AudioViewController service)
        {
            mAudioViewController = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IFXSpawnerService>.Bind(IFXSpawnerService service)
        {
            mFxSpawnerService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IFXSpawnerService>.Unbind(IFXSpawnerService service)
        {
            mFxSpawnerService = null;
        }
#region Setup
        /// <summary>
        /// The handlers go on presEventSystem, not on the sim-to-pres receiver. RemoveHandlers
        /// mirrors this list, because delegates built from the same method group on the same
        /// instance compare equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            presEventSystem.AddArchetypedEventHandler<ProjectileCreatedEvent<Sim>>(ProjectileCreatedEventHandler);
            presEventSystem.AddArchetypedEventHandler<ProjectileCollidedEvent<Sim>>(ProjectileCollidedEventHandler);
            presEventSystem.AddArchetypedEventHandler<ProjectileArrivedEvent<Sim>>(ProjectileArrivedEventHandler);
            presEventSystem.AddArchetypedEventHandler<ProjectileTargetChangedEvent<Sim>>(ProjectileTargetChangedEventHandler);
            presEventSystem.AddArchetypedEventHandler<DetonateProjectileEvent<Sim>>(DetonateProjectileEventHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            presEventSystem.RemoveArchetypedEventHandler<ProjectileCreatedEvent<Sim>>(ProjectileCreatedEventHandler);
            presEventSystem.RemoveArchetypedEventHandler<ProjectileCollidedEvent<Sim>>(ProjectileCollidedEventHandler);
            presEventSystem.RemoveArchetypedEventHandler<ProjectileArrivedEvent<Sim>>(ProjectileArrivedEventHandler);
            presEventSystem.RemoveArchetypedEventHandler<ProjectileTargetChangedEvent<Sim>>(ProjectileTargetChangedEventHandler);
            presEventSystem.RemoveArchetypedEventHandler<DetonateProjectileEvent<Sim>>(DetonateProjectileEventHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown()
        {}
#endregion
#region EventHandlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProjectileTargetChangedEventHandler(ProjectileTargetChangedEvent<Sim> ev)
        {
            var entity = mEntityMapper[ev.Entity];
            if(EntitySystem.GetComponentContainsLive<ProjectileViewComponent>(entity))
            {
                ProjectileService projectileService = EntitySystem.GetManager<ProjectileService>();
				// If ProjectileService has no web view for the entity, the event changes nothing.
				if(projectileService.TryGetView(entity, out var webView))
				{
                    // The tail is put at the tail bone's offset converted to world space, and the
                    // laser point is moved to the new target position.
                    webView.Tail.position = webView.TailBone.ToWorld(webView.TailOffset);
                    webView.LaserPoint.transform.position = ev.NewTargetPosition.ToVector3();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProjectileCreatedEventHandler(ProjectileCreatedEvent<Sim> ev)
        {
            var entity = mEntityMapper[ev.Entity];
            if(EntitySystem.GetComponentContainsLive<ProjectileViewComponent>(entity))
            {
                var projectile = EntitySystem.GetComponent<ProjectileViewComponent>(entity);
                // Only the position is snapped to the spawn transform, and the rotation is left as
                // it is.
                projectile.Projectile.transform.position = projectile.SpawnTransform.position;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProjectileCollidedEventHandler(ProjectileCollidedEvent<Sim> ev)
        {
            var entity = mEntityMapper[ev.Entity];
            if (EntitySystem.GetComponentContainsLive<ProjectileViewComponent>(entity))
            {
                var projectile = EntitySystem.GetComponent<ProjectileViewComponent>(entity);
                // A collision always responds with the Collided trigger ID. Arrival and detonation
                // use the ID carried by their event.
                TriggerEventResponse(ProjectileTriggerEventID.Collided, entity, projectile, ev.CollisionPosition.ToVector3());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProjectileArrivedEventHandler(ProjectileArrivedEvent<Sim> ev)
        {
            var entity = mEntityMapper[ev.Entity];
            if (EntitySystem.GetComponentContainsLive<ProjectileViewComponent>(entity))
            {
                var projectile = EntitySystem.GetComponent<ProjectileViewComponent>(entity);
                TriggerEventResponse(ev.TriggerEventID, entity, projectile, ev.TargetPosition.ToVector3());
            }
            else
            {
                // Arrival is the only event that logs when the view is missing. The other handlers
                // skip such entities silently.
                Debug.Log("Projectile did not have a view on the destination?");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DetonateProjectileEventHandler(DetonateProjectileEvent<Sim> ev)
        {
            var entity = mEntityMapper[ev.Entity];
            if(EntitySystem.GetComponentContainsLive<ProjectileViewComponent>(entity))
            {
                var projectile = EntitySystem.GetComponent<ProjectileViewComponent>(entity);
                TriggerEventResponse(ev.TriggerEventID, entity, projectile, ev.CollisionPosition.ToVector3());
            }
        }
#endregion

        /// <summary>
        /// Every response reaches the flight controller of the view, which receives the trigger ID
        /// and the position as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TriggerEventResponse(ProjectileTriggerEventID triggerEventID, Entity<Pres> projectileEntity, ProjectileViewComponent projectile, Vector3 triggeredAtPosition)
        {
            projectile.FlightController.HandleProjectileEvent(triggerEventID, triggeredAtPosition);
        }
    }
}
