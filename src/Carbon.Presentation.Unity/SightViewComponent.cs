/*
 * Shows the sight radius of one entity. This pooled component stores sight, view, shape and easing
 * attributes and takes a prefab instance from a spawn pool, placed under the entity's transform.
 * It drives that instance's shader through a material property block and a unit-elevation float on
 * its material. Reserve must run first to supply the prefab, pool and parent transform.
 * SpawnSightRadius then creates the instance, and UpdateMaterialPropertyBlock and SetHeightTier
 * refresh shader values on it. Releasing the component to the pool despawns the instance and
 * clears the pool, prefab, transforms, tier and most attributes.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Numerics;
using Carbon.Core.Unity;
using Carbon.Presentation.Data;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class SightViewComponent : PooledComponentBase<Pres, SightViewComponent>
    {
        /// <summary>
        /// Turns the shape radius (and the sight height) into the full extent the shader scale
        /// expects.
        /// </summary>
        private const Single kRadiusToDiameter = 2f;
        private const Single kScaleBoostForBlending = 1.0526316f;
        /// <summary>
        /// Margin for comparing elevation to the enemy elevation limit, so values a hair above the
        /// limit are still clamped.
        /// </summary>
        private const Single kUnitElevationEpsilon = 0.01f;

        /// <summary>
        /// Instance currently shown, or null when no sight radius is spawned.
        /// </summary>
        private GameObject mSightRadiusInstance;
        /// <summary>
        /// Easing clock that the processor advances each frame and compares against the easing
        /// duration and limit.
        /// </summary>
        private Single mScaleEasingTime;
        private Easing<Single>.Parameters mScaleEasingParameters;
        private SightAttributes mAttributes;
        private SightViewAttributes mViewAttributes;
        private ShapeAttributes mShapeAttributes;
        private SightViewEasingAttributes mEasingAttributes;

        /// <summary>
        /// One block is reused for every update and cleared before it is filled, so no value
        /// carries over between calls.
        /// </summary>
        private readonly MaterialPropertyBlock mMaterialPropertyBlock = new MaterialPropertyBlock();

        /// <summary>
        /// Renderer of the current instance. It is re-read from the instance on each material
        /// update and nulled on despawn.
        /// </summary>
        private Renderer mRenderer;
        private Transform mParentTransform;
        private Transform mTransform;

        /// <summary>
        /// Last tier written to the material. SetHeightTier compares against it to skip redundant
        /// writes, and release resets it to 0.
        /// </summary>
        private UInt16 mHeightTier;

        public GameObject SightRadiusInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mSightRadiusInstance;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mSightRadiusInstance = value;
        }

        public Single ScaleEasingTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mScaleEasingTime;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => mScaleEasingTime = value;
        }

        public Easing<Single>.Parameters ScaleEasingParameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mScaleEasingParameters;

            [MethodImpl(MethodImplOptions.NoInlining)]
            set => mScaleEasingParameters = value;
        }

        public Single SightRange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAttributes.SightRange;
        }

        public Single StealthDetectionRange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAttributes.StealthDetectionRange;
        }

        /// <summary>
        /// Eased scale written by SetScale. The material's parent matrix uses TargetScale, not this
        /// value.
        /// </summary>
        public Single CurrentScale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAttributes.Scale;
        }

        public Single TargetScale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAttributes.TargetScale;
        }

        public SightAttributes Attributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAttributes;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mAttributes = value;
        }

        public SightViewAttributes ViewAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mViewAttributes;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mViewAttributes = value;
        }

        public ShapeAttributes ShapeAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mShapeAttributes;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mShapeAttributes = value;
        }

        public GameObject SightRadiusPrefab
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public SpawnPoolManager SpawnPool
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public SightViewEasingAttributes EasingAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mEasingAttributes;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mEasingAttributes = value;
        }

        private Single ShapeRadius
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mShapeAttributes.ShapeRadius;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SightViewComponent Reserve(SightAttributes attributes, SightViewAttributes viewAttributes, ShapeAttributes shapeAttributes, GameObject prefab, SpawnPoolManager spawnPool, Transform parentTransform, SightViewEasingAttributes easingAttributes)
        {
            // The component is taken from the pool before any state is set. The scale easing
            // parameters start from the easing attributes and can be replaced later through the
            // public setter.
            var component = ReserveFromPool();

            component.Attributes = attributes;
            component.ViewAttributes = viewAttributes;
            component.ShapeAttributes = shapeAttributes;
            component.SightRadiusPrefab = prefab;
            component.SpawnPool = spawnPool;
            component.EasingAttributes = easingAttributes;
            component.ScaleEasingParameters = easingAttributes.ScaleEasingParameters;

            component.mParentTransform = parentTransform;
            // This is the component's own transform. The spawned instance is parented to
            // mParentTransform instead.
            component.mTransform = component.gameObject.transform;

            return component;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Despawn runs first while the instance reference is still set. After the fields are
            // cleared, the instance could no longer be returned to its pool.
            DespawnSightRadius();

            mSightRadiusInstance = null;
            mAttributes = default(SightAttributes);
            mShapeAttributes = default(ShapeAttributes);
            SightRadiusPrefab = null;
            SpawnPool = null;
            mParentTransform = null;
            mTransform = null;
            mEasingAttributes = default(SightViewEasingAttributes);
            mHeightTier = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpawnSightRadius()
        {
            // Any existing instance is despawned first, so at most one radius instance belongs to
            // this component.
            DespawnSightRadius();

            mSightRadiusInstance = SpawnPool.GetAnyInstance(SightRadiusPrefab);
            mSightRadiusInstance.transform.SetParent(mParentTransform);
            mSightRadiusInstance.transform.localRotation = Quaternion.identity;
            // Zero local offset and identity rotation keep the radius centred on the entity's
            // transform.
            mSightRadiusInstance.transform.localPosition = Vector3.zero;

            mRenderer = mSightRadiusInstance.GetComponent<Renderer>();
            mRenderer.enabled = true;
            // Material values are written before the GameObject is activated, so it never shows
            // with old properties.
            UpdateMaterialPropertyBlock();

            mSightRadiusInstance.SetActive(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DespawnSightRadius()
        {
            // With no instance this does nothing, so repeated calls have no further effect.
            if (mSightRadiusInstance != null)
            {
                // The instance is detached from the entity before it goes back to the pool, so it
                // no longer follows the entity's transform.
                mSightRadiusInstance.transform.parent = null;
                mSightRadiusInstance.SetActive(false);
                mSightRadiusInstance.ReturnToPool();

                mSightRadiusInstance = null;
                mRenderer = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetScale(Single scale)
        {
            // This only stores the value; the material changes only when
            // UpdateMaterialPropertyBlock runs.
            mAttributes.Scale = scale;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMaterialPropertyBlock()
        {
            // Both radii and the height are doubled. For example, ShapeRadius 5 and SightHeight 3
            // give the scale vector (10, 6, 10).
            Vector3 scale = new Vector3(ShapeRadius, ViewAttributes.SightHeight, ShapeRadius) * kRadiusToDiameter;
            Matrix4x4 parentMatrix = Matrix4x4.identity;

            // Re-reads the renderer so a newly spawned instance is picked up. Without an instance,
            // the field keeps its current value.
            if (mSightRadiusInstance != null)
            {
                mRenderer = mSightRadiusInstance.GetComponent<Renderer>();
            }

            if (mRenderer != null)
            {
                // Places the shader's bounding box at the renderer's world position with no
                // rotation, scaled uniformly by TargetScale; a TargetScale of 1.5 gives a uniform
                // scale of 1.5. With no renderer, identity is used.
                parentMatrix = Matrix4x4.TRS(mRenderer.transform.position, Quaternion.identity, Vector3.one * TargetScale);
            }

            // The block is filled even without a renderer, but it reaches the renderer only when
            // one exists.
            mMaterialPropertyBlock.Clear();
            mMaterialPropertyBlock.SetMatrix(ShaderDataParam.BoundingBoxComputeBufferRotation, Matrix4x4.identity);
            mMaterialPropertyBlock.SetBuffer(ShaderDataParam.BoundingBoxComputeBufferName, ViewAttributes.ValidMainBuffer);
            mMaterialPropertyBlock.SetMatrix(ShaderDataParam.BoundingBoxComputeBufferParentMatrix, parentMatrix);
            mMaterialPropertyBlock.SetVector(ShaderDataParam.Scale, scale);

            if (mRenderer != null)
            {
                mRenderer.SetPropertyBlock(mMaterialPropertyBlock);
            }

            SetUnitElevationOnMaterial();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHeightTier(UInt16 heightTier)
        {
            // An unchanged tier skips the material write.
            if (heightTier != this.mHeightTier)
            {
                this.mHeightTier = heightTier;
                SetUnitElevationOnMaterial();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetUnitElevationOnMaterial()
        {
            // Writes to the instance's own material (renderer.material), not to the property
            // block. In Unity that call gives the renderer its own material copy.
            if (mSightRadiusInstance != null)
            {
                SightRadiusSpawnedHandler info = mSightRadiusInstance.GetComponent<SightRadiusSpawnedHandler>();
                MeshRenderer renderer = mSightRadiusInstance.GetComponent<MeshRenderer>();

                // Both the handler and a MeshRenderer must be on the instance, or nothing is
                // written.
                if (info != null && renderer != null)
                {
                    Single tierOffset = 0f;
                    Single playerElevation = mAttributes.Elevation;

                    // With tiers enabled, the elevation gains the handler's player offset, and the
                    // tier adds tier × multiplier. For example, elevation 2, offset 1, tier 3 and
                    // multiplier 0.5 give 3 plus a tier offset of 1.5.
                    if (info.HeightTierEnabled)
                    {
                        playerElevation += info.PlayerHeightOffset;
                        tierOffset = mHeightTier * info.HeightTierMultiplier;
                    }
                   
                    // Any elevation up to limit + 0.01 is replaced by min(limit, 0). With limit 1,
                    // an elevation of 3 stays 3 and 4.5 is written with the tier offset above,
                    // while an elevation of -0.5 becomes 0.
                    if (playerElevation <= (mViewAttributes.EnemyElevationLimit + kUnitElevationEpsilon))
                    {
                        playerElevation = Mathf.Min(mViewAttributes.EnemyElevationLimit, 0f);
                    }

                    renderer.material.SetFloat(ShaderDataParam.UnitElevation, playerElevation + tierOffset);
                }
            }
        }
    }
}
