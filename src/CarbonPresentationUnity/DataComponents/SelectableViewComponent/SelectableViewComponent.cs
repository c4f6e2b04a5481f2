/*
 * A pooled component holding an entity's selectable view attributes, its selection circle renderer
 * and a submesh count. Reserve stores the attributes. Release destroys the circle's game object if
 * there is one and clears the attributes.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Carbon.Core.Pooling;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public sealed partial class SelectableViewComponent : PooledComponentBase<Pres, SelectableViewComponent>
    {
        private Renderer mSelectionCircle;
        private int mSubMeshCount;
        
        /// <summary>
        /// Anyone can set SelectionCircle. SubMeshCount has a private setter.
        /// </summary>
        public Renderer SelectionCircle { [MethodImpl(MethodImplOptions.NoInlining)] get => mSelectionCircle; [MethodImpl(MethodImplOptions.NoInlining)] set => mSelectionCircle = value; }
        public int SubMeshCount { [MethodImpl(MethodImplOptions.NoInlining)] get => mSubMeshCount; [MethodImpl(MethodImplOptions.NoInlining)] private set => mSubMeshCount = value; }
        public SelectableViewAttributes Attributes { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SelectableViewComponent Reserve(SelectableViewAttributes attributes)
        {
            SelectableViewComponent selectableView = Reserve();
            selectableView.Attributes = attributes;
            return selectableView;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            DespawnSelectionCircle();
            Attributes = default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DespawnSelectionCircle()
        {
            // Unity's overloaded != also treats an already destroyed renderer as null, so only a
            // live circle is destroyed. The reference is then cleared so release cannot destroy it
            // twice.
            if (mSelectionCircle != null)
            {
                GameObjectFactory.Destroy(mSelectionCircle.gameObject);
                mSelectionCircle = null;
            }
        }
    }
}
