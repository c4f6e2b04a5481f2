/*
 * Holds the parameters for one spawn of bound FX as a pooled component. The static Reserve takes
 * an instance from the pool and sets the binding, end point, scale, tint and local offsets.
 * OnPoolObjectReleased resets every member to default, so a reused instance carries nothing from
 * its previous spawn. EntitiesWithBoundFX and FXGameObject are public fields that this class never
 * sets.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class FXBaseComponent : PooledComponentBase<Pres, FXBaseComponent>
    {
        public const int kMaxBoundFX = 6;
        
        public Collection<Entity<Pres>> EntitiesWithBoundFX;
        public BoundFXAttribute Binding { get; private set; }
        public Target<Pres> EndPoint { get; private set; }
        public float AdditionalScale { get; private set; }
        public Color AdditionalTint { get; private set; }
        public Vector3 LocalPositionOffset { get; private set; }
        public Quaternion LocalRotationOffset { get; private set; }
        public GameObject FXGameObject;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXBaseComponent Reserve(BoundFXAttribute binding, Target<Pres> endPoint, float additionalScale, Color additionalTint,
            Vector3 localPositionOffset, Quaternion localRotationOffset)
        {
            // The parameterless Reserve from the pooled base supplies the instance; the setters
            // here are private, so this overload is the only way these values get set.
            FXBaseComponent fxBaseComponent = Reserve();
            fxBaseComponent.Binding = binding;
            fxBaseComponent.EndPoint = endPoint;
            fxBaseComponent.AdditionalScale = additionalScale;
            fxBaseComponent.AdditionalTint = additionalTint;
            fxBaseComponent.LocalPositionOffset = localPositionOffset;
            fxBaseComponent.LocalRotationOffset = localRotationOffset;
            return fxBaseComponent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Each member is reset, including the two public fields, before the instance goes back
            // to the pool.
            Binding = default;
            EndPoint = default;
            EntitiesWithBoundFX = default;
            AdditionalScale = default;
            AdditionalTint = default;
            LocalPositionOffset = default;
            LocalRotationOffset = default;
            FXGameObject = default;
        }
    }
}
