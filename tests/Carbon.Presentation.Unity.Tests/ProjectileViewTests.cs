/*
 * Checks that a projectile's view follows the simulation's flight events. Creation places the
 * visual at the entity's scene position. Collision and arrival each move it to the point their
 * event carries and record that event in the flight controller. A second test covers the web
 * variant, whose tail and laser point react to a change of target.
 */
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class ProjectileViewTests : PresentationTest
    {
        private Entity<Pres> Fire(out Entity<Sim> simProjectile, out ProjectileViewComponent view)
        {
            var projectile = Spawn(out simProjectile, new ProjectileAttributes(), new ProjectileViewAttributes());
            view = projectile.GetComponent<ProjectileViewComponent>();
            return projectile;
        }

        [Fact]
        public void AProjectileLeavesItsSpawnAndPlaysItsFlightEventsWhereTheyHappen()
        {
            var projectile = Fire(out var simProjectile, out var view);
            // The weapon proxy made with the view refers back to that same view object.
            Assert.Same(view, view.WeaponProxy.Projectile);
            SceneTransform(projectile).position = new Vector3(5f, 2f, 5f);

            // The created event copies the entity's scene position (5,2,5), set just before, onto
            // the visual.
            Bootstrap.PresEventSystem.Broadcast(ProjectileCreatedEvent<Sim>.GetEvent(simProjectile));
            Assert.Equal(new Vector3(5f, 2f, 5f), view.Projectile.transform.position);

            // Collision and arrival each set LastEventID and move the visual to their event's
            // point.
            Bootstrap.PresEventSystem.Broadcast(ProjectileCollidedEvent<Sim>.GetEvent(simProjectile, new Vector3(8f, 1f, 6f)));
            Assert.Equal(ProjectileTriggerEventID.Collided, view.FlightController.LastEventID);
            Assert.Equal(new Vector3(8f, 1f, 6f), view.Projectile.transform.position);

            Bootstrap.PresEventSystem.Broadcast(ProjectileArrivedEvent<Sim>.GetEvent(simProjectile, ProjectileTriggerEventID.Arrived, new Vector3(20f, 0f, 10f)));
            Assert.Equal(ProjectileTriggerEventID.Arrived, view.FlightController.LastEventID);
            Assert.Equal(new Vector3(20f, 0f, 10f), view.Projectile.transform.position);
        }

        [Fact]
        public void AWebProjectilesTailFollowsItsBoneAndItsLaserTheNewTarget()
        {
            Fire(out var simProjectile, out var view);
            var webView = view.Projectile.AddComponent<ProjectileWebView>();
            webView.Tail = new GameObject("Tail").transform;
            webView.TailBone = new GameObject("TailBone").transform;
            webView.TailBone.position = new Vector3(1f, 0f, 1f);
            webView.TailOffset = new Vector3(0f, 2f, 0f);
            webView.LaserPoint = new GameObject("LaserPoint");

            // A target change puts the tail at its bone plus TailOffset, (1,0,1)+(0,2,0) =
            // (1,2,1), and the laser point at the new target (30,0,4).
            Bootstrap.PresEventSystem.Broadcast(ProjectileTargetChangedEvent<Sim>.GetEvent(simProjectile, new Vector3(30f, 0f, 4f)));
            Assert.Equal(new Vector3(1f, 2f, 1f), webView.Tail.position);
            Assert.Equal(new Vector3(30f, 0f, 4f), webView.LaserPoint.transform.position);
        }
    }
}
