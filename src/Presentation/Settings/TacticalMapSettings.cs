/*
 * Holds the inspector-assigned references for a tactical map view: its camera, unit mesh and mesh
 * orientation, fog-of-war material, frustum indicator sprite and culling mask.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

using Carbon.Core.Unity;
using Carbon.Core.Data;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Each field is private and serialized, so it is set in the Unity inspector. The properties
    /// only return the stored values, with no null checks or defaults, so an unassigned reference
    /// reads as null.
    /// </summary>
    [Serializable]
    public sealed class TacticalMapSettings
    {
        [SerializeField]
        private Camera mTacticalMapCamera;

        [SerializeField]
        private Mesh mTacticalMapUnitMesh;

        [SerializeField]
        private Vector3 mMeshOrientation;

        [SerializeField]
        private Material mFogOfWarMaterial;

        [SerializeField]
        private UIDeformableSprite mTacticalMapFrustumIndicator;
        
        /// <summary>
        /// A LayerMask is a bit set of Unity layers with one bit per layer index; layers 0 and 3
        /// give the value 9.
        /// </summary>
        [SerializeField]
        private LayerMask mTacticalMapCullingMask;

        public Camera TacticalMapCamera
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mTacticalMapCamera;
            }
        }

        public Mesh TacticalMapUnitMesh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mTacticalMapUnitMesh;
            }
        }

        public Material FogOfWarMaterial
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mFogOfWarMaterial;
            }
        }

        public Vector3 MeshOrientation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mMeshOrientation;
            }
        }

        public LayerMask TacticalMapCullingMask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mTacticalMapCullingMask;
            }
        }

        public UIDeformableSprite TacticalMapFrustumIndicator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mTacticalMapFrustumIndicator;
            }
        }
    }
}
