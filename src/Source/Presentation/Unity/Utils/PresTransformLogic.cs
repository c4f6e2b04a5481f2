using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Where a presentation entity stands on the ground (x, z), and how far it reaches (its shape's radius).
    /// </summary>
    public static class PresTransformLogic
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector2 GetPosition(Entity<Pres> entity)
        {
            Vector3 position = entity.GetPosition();
            return new Vector2(position.x, position.z);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetRadius(Vector2 fromPosition, Entity<Pres> entity)
        {
            var shapeAttributes = entity.GetBuffedElement<ShapeAttributes, Pres>();
            return shapeAttributes == null ? 0f : shapeAttributes.ShapeRadius;
        }
    }
}
