/*
 * Tests sight range on the ground plane: the entity's 3D position is projected onto x and z, the
 * Q64 point is converted to float, and the two are compared by straight-line distance. The circle
 * overload widens the range by the circle's radius.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Unity;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Whether a point or a circle on the ground is within an entity's sight range.
    /// </summary>
    public static class SightPresUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWithinSightRange(Entity<Pres> entity, Vector2 position, float sightRange)
        {
            return DistanceTo(entity, position) <= sightRange;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWithinSightRange(Entity<Pres> entity, Circle circle, float sightRange)
        {
            // Adding the radius accepts a circle that only overlaps the range: a centre 12 away,
            // range 10 and radius 3 gives 12 <= 13, so it is within.
            return DistanceTo(entity, circle.Center) <= sightRange + (float)circle.Radius;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float DistanceTo(Entity<Pres> entity, Vector2 position)
        {
            var entityPosition = entity.GetPosition();
            // The entity's height is ignored, and the ground point's y is matched against world z.
            return UnityEngine.Vector2.Distance(new UnityEngine.Vector2(entityPosition.x, entityPosition.z), new UnityEngine.Vector2((float)position.x, (float)position.y));
        }
    }
}
