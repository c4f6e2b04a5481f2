using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// A pooled component holding the unity transform of an entity
    /// </summary>
    public sealed class TransformComponent : PooledComponentBase<Pres, TransformComponent> {
        private Transform mTransform;

        /// <summary>
        /// The unity transform of the entity
        /// </summary>
        public Transform Transform {
            [MethodImpl(Optimization.Inline)]
            get => this.mTransform;
            [MethodImpl(Optimization.Inline)]
            private set => this.mTransform = value;
        }

        /// <summary>
        /// Retrieves a component from the pool and assigns the given transform to it
        /// </summary>
        /// <param name="transform">The transform the component refers to</param>
        /// <returns>The reserved component</returns>
        [MethodImpl(Optimization.Inline)]
        public static TransformComponent Reserve(Transform transform) {
            // Reserve can hand back a recycled component, so the transform is always assigned
            // here.
            TransformComponent component = Reserve();
            component.Transform = transform;
            return component;
        }

        /// <summary>
        /// Releases the component
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        protected override void OnPoolObjectReleased() {
            // Cleared so a released component in the pool keeps no Unity transform referenced.
            this.Transform = null;
        }
    }
}
