/*
 * Presentation-side 2D range tests between entities, points, targets and circles. CenterToCenter
 * compares the distance between centres with the range. Its Sqr overloads compare squared
 * distance, so callers pass the range squared: a range of 3 becomes 9. EdgeToEdge subtracts the
 * radii from the centre distance before comparing, so overlapping shapes give a negative gap that
 * passes any range of zero or more.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;
using Carbon.Simulation;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace Carbon.Presentation.Unity
{
    public static class DistancePresChecks
    {
        public static class CenterToCenter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InRange2D(Entity<Pres> fromEntity, Vector2 toPosition, float range)
            {
                return Vector2.Distance(PresTransformLogic.GetPosition(fromEntity), toPosition) <= range;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InRange2D(Vector2 fromPosition, Vector2 toPosition, float range)
            {
                return Vector2.Distance(fromPosition, toPosition) <= range;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InSqrRange2D(Entity<Pres> fromEntity, Entity<Pres> toEntity, float rangeSq)
            {
                // Comparing squared lengths avoids the square root; rangeSq must already be
                // squared.
                return Vector2.SqrMagnitude(PresTransformLogic.GetPosition(fromEntity) - PresTransformLogic.GetPosition(toEntity)) <= rangeSq;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InSqrRange2D(Entity<Pres> fromEntity, Vector2 toPosition, float rangeSq)
            {
                return Vector2.SqrMagnitude(PresTransformLogic.GetPosition(fromEntity) - toPosition) <= rangeSq;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InSqrRange2D(Vector2 fromPosition, Vector2 toPosition, float rangeSq)
            {
                return Vector2.SqrMagnitude(fromPosition - toPosition) <= rangeSq;
            }
        }

        public static class EdgeToEdge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InRange2D(Entity<Pres> fromEntity, Target<Pres> toTarget, float range)
            {
                Vector2 fromPosition = PresTransformLogic.GetPosition(fromEntity);
                // Example: centres 10 apart with radii 2 and 3 give a gap of 5, so a range of 5
                // passes and 4.9 fails.
                return Vector2.Distance(fromPosition, PresTransformLogic.GetPosition(toTarget.Entity)) - (PresTransformLogic.GetRadius(fromPosition, fromEntity) + PresTransformLogic.GetRadius(fromPosition, toTarget.Entity)) <= range;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InRange2D(Vector2 fromPosition, float fromRadius, Target<Pres> toTarget, float range)
            {
                return Vector2.Distance(fromPosition, PresTransformLogic.GetPosition(toTarget.Entity)) - (fromRadius + PresTransformLogic.GetRadius(fromPosition, toTarget.Entity)) <= range;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InRange2D(Entity<Pres> fromEntity, Circle toCircle, float range)
            {
                Vector2 fromPosition = PresTransformLogic.GetPosition(fromEntity);
                // The circle's centre and radius are turned into Vector2 and float by explicit
                // casts, then passed to the all-values overload.
                return InRange2D(fromPosition, PresTransformLogic.GetRadius(fromPosition, fromEntity), (Vector2) toCircle.Center, (float) toCircle.Radius, range);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InRange2D(Entity<Pres> fromEntity, Vector2 toPosition, float range)
            {
                Vector2 fromPosition = PresTransformLogic.GetPosition(fromEntity);
                // Only the source entity's radius is subtracted; the target point counts as having
                // no size.
                return Vector2.Distance(fromPosition, toPosition) - PresTransformLogic.GetRadius(fromPosition, fromEntity) <= range;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static bool InRange2D(Vector2 fromPosition, float fromRadius, Vector2 toPosition, float toRadius, float range)
            {
                // All edge overloads end in this comparison: centre distance minus the sum of
                // radii, less than or equal to range.
                return Vector2.Distance(fromPosition, toPosition) - (fromRadius + toRadius) <= range;
            }
        }
    }
}
