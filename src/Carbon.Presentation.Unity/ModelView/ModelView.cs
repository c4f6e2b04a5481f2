/*
 * Keeps the Unity side of an entity's model: a pooled component that holds a prefab, spawns or
 * adopts an instance of it, and maps that instance's renderers, submeshes and bones so other code
 * can drive them. Reserve stores the prefab, the pool manager and the attributes.
 * SpawnModelInstance or AttachModelInstance then fills Renderers and the binding maps through
 * OnModelSpawnedOrAttached, and DespawnModelInstance, DetachModelInstance or pool release empties
 * them again. Submesh states, the ghost and shield flags, the team ramp index and the material
 * override live on the component itself, so they can be set before an instance exists and are
 * reapplied whenever one is bound. Renderer index i is taken to line up with index i of the
 * prefab's own renderers and of the renderer cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Data;
using Carbon.Core.Entities;
using Carbon.Core.Pooling;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Components;
using Carbon.Simulation.Data;
using Carbon.Simulation.ModelViewTypes;
using Carbon.Simulation.Util;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class ModelView : PooledComponentBase<Pres, ModelView>
    {
        /// <summary>
        /// Passed to Bounds.Expand in GetAABBForEntity. Unity adds this amount to the box's full
        /// size, so each face moves out by half of it, 1 unit.
        /// </summary>
        public const float kAABBPadding = 2f;

        /// <summary>
        /// Initial capacity of sRendererCache, which holds one entry per distinct prefab.
        /// </summary>
        private const int kUniquePrefabEstimate = 100;
        private const int kNumExpectedRenderers = 3;
        /// <summary>
        /// Initial capacity of each pooled bone Transform collection made by
        /// CreateTransformCollection.
        /// </summary>
        public const int kNumExpectedBonesPerBinding = 3;

        private GameObject mModelInstance;
        private Animator mAnimationController;
        /// <summary>
        /// Every Renderer under the bound instance, inactive ones included, in
        /// GetComponentsInChildren order. It is empty while no instance is bound, and the material
        /// and submesh lists elsewhere are matched to it by index.
        /// </summary>
        public readonly List<Renderer> Renderers = new List<Renderer>(kNumExpectedRenderers);
        private Transform mTransform;
        private Bounds mAABounds;
        private Collider mModelCollider;
        private ModelViewAttributes mAttributes;
        private SkeletonAttributes mSkeletonAttributes;
        private Suid mFactionId;

        /// <summary>
        /// A initialized prefab of the simulation visualisation.
        /// </summary>
        private GameObject mModelPrefab;

        /// <summary>
        /// Object pool management where the individual visualisation instance can be pooled and re-used.
        /// </summary>
        private SpawnPoolManager mSpawnPoolManager;

        /// <summary>
        /// Value of the common layer index for this model (such as World,Preview Boxes,MiniMap).
        /// </summary>
        private int mRenderingLayer;

        /// <summary>
        /// Cached Renderer States as they are managed by the pool.
        /// </summary>
        private RendererCache mRendererCache;

        /// <summary>
        /// Bone transforms associated by bone type.
        /// </summary>
        private readonly Dictionary<BindableSkeletons, Collection<Transform>> mBoundBones = new Dictionary<BindableSkeletons, Collection<Transform>>();

        /// <summary>
        /// Submesh renderers are indexed by a known submesh type.
        /// </summary>
        private readonly Dictionary<SubmeshTypes, Renderer> mSubmeshes = new Dictionary<SubmeshTypes, Renderer>();

        /// <summary>
        /// Initial submesh states by submesh type.
        /// </summary>
        private readonly Dictionary<SubmeshTypes, bool> mSubmeshStates = new Dictionary<SubmeshTypes, bool>();

        /// <summary>
        /// Submesh states by submesh name.
        /// </summary>
        private readonly Dictionary<string, bool> mNamedSubmeshStates = new Dictionary<string, bool>();

        /// <summary>
        /// Original Materials ordered as per Renderer.sharedMaterials of the target renderer.
        /// </summary>
        private readonly Dictionary<Renderer, Material[]> mOriginalMaterials = new Dictionary<Renderer, Material[]>();

        /// <summary>
        /// Cache of overridden materials by target renderer.
        /// </summary>
        private readonly Dictionary<Renderer, Material[]> mOverriddenMaterials = new Dictionary<Renderer, Material[]>();

        /// <summary>
        /// Basic material property to manager instancing of submeshes by type.
        /// </summary>
        private readonly MaterialPropertyBlock mMaterialBlock = new MaterialPropertyBlock();

        /// <summary>
        /// Wireframe Outlining property passed to the shader.
        /// </summary>
        private Color mOutlineColour;

        /// <summary>
        /// Caches ghost overlay state.
        /// </summary>
        private bool mIsGhostEnabled;

        /// <summary>
        /// Caches shield overlay state.
        /// </summary>
        private bool mIsShieldEnabled;

        /// <summary>
        /// Team Ramp Index
        /// </summary>
        private int mTeamRampTextureIndex;

        /// <summary>
        /// Has the aligned aligned axis bounding box been initialized.
        /// </summary>
        private bool mAABoundsCached;

        /// <summary>
        /// The transformed AABB based on the rotation of the Model Instance.
        /// </summary>
        private Bounds mCachedAABounds;

        /// <summary>
        /// A cache of the overriden materials.
        /// </summary>
        private Material mOverriddenMaterial;

        /// <summary>
        /// Does this model view reference specialised materials.
        /// </summary>
        private bool mHasSpecializedMaterials;

        /// <summary>
        /// Shared by all ModelViews. Collections go out through ReserveTransformCollection and come
        /// back cleared through ReleaseTransformCollection.
        /// </summary>
        private static StackPool<Collection<Transform>> sBoneTransformPool;
        private static readonly List<Renderer> sRendererScratchpad;
        /// <summary>
        /// Renderer cache per prefab, with keys compared by GameObjectComparer. Reserve writes the
        /// entry for its prefab and pool release removes it, so the latest Reserve for a prefab
        /// owns that entry.
        /// </summary>
        private static readonly Dictionary<GameObject, RendererCache> sRendererCache;

        public GameObject ModelInstance { [MethodImpl(MethodImplOptions.NoInlining)] get => mModelInstance; [MethodImpl(MethodImplOptions.NoInlining)] private set => mModelInstance = value; }
        public Animator AnimationController { [MethodImpl(MethodImplOptions.NoInlining)] get => mAnimationController; [MethodImpl(MethodImplOptions.NoInlining)] private set => mAnimationController = value; }
        public Transform Transform { [MethodImpl(MethodImplOptions.NoInlining)] get => mTransform; [MethodImpl(MethodImplOptions.NoInlining)] private set => mTransform = value; }
        public Bounds AABounds { [MethodImpl(MethodImplOptions.NoInlining)] get => mAABounds; [MethodImpl(MethodImplOptions.NoInlining)] set => mAABounds = value; }
        public Collider ModelCollider { [MethodImpl(MethodImplOptions.NoInlining)] get => mModelCollider; [MethodImpl(MethodImplOptions.NoInlining)] private set => mModelCollider = value; }
        public ModelViewAttributes Attributes { [MethodImpl(MethodImplOptions.NoInlining)] get => mAttributes; [MethodImpl(MethodImplOptions.NoInlining)] private set => mAttributes = value; }
        public SkeletonAttributes SkeletonAttributes { [MethodImpl(MethodImplOptions.NoInlining)] get => mSkeletonAttributes; [MethodImpl(MethodImplOptions.NoInlining)] private set => mSkeletonAttributes = value; }

        /// <summary>
        /// Setting a material puts that one material in every material slot of every renderer.
        /// Setting null puts the recorded original materials back and reapplies the team ramp. With
        /// no instance bound the value is only stored, and OnModelSpawnedOrAttached applies it when
        /// an instance is bound.
        /// </summary>
        public Material OverriddenMaterial
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mOverriddenMaterial; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mOverriddenMaterial = value;

                // Only update the model instance if it exists.
                if (ModelInstance != null)
                {
                    if (mOverriddenMaterial != null)
                    {
                        ApplyOverriddenMaterial(mOverriddenMaterial);
                    }
                    else
                    {
                        RestoreOriginalMaterials();
                        UpdateMaterialBlock();
                    }
                }
            }
        }

        public Color OutlineColour { [MethodImpl(MethodImplOptions.NoInlining)] set => mOutlineColour = value; }

        /// <summary>
        /// Index 0 means no ramp. Every set reruns UpdateMaterialBlock, which does nothing while
        /// Renderers is empty.
        /// </summary>
        public int TeamRampIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mTeamRampTextureIndex; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mTeamRampTextureIndex = value;
                UpdateMaterialBlock();
            }
        }

        public Suid FactionId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mFactionId; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { mFactionId = value; }
        }

        /// <summary>
        /// Takes a view from the component pool and loads it for one prefab; no instance exists
        /// until a spawn or an attach. Setting TeamRampIndex to 0 goes through the setter, and
        /// because Renderers is empty at this point the block update has no effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelView Reserve(GameObject modelPrefab, SpawnPoolManager spawnPoolManager, ModelViewAttributes mvAttributes, SkeletonAttributes sAttributes)
        {
            ModelView modelView = GetFromPool();

            modelView.mModelPrefab = modelPrefab;
            modelView.mSpawnPoolManager = spawnPoolManager;
            modelView.Attributes = mvAttributes;
            modelView.SkeletonAttributes = sAttributes;

            // NameToLayer returns -1 when no layer has the given name.
            modelView.mRenderingLayer = LayerMask.NameToLayer(mvAttributes.RenderingLayer);
            modelView.TeamRampIndex = 0;

            // Cache Renderer States from Prefab.
            modelView.mRendererCache = RendererCacheUtility.RetrieveRendererCacheForModel(modelPrefab);
            // Overwrites any entry that another view stored for the same prefab.
            sRendererCache[modelPrefab] = modelView.mRendererCache;

            return modelView;
        }

        /// <summary>
        /// The despawn has to come first, because DespawnModelInstance still needs
        /// mSpawnPoolManager and mModelPrefab to find the instance's pool, and it commits its
        /// despawned event through Owner.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            DespawnModelInstance();

            if (mModelPrefab != null)
            {
                sRendererCache.Remove(mModelPrefab);
            }

            mModelPrefab = null;
            mSpawnPoolManager = null;
            AnimationController = null;
            mRenderingLayer = 0;
            Attributes = default(ModelViewAttributes);
            SkeletonAttributes = default(SkeletonAttributes);

            // Bone collections go back to the shared pool before the map is emptied, so other
            // views can reuse them.
            foreach (KeyValuePair<BindableSkeletons, Collection<Transform>> kvp in mBoundBones)
            {
                ReleaseTransformCollection(kvp.Value);
            }

            mBoundBones.Clear();
            mSubmeshes.Clear();
            mSubmeshStates.Clear();
            mNamedSubmeshStates.Clear();
            mOriginalMaterials.Clear();
            mOverriddenMaterials.Clear();
            mIsGhostEnabled = false;
            mIsShieldEnabled = false;
            Renderers.Clear();
            mAABoundsCached = false;
            mHasSpecializedMaterials = false;
            mOverriddenMaterial = null;
            ModelInstance = null;
        }

        /// <summary>
        /// Replaces the transform pool made by the static constructor with a new, empty pool, which
        /// serves all views from then on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializePooledComponentID(EntitySystem<Pres> entitySystem, PoolManager componentPools)
        {
            entitySystem.RegisterPool<ModelView>(componentPools.RequestPool<ModelView>());
            InitializeTransformPool();
        }

        /// <summary>
        /// Empties the bone pool and the shared renderer cache for every prefab.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShutdownPooledComponentID()
        {
            ShutdownTransformPool();
            sRendererCache.Clear();
        }

        /// <summary>
        /// Returns 0 both for a binding type that is not in the skeleton attributes and for one
        /// whose bones matched no transform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetTotalEndPoints(BindableSkeletons bone)
        {
            if (!mBoundBones.TryGetValue(bone, out var collection))
            {
                return 0;
            }

            return collection.Count;
        }

        /// <summary>
        /// Returns the live pooled collection, not a copy. It is cleared on despawn or detach and
        /// handed back to the pool on release, so callers should not hold on to it. Returns null
        /// when the type was never bound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Collection<Transform> GetTransformsForBoneBinding(BindableSkeletons bone)
        {
            Collection<Transform> bones;

            if (mBoundBones.TryGetValue(bone, out bones))
            {
                return bones;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RendererCache GetRendererCache()
        {
            return mRendererCache;
        }

        /// <summary>
        /// The state is cached so that BindSubmeshes can reapply it to later instances. A renderer
        /// is changed now only if that submesh type is already bound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSubmeshState(SubmeshTypes submesh, bool state)
        {
            // We want to cache submesh states for later instancing.
            if (!mSubmeshStates.ContainsKey(submesh))
            {
                mSubmeshStates.Add(submesh, state);
            }
            else
            {
                mSubmeshStates[submesh] = state;
            }

            Renderer renderer;

            if (mSubmeshes.TryGetValue(submesh, out renderer))
            {
                renderer.enabled = state;
            }
        }

        /// <summary>
        /// Only the direct children of the instance are searched. The first child whose name
        /// contains the text ends the search, even if that child has no Renderer; for example,
        /// "Hull" matches a child named "Hull_Team1". On a later spawn, BindNamedSubmeshes applies
        /// the cached state to renderers at any depth.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNamedSubmeshState(string submesh, bool state)
        {
            if (!mNamedSubmeshStates.ContainsKey(submesh))
            {
                mNamedSubmeshStates.Add(submesh, state);
            }
            else
            {
                mNamedSubmeshStates[submesh] = state;
            }

            if (ModelInstance != null)
            {
                for (int i = 0; i < ModelInstance.transform.childCount; ++i)
                {
                    Transform t = ModelInstance.transform.GetChild(i);
                    if (!t.gameObject.name.Contains(submesh))
                    {
                        continue;
                    }

                    Renderer r = t.transform.GetComponent<Renderer>();
                    if (r != null)
                    {
                        r.enabled = state;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Any existing instance is released straight to its pool without the despawn bookkeeping,
        /// and then a new one is spawned at the given pose. If the pool returns null, no bindings
        /// are made and no spawned event is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpawnModelInstance(Vector3 position, Quaternion orientation)
        {
            // Previously instantiated, so rather than optimize we destroy instance.
            if (ModelInstance != null)
            {
                mSpawnPoolManager.GetPoolForPrefab(mModelPrefab).Release(ModelInstance);
            }

            // Bind the model instance into a prefab pool.
            ModelInstance = mSpawnPoolManager.GetPoolForPrefab(mModelPrefab).Spawn(position, orientation);

            // Nothing has gone wrong spawning this instance, now we read in the various attributes.
            if (ModelInstance != null)
            {
                OnModelSpawnedOrAttached();
                Owner.CommitEvent(ModelInstanceSpawnedEvent.GetEvent(Owner));
            }
        }

        /// <summary>
        /// Adopts an instance from outside the spawn pool. It is bound the same way as a spawned
        /// one, but no spawned event is committed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AttachModelInstance(GameObject modelInstance)
        {
            ModelInstance = modelInstance;

            OnModelSpawnedOrAttached();
        }

        /// <summary>
        /// Puts the original materials back and clears the bindings, then hands the instance to the
        /// caller, who owns it from then on. The instance is not released to the pool and no event
        /// is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameObject DetachModelInstance()
        {
            GameObject modelInstance = ModelInstance;

            OnModelDespawnedOrDetached();

            ModelInstance = null;

            return modelInstance;
        }

        /// <summary>
        /// Does nothing when no instance is bound. Bindings are cleared and the original materials
        /// restored before the instance goes back to its pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DespawnModelInstance()
        {
            if (ModelInstance != null)
            {
                OnModelDespawnedOrDetached();

                mSpawnPoolManager.GetPoolForPrefab(mModelPrefab).Release(ModelInstance);
                ModelInstance = null;
                Owner.CommitEvent(ModelInstanceDespawnedEvent.GetEvent(Owner));
            }
        }

        /// <summary>
        /// The instance is captured in a local so the timer callback still has it after
        /// ModelInstance is set to null below. Unlike DespawnModelInstance, this commits no
        /// despawned event. For example, with a delay of 2 the reparent runs after 1 second and the
        /// pool release after 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DespawnModelInstanceWithDelay(float delay)
        {
            GameObject modelInstance = ModelInstance;
            Transform poolTransform = mSpawnPoolManager.GetPoolForPrefab(mModelPrefab).PoolObject.transform;

            // Make certain to aggressively repark the model instance to the pool prior to the despawn interval.
            GameTimerQueue.TimedEvent(delay * 0.5f, () => ReparentModelInstanceToPool(modelInstance, poolTransform));

            mSpawnPoolManager.GetPoolForPrefab(mModelPrefab).ReleaseWithDelay(modelInstance, delay);
            OnModelDespawnedOrDetached();
            ModelInstance = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReparentModelInstanceToPool(GameObject modelInstance, Transform poolTransform)
        {
            modelInstance.transform.parent = poolTransform;
        }

        /// <summary>
        /// The flag is recorded even when the early return fires, so a later spawn or
        /// UpdateMaterialBlock still sees it. Only renderers that are non-null and enabled change,
        /// and index i is taken to match the prefab's renderer i and the cache's entry i.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToggleGhostOverlay(bool toggle)
        {
            mIsGhostEnabled = toggle;

            // A material override keeps precedence when the overlay is switched off.
            if (!toggle && mOverriddenMaterial != null)
            {
                return;
            }

            for (int i = 0; i < Renderers.Count; ++i)
            {
                Renderer r = Renderers[i];

                // Guard against Destroyed Renderers.
                if (r == null)
                {
                    continue;
                }

                // We don't need to do any extra work, if it's not enabled.
                if (!r.enabled)
                {
                    continue;
                }

                // Do we want to assign an overlay, or retrieve the prefab default?
                r.sharedMaterials = toggle ? mModelPrefab.GetComponentsInChildren<Renderer>(true)[i].sharedMaterials : mRendererCache.RendererIndexedSharedMaterials[i];
            }
        }

        /// <summary>
        /// Follows the same steps as ToggleGhostOverlay but records the shield flag instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ToggleShieldOverlay(bool toggle)
        {
            mIsShieldEnabled = toggle;

            // A material override keeps precedence when the overlay is switched off.
            if (!toggle && mOverriddenMaterial != null)
            {
                return;
            }

            for (int i = 0; i < Renderers.Count; ++i)
            {
                Renderer r = Renderers[i];

                // Guard against Destroyed Renderers.
                if (r == null)
                {
                    continue;
                }

                // We don't need to do any extra work, if it's not enabled.
                if (!r.enabled)
                {
                    continue;
                }

                // Do we want to assign an overlay, or retrieve the prefab default?
                r.sharedMaterials = toggle ? mModelPrefab.GetComponentsInChildren<Renderer>(true)[i].sharedMaterials : mRendererCache.RendererIndexedSharedMaterials[i];
            }
        }

        /// <summary>
        /// A ramp is set only when the index is non-zero and no ghost, shield or override material
        /// is active. Otherwise, or when RampMapManager returns no texture, each renderer keeps
        /// whatever property block it already has. The single shared block is rewritten before each
        /// SetPropertyBlock call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMaterialBlock()
        {
            for (int i = 0; i < Renderers.Count; ++i)
            {
                Renderer renderer = Renderers[i];

                // Guard against Destroyed Objects.
                if (renderer == null)
                {
                    continue;
                }

                Texture2D ramp = null;
                if (mTeamRampTextureIndex != 0 && !mIsGhostEnabled && !mHasSpecializedMaterials && !mIsShieldEnabled)
                {
                    ramp = RampMapManager.GetRampForIndex(mTeamRampTextureIndex);
                }

                if (ramp == null)
                {
                    continue;
                }

                mMaterialBlock.SetTexture(TeamRampHash.TeamRampTextureId, ramp);
                renderer.SetPropertyBlock(mMaterialBlock);
            }
        }


        /// <summary>
        /// Order matters here. Renderers must be filled before the bind steps that index into it,
        /// and the originals are recorded before any override, ghost or shield materials go on, so
        /// the record holds the prefab materials. The override wins over the ghost overlay, and the
        /// ghost over the shield. The ramp update runs last so that it sees
        /// mHasSpecializedMaterials.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnModelSpawnedOrAttached()
        {
            Transform = ModelInstance.transform;
            ModelInstance.GetComponentsInChildren(true, Renderers);

            BindSubmeshes(Renderers, Attributes, mSubmeshes, mSubmeshStates);
            BindNamedSubmeshes(Renderers, mNamedSubmeshStates);
            BindBones(Transform, SkeletonAttributes, mBoundBones);
            BindOriginalMaterials();

            // Update Base Visual Properties.
            AnimationController = ModelInstance.GetComponentInChildren<Animator>();

            // The model's attachments spawn from its pools.
            foreach (var attachPrefab in ModelInstance.GetComponentsInChildren<RuntimeAttachPrefab>(true))
            {
                attachPrefab.SpawnPool = mSpawnPoolManager;
            }

            // Update Visual State.
            if (OverriddenMaterial != null)
            {
                ApplyOverriddenMaterial(OverriddenMaterial);
            }
            else if (mIsGhostEnabled)
            {
                ToggleGhostOverlay(true);
            }
            else if (mIsShieldEnabled)
            {
                ToggleShieldOverlay(true);
            }

            // Update Team Ramp.
            UpdateMaterialBlock();
        }

        /// <summary>
        /// The bone map keeps its keys and only each collection is emptied, so GetTotalEndPoints
        /// returns 0 until the next bind. Typed and named submesh states are kept for the next
        /// instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnModelDespawnedOrDetached()
        {
            RestoreOriginalMaterials();
            mOriginalMaterials.Clear();
            mOverriddenMaterials.Clear();
            mSubmeshes.Clear();
            Renderers.Clear();

            Collection<Transform>[] bones = new Collection<Transform>[mBoundBones.Count];
            mBoundBones.Values.CopyTo(bones, 0);

            for (int i = 0; i < bones.Length; ++i)
            {
                bones[i].Clear();
            }
        }

        /// <summary>
        /// Each renderer gets a fresh array with its own slot count and every slot set to the same
        /// material. Setting mHasSpecializedMaterials before UpdateMaterialBlock keeps the team
        /// ramp off. The property copy reads the prefab's first renderer and that renderer's first
        /// material, so the prefab needs at least one of each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyOverriddenMaterial(Material toUse)
        {
            for (int i = 0; i < Renderers.Count; ++i)
            {
                Renderer renderer = Renderers[i];

                // Core Material Override
                Material[] mats = new Material[renderer.sharedMaterials.Length];

                // Per Submesh Overrides
                for (int j = 0; j < mats.Length; ++j)
                {
                    mats[j] = toUse;
                }

                renderer.sharedMaterials = mats;
            }

            mHasSpecializedMaterials = true;
            UpdateMaterialBlock();

            // Process any shader-specific properties.
            AdditionalMaterialPropertyCopy(mModelPrefab.GetComponentsInChildren<Renderer>(true)[0].sharedMaterials[0], mOverriddenMaterial);
        }

        /// <summary>
        /// Records the prefab's materials, not the instance's, against each instance renderer,
        /// pairing them by index. The warning fires when the two material lists differ.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BindOriginalMaterials()
        {
            for (int i = 0; i < Renderers.Count; ++i)
            {
                Renderer r = mModelPrefab.GetComponentsInChildren<Renderer>(true)[i];

                mOriginalMaterials[Renderers[i]] = r.sharedMaterials;

                Assert.Warn(r.sharedMaterials.SequenceEqual(Renderers[i].sharedMaterials));
            }
        }

        /// <summary>
        /// mHasSpecializedMaterials is cleared inside the loop, so when no originals are recorded
        /// the flag keeps its current value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreOriginalMaterials()
        {
            foreach (KeyValuePair<Renderer, Material[]> original in mOriginalMaterials)
            {
                original.Key.sharedMaterials = original.Value;
                mHasSpecializedMaterials = false;
            }
        }

        /// <summary>
        /// Renderer i is paired with submesh attribute i, so the attribute list needs an entry for
        /// each renderer. When two renderers share a type, the later one stays in the map.
        /// Renderers without a cached state are enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BindSubmeshes(List<Renderer> modelRenderers, ModelViewAttributes attributes, Dictionary<SubmeshTypes, Renderer> submeshes, Dictionary<SubmeshTypes, bool> initialStates)
        {
            ModelSubmeshCollection submeshAttributes = attributes.Submeshes;
            for (int i = 0; i < modelRenderers.Count; ++i)
            {
                Renderer renderer = modelRenderers[i];

                // Initialise to Visible Unless Overridden.
                submeshes[submeshAttributes[i].Type] = renderer;

                bool state;
                if (initialStates.TryGetValue(submeshAttributes[i].Type, out state))
                {
                    renderer.enabled = state;
                }
                else
                {
                    renderer.enabled = true;
                }
            }
        }

        /// <summary>
        /// Each renderer takes the state of the first cached name, in dictionary order, that its
        /// own name contains. Renderers that match no name keep what BindSubmeshes set. Because
        /// this runs after BindSubmeshes, named states win over typed ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BindNamedSubmeshes(List<Renderer> modelRenderers, Dictionary<string, bool> submeshStates)
        {
            for (int k = 0; k < modelRenderers.Count; ++k)
            {
                Renderer renderer = modelRenderers[k];

                foreach (KeyValuePair<string, bool> submesh in submeshStates)
                {
                    if (!renderer.name.Contains(submesh.Key))
                    {
                        continue;
                    }

                    renderer.enabled = submesh.Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Every binding type gets a fresh pooled collection, even if no transform matches, and any
        /// earlier collection goes back to the pool. The scan covers the root and all descendants,
        /// inactive ones too. Each transform joins only the first binding whose ID appears in its
        /// name; for example, with IDs "Muzzle" then "Muzzle_L", a transform named "Muzzle_L" goes
        /// under the first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BindBones(Transform rootTransform, SkeletonAttributes skeletonAttributes, Dictionary<BindableSkeletons, Collection<Transform>> boundBones)
        {
            using (ListPool<Transform>.ListHandle workingSet = ListPool<Transform>.GetList())
            {
                // Lookup Entity Reference By ID.
                rootTransform.GetComponentsInChildren(true, workingSet.Target);

                // Initialise Bones from ID References.
                Collection<SkeletonBindingAttributes> bindingSet = skeletonAttributes.Bone;

                // Bind each bone by type name.
                for (int i = 0; i < bindingSet.Count; ++i)
                {
                    // A collection of an earlier instance goes back to the pool.
                    Collection<Transform> previous;
                    if (boundBones.TryGetValue(bindingSet[i].Type, out previous))
                    {
                        ReleaseTransformCollection(previous);
                    }

                    boundBones[bindingSet[i].Type] = ReserveTransformCollection();
                }

                // Scan for Bindings
                for (int i = 0; i < workingSet.Target.Count; ++i)
                {
                    for (int j = 0; j < bindingSet.Count; ++j)
                    {
                        if (!workingSet.Target[i].name.Contains(bindingSet[j].ID))
                        {
                            continue;
                        }

                        boundBones[bindingSet[j].Type].Add(workingSet.Target[i]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The box starts as a point at currentPosition, so it contains that point even when no
        /// renderer is enabled. For example, position (2,0,2) and one renderer spanning (0,0,0) to
        /// (4,2,4) give size (4,2,4); the padding of 2 makes it (6,4,6), with min (-1,-1,-1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bounds GetAABBForEntity(List<Renderer> modelRenderers, Vector3 currentPosition)
        {
            Bounds aabb = new Bounds(currentPosition, Vector3.zero);

            for (int i = 0; i < modelRenderers.Count; ++i)
            {
                Renderer renderer = modelRenderers[i];
                if ((renderer == null) || !renderer.enabled)
                {
                    continue;
                }

                Bounds meshBounds = modelRenderers[i].bounds;

                aabb.Encapsulate(meshBounds.min);
                aabb.Encapsulate(meshBounds.max);
            }

            aabb.Expand(kAABBPadding);
            return aabb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AdditionalMaterialPropertyCopy(Material from, Material to)
        {
            // Returns early for a null target. Texture and colour are copied only when both
            // materials have a _MainTex property.
            if (to == null)
            {
                return;
            }

            if (to.HasProperty("_MainTex") && from.HasProperty("_MainTex"))
            {
                // Copy essential properties from unit materials into the ghost materials.
                to.SetTexture("_MainTex", from.GetTexture("_MainTex"));
                to.SetColor("_Color", from.GetColor("_Color"));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            string prefabName = (mModelPrefab == null) ? "null" : mModelPrefab.name;
            string instanceName = (ModelInstance == null) ? "null" : ModelInstance.name;

            return $"Entity:{Owner.Handle.GetEntityID()} -> ModelView:{instanceName} -> Prefab:{prefabName}";
        }

        /// <summary>
        /// Called from the static constructor and again from InitializePooledComponentID. Each call
        /// starts a new, empty pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InitializeTransformPool()
        {
            sBoneTransformPool = new StackPool<Collection<Transform>>(CreateTransformCollection);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Collection<Transform> CreateTransformCollection()
        {
            return new Collection<Transform>(kNumExpectedBonesPerBinding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShutdownTransformPool()
        {
            if (sBoneTransformPool != null)
            {
                sBoneTransformPool.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Collection<Transform> ReserveTransformCollection()
        {
            return sBoneTransformPool.Reserve();
        }

        /// <summary>
        /// Clears the collection before releasing it, so a reserved collection starts empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseTransformCollection(Collection<Transform> collection)
        {
            collection.Clear();
            sBoneTransformPool.Release(collection);
        }

        /// <summary>
        /// Builds the shared bone pool and the renderer cache once for the type. GameObjectComparer
        /// decides key equality in the renderer cache.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ModelView()
        {
            InitializeTransformPool();

            sRendererScratchpad = new List<Renderer>(kNumExpectedRenderers);
            sRendererCache = new Dictionary<GameObject, RendererCache>(kUniquePrefabEstimate, new GameObjectComparer());
        }
    }
}
// EOF
