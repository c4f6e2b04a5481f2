using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Numerics;
using UnityEngine;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// Defines components we can use to interact with Unity Game Objects
    /// </summary>
    public static class TransformHelper {
        /// <summary>
        /// Obtains a unity transform from the entity. May be null
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public static Transform GetTransform(Entity<Pres> entity) {
            // These getters do not check IsNull. The Try variants check it before calling Has.
            if (entity.Has<TransformComponent>() == true) {
                return entity.Get<TransformComponent>().Transform;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Obtains a unity position from the entity. May be zero
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public static Vector3 GetPosition3D(Entity<Pres> entity) {
            if (entity.Has<TransformComponent>() == true) {
                return entity.Get<TransformComponent>().Transform.position;
            }
            else {
                // Zero is also a real position, so callers cannot tell a missing transform from
                // the origin. TryGetPosition3D can.
                return Vector3.zero;
            }
        }

        /// <summary>
        /// Obtains a unity position from the entity. May be zero
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public static Vector2 GetPosition2D(Entity<Pres> entity) {
            if (entity.Has<TransformComponent>() == true) {
                // The Vector3 converts implicitly to Vector2 by dropping z.
                return entity.Get<TransformComponent>().Transform.position;
            }
            else {
                return Vector2.zero;
            }
        }

        /// <summary>
        /// Attempts to get a position from the given enity
        /// </summary>
        /// <param name="entity">The entity that may contain a position</param>
        /// <param name="position">The position if found and the entity was not null, or zero</param>
        /// <returns>True if able to retrieve a position, false otherwise</returns>
        [MethodImpl(Optimization.Inline)]
        public static bool TryGetPosition3D(Entity<Pres> entity, out Vector3 position) {
            // IsNull is checked first, so Has is never called on a null entity.
            if (entity.IsNull == false && entity.Has<TransformComponent>() == true) {
                TransformComponent transformComp = entity.Get<TransformComponent>();
                position = transformComp.Transform.position;
                return true;
            }
            else {
                // Zero is written on failure because an out parameter must always be assigned.
                position = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// Attempts to get a position from the given enity
        /// </summary>
        /// <param name="entity">The entity that may contain a position</param>
        /// <param name="position">The position if found and the entity was not null, or zero</param>
        /// <returns>True if able to retrieve a position, false otherwise</returns>
        [MethodImpl(Optimization.Inline)]
        public static bool TryGetPosition2D(Entity<Pres> entity, out Vector2 position) {
            // IsNull is checked first, so Has is never called on a null entity.
            if (entity.IsNull == false && entity.Has<TransformComponent>() == true) {
                TransformComponent transformComp = entity.Get<TransformComponent>();
                position = transformComp.Transform.position;
                return true;
            }
            else {
                position = Vector2.zero;
                return false;
            }
        }
    }
}
