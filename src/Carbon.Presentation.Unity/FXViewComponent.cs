/*
 * Keeps one FX element on a pooled presentation component and ties the element's lifetime to that
 * component. Reserve takes a component from the pool and stores the element. When the pool
 * releases the component, the element is disposed and the reference is reset, so a reused
 * component starts empty.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Pairs an FX element with the Transform it belongs to. It only holds the two values.
    /// </summary>
    public struct FXElementTransformBinding
    {
        public FXElement Element;
        public Transform Transform;

        public FXElementTransformBinding(FXElement element, Transform transform)
        {
            Element = element;
            Transform = transform;
        }
    }

    /// <summary>
    /// The FX an entity shows for as long as it lives: the FX is despawned when the entity lets it go.
    /// </summary>
    public sealed class FXViewComponent : PooledComponentBase<Pres, FXViewComponent>
    {
        public FXElement Instance { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXViewComponent Reserve(FXElement instance)
        {
            FXViewComponent component = Reserve();
            component.Instance = instance;
            return component;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Dispose runs before the reset, because after Instance becomes default the element
            // can no longer be reached to dispose it.
            Instance.DisposeThis();
            Instance = default;
        }
    }
}
