// Stand-in for the simulation's projectiles (Carbon.Simulation): a projectile entity is made from a blueprint holding
// its ProjectileAttributes; its world's component for it is reserved for those attributes. The component carries
// the projectile's object in the scene (made when first asked for), the transform it is fired from (its entity's
// place in the scene), the proxy of the weapon that fired it and the flight controller that plays its flight: on an
// event of its flight the projectile is put where the event happened. The simulation (the host here) posts the
// events of a projectile's flight.
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Unity;
using Carbon.Simulation.Data;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using SimVector3 = Carbon.Core.Numerics.Q64.Vector3;

namespace Carbon.Simulation.Data
{
    public class WeaponAttributes : Carbon.Attributes.ObjectBase
    {
    }

    public class ProjectileAttributes : EntityBlueprintElement
    {
    }

    public enum ProjectileTriggerEventID
    {
        Collided,
        Arrived,
        Detonated
    }
}

namespace Carbon.Simulation
{
    public sealed class ProjectileFlightController
    {
        private readonly GameObject mProjectile;

        internal ProjectileFlightController(GameObject projectile)
        {
            mProjectile = projectile;
        }

        // The last event of the flight, if any.
        public ProjectileTriggerEventID? LastEventID { get; private set; }

        public void HandleProjectileEvent(ProjectileTriggerEventID eventID, Vector3 position)
        {
            LastEventID = eventID;
            mProjectile.transform.position = position;
        }
    }

    public abstract class ProjectileComponentBase<K, T, TProxy> : PooledComponentBase<K, T> where T : ProjectileComponentBase<K, T, TProxy>
    {
        private ProjectileFlightController mFlightController;

        public TProxy WeaponProxy;

        public ProjectileAttributes Attributes { get; private set; }
        public GameObject Projectile { get { return gameObject; } }
        public Transform SpawnTransform { get { return Owner.GetComponent<PresentationEntityComponent>().Transform; } }
        public ProjectileFlightController FlightController { get { return mFlightController ?? (mFlightController = new ProjectileFlightController(Projectile)); } }

        public static T Reserve(ProjectileAttributes attributes)
        {
            var component = Reserve();
            component.Attributes = attributes;
            return component;
        }

        protected override void OnPoolObjectReleased()
        {
            Attributes = null;
            WeaponProxy = default;
        }
    }

    public sealed class ProjectileCreatedEvent<T> : SynchronousEvent<ProjectileCreatedEvent<T>>
    {
        public Entity<T> Entity { get; private set; }

        public static ProjectileCreatedEvent<T> GetEvent(Entity<T> entity)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            return ev;
        }
    }

    public sealed class ProjectileCollidedEvent<T> : SynchronousEvent<ProjectileCollidedEvent<T>>
    {
        public Entity<T> Entity { get; private set; }
        public SimVector3 CollisionPosition { get; private set; }

        public static ProjectileCollidedEvent<T> GetEvent(Entity<T> entity, SimVector3 collisionPosition)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.CollisionPosition = collisionPosition;
            return ev;
        }
    }

    public sealed class ProjectileArrivedEvent<T> : SynchronousEvent<ProjectileArrivedEvent<T>>
    {
        public Entity<T> Entity { get; private set; }
        public ProjectileTriggerEventID TriggerEventID { get; private set; }
        public SimVector3 TargetPosition { get; private set; }

        public static ProjectileArrivedEvent<T> GetEvent(Entity<T> entity, ProjectileTriggerEventID triggerEventID, SimVector3 targetPosition)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.TriggerEventID = triggerEventID;
            ev.TargetPosition = targetPosition;
            return ev;
        }
    }

    public sealed class DetonateProjectileEvent<T> : SynchronousEvent<DetonateProjectileEvent<T>>
    {
        public Entity<T> Entity { get; private set; }
        public ProjectileTriggerEventID TriggerEventID { get; private set; }
        public SimVector3 CollisionPosition { get; private set; }

        public static DetonateProjectileEvent<T> GetEvent(Entity<T> entity, ProjectileTriggerEventID triggerEventID, SimVector3 collisionPosition)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.TriggerEventID = triggerEventID;
            ev.CollisionPosition = collisionPosition;
            return ev;
        }
    }

    public sealed class ProjectileTargetChangedEvent<T> : SynchronousEvent<ProjectileTargetChangedEvent<T>>
    {
        public Entity<T> Entity { get; private set; }
        public SimVector3 NewTargetPosition { get; private set; }

        public static ProjectileTargetChangedEvent<T> GetEvent(Entity<T> entity, SimVector3 newTargetPosition)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.NewTargetPosition = newTargetPosition;
            return ev;
        }
    }
}
