/*
 * A pooled presentation component for one spawned FX. It holds the FX element, the binding that
 * places it and the local position and rotation offsets. The parameterised Reserve fills a pooled
 * instance. OnPoolObjectReleased resets every field, so a reused instance carries nothing over
 * from its last use.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Pooling;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class FXComponent : PooledComponentBase<Pres, FXComponent>
    {
        /// <summary>
        /// Element is a public field and can be replaced by any caller. Binding and the offsets can
        /// be set only through Reserve.
        /// </summary>
        public FXElement Element;
        public BoundFXAttribute Binding { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public Vector3 LocalPositionOffset { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public Quaternion LocalRotationOffset { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXComponent Reserve(FXElement element, BoundFXAttribute binding, Vector3 localPositionOffset, 
                                          Quaternion localRotationOffset)
        {
            FXComponent component = Reserve();
            component.Element = element;            
            component.Binding = binding;
            component.LocalPositionOffset = localPositionOffset;
            component.LocalRotationOffset = localRotationOffset;
            return component;
        }

        /// <summary>
        /// Reset to defaults when the instance goes back to the pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            Element = default;
            Binding = default;
            LocalPositionOffset = default;
            LocalRotationOffset = default;
        }
    }
}
