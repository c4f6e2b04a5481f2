/*
 * Two sight tests for presentation entities: one against a point and one against a circle. Each
 * passes to SightPresUtility.IsWithinSightRange along with the given sight range. Both expose a
 * Position, and the circle version uses its center, so callers can handle them alike through
 * ISightPresPredicate.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;

namespace Carbon.Presentation.Unity
{
    public struct CanSeePositionPresPredicate : ISightPresPredicate
    {
        /// <summary>
        /// Vector2 here is the one from Carbon.Core.Numerics.Q64, the only Vector2 this file
        /// imports.
        /// </summary>
        readonly Vector2 mPosition;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CanSeePositionPresPredicate(Vector2 position)
        {
            mPosition = position;
        }

        public Vector2 Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mPosition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Invoke(Entity<Pres> entity, float sightRange)
        {
            return SightPresUtility.IsWithinSightRange(entity, mPosition, sightRange);
        }
    }

    public struct CanSeeCirclePresPredicate : ISightPresPredicate
    {
        readonly Circle mCircle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CanSeeCirclePresPredicate(Circle circle)
        {
            mCircle = circle;
        }

        public Vector2 Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mCircle.Center;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Invoke(Entity<Pres> entity, float sightRange)
        {
            // Passes the whole circle, so the test covers the circle's area rather than only its
            // center.
            return SightPresUtility.IsWithinSightRange(entity, mCircle, sightRange);
        }
    }
}
