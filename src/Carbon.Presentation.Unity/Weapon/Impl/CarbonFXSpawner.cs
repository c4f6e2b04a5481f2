/*
 * Spawns pooled FXElement instances from streamed asset descriptors and ties them to transforms
 * and host entities. Callers build an FXSpawnOptions through a GetFXSpawnOptions overload, and
 * each overload starts from mRuntimeDefaultOptions. The public Spawn and
 * SpawnOffsetToTransformWithPolicy entry points load the prefab through mAssetBundleManager and
 * work out a world position and rotation from the options. They then call the private Spawn, which
 * culls against the camera frustum, takes an instance from mPrefabPool and reports it to
 * mAssetHookService. Setup must supply the pool, and the IUse Bind calls must supply the services,
 * before any spawning. OnFXDespawned tells the hook service about a despawned element and destroys
 * any owner entity recorded on its FXHosted component.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using UnityEngine.Assertions;
using Logger = Carbon.Core.Logging.Logger;

namespace Carbon.Presentation.Unity
{
    public sealed partial class CarbonFXSpawner : Carbon.Core.Services.IUse<Carbon.Core.Unity.AssetBundleManager>, Carbon.Core.Services.IUse<CameraService>, Carbon.Core.Services.IUse<Carbon.Core.Entities.EntitySystem<Pres>>, Carbon.Core.Services.IUse<IFXSpawnerService>, Carbon.Core.Services.IUse<ITeamColors>, Carbon.Core.Services.IUse<AssetHookService>
    {
        /// <summary>
        /// Pool that every spawn draws from and that Despawn returns elements to; only Setup
        /// assigns it, so spawning before Setup has no pool to use.
        /// </summary>
        private SpawnPoolManager mPrefabPool;
        private EntitySystem<Pres> mEntitySystem;
        private AssetBundleManager mAssetBundleManager;
        /// <summary>
        /// When this is null (before Bind or after Unbind), CanSpawnAtPosition skips frustum
        /// culling and allows every spawn.
        /// </summary>
        private CameraService mCamService;
        private ITeamColors mTeamColors;
        /// <summary>
        /// Shared output list for the SpawnOffsetToTransformWithPolicy overload that takes no list.
        /// It is preallocated to 64 entries, and new bindings are appended to it without any code
        /// here clearing it.
        /// </summary>
        private readonly List<FXElementTransformBinding> mScratchFXSpawnList = new List<FXElementTransformBinding>(64);
        /// <summary>
        /// Registered on every spawned instance through AddSpawnedCallback in the private Spawn.
        /// </summary>
        private readonly Action<FXElement> mFxDespawnedCallback;
        /// <summary>
        /// Starting value for every GetFXSpawnOptions overload; any field an overload does not set
        /// keeps whatever this holds.
        /// </summary>
        private FXSpawnOptions mRuntimeDefaultOptions = FXSpawnOptions.GetDefault();
        private bool mIsInitialized;

        /// <summary>
        /// Receives the hosted-FX cleanup requests that DestroyAndCleanUpHostedFX forwards.
        /// </summary>
        private IFXSpawnerService mFxSpawnerService;
        /// <summary>
        /// Told about each instance as it spawns and despawns: keyed by asset descriptor plus
        /// GameObject on spawn, and by GameObject alone on despawn.
        /// </summary>
        private AssetHookService mAssetHookService;
        
        /// <summary>
        /// Builds options with no tint or rotation override. IsBone is true only for a bone index
        /// above zero, and the index itself is not stored: 0 means no bone binding, while 3 and 7
        /// both give only IsBone = true. The ignoreStealthVisibility flag goes into IsStealthed,
        /// and ConvertFXTarget translates endPoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXSpawnOptions GetFXSpawnOptions(
            float scale = 1.0f,
            FXSpawnOptions.TransformOption positionOption = FXSpawnOptions.TransformOption.Default,
            Vector3 position = default(Vector3),
            FXSpawnOptions.TransformOption rotationOption = FXSpawnOptions.TransformOption.Default,
            Target<Pres> endPoint = default(Target<Pres>),
            int boneIndexToBind = 0,
            bool ignoreStealthVisibility = false,
            AssetContextHook assetContextHook = null)
        {
            FXSpawnOptions spawnOptions = mRuntimeDefaultOptions;
            
            spawnOptions.Scale = scale;
            spawnOptions.PositionToUse = positionOption;
            spawnOptions.PositionOverride = position;
            spawnOptions.RotationToUse = rotationOption;
            spawnOptions.EndPoint = ConvertFXTarget(endPoint);
            spawnOptions.IsBone = boneIndexToBind > 0;
            spawnOptions.IsStealthed = ignoreStealthVisibility;
            spawnOptions.AssetContextHook = assetContextHook;
            return spawnOptions;
        }
        
        /// <summary>
        /// Same as the first overload plus RotationOverride, which only takes effect when
        /// rotationOption is OverrideOffset in GetRotationFromOption or SpawnOffsetToTransform.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXSpawnOptions GetFXSpawnOptions(
            Quaternion rotation,
            float scale = 1.0f,
            FXSpawnOptions.TransformOption positionOption = FXSpawnOptions.TransformOption.Default,
            Vector3 position = default(Vector3),
            FXSpawnOptions.TransformOption rotationOption = FXSpawnOptions.TransformOption.Default,
            Target<Pres> endPoint = default(Target<Pres>),
            int boneIndexToBind = 0,
            bool ignoreStealthVisibility = false,
            AssetContextHook assetContextHook = null)
        {
            FXSpawnOptions spawnOptions = mRuntimeDefaultOptions;
            
            spawnOptions.Scale = scale;
            spawnOptions.PositionToUse = positionOption;
            spawnOptions.PositionOverride = position;
            spawnOptions.RotationToUse = rotationOption;
            spawnOptions.EndPoint = ConvertFXTarget(endPoint);
            spawnOptions.RotationOverride = rotation;
            spawnOptions.IsBone = boneIndexToBind > 0;
            spawnOptions.IsStealthed = ignoreStealthVisibility;
            spawnOptions.AssetContextHook = assetContextHook;
            return spawnOptions;
        }

        /// <summary>
        /// Same as the first overload plus a Tint value, which is only stored here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXSpawnOptions GetFXSpawnOptions(
            Color tint,
            float scale = 1.0f,
            FXSpawnOptions.TransformOption positionOption = FXSpawnOptions.TransformOption.Default,
            Vector3 position = default(Vector3),
            FXSpawnOptions.TransformOption rotationOption = FXSpawnOptions.TransformOption.Default,
            Target<Pres> endPoint = default(Target<Pres>),
            int boneIndexToBind = 0,
            bool ignoreStealthVisibility = false,
            AssetContextHook assetContextHook = null)
        {
            FXSpawnOptions spawnOptions = mRuntimeDefaultOptions;
            
            spawnOptions.Scale = scale;
            spawnOptions.PositionToUse = positionOption;
            spawnOptions.PositionOverride = position;
            spawnOptions.RotationToUse = rotationOption;
            spawnOptions.EndPoint = ConvertFXTarget(endPoint);
            spawnOptions.Tint = tint;
            spawnOptions.IsBone = boneIndexToBind > 0;
            spawnOptions.IsStealthed = ignoreStealthVisibility;
            spawnOptions.AssetContextHook = assetContextHook;
            return spawnOptions;
        }

        /// <summary>
        /// Sets both Tint and RotationOverride on top of the fields the other overloads fill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXSpawnOptions GetFXSpawnOptions(
            Color tint,
            Quaternion rotation,
            float scale = 1.0f,
            FXSpawnOptions.TransformOption positionOption = FXSpawnOptions.TransformOption.Default,
            Vector3 position = default(Vector3),
            FXSpawnOptions.TransformOption rotationOption = FXSpawnOptions.TransformOption.Default,
            Target<Pres> endPoint = default(Target<Pres>),
            int boneIndexToBind = 0,
            bool ignoreStealthVisibility = false,
            AssetContextHook assetContextHook = null)
        {
            FXSpawnOptions spawnOptions = mRuntimeDefaultOptions;
            
            spawnOptions.Scale = scale;
            spawnOptions.PositionToUse = positionOption;
            spawnOptions.PositionOverride = position;
            spawnOptions.RotationToUse = rotationOption;
            spawnOptions.EndPoint = ConvertFXTarget(endPoint);
            spawnOptions.Tint = tint;
            spawnOptions.RotationOverride = rotation;
            spawnOptions.IsBone = boneIndexToBind > 0;
            spawnOptions.IsStealthed = ignoreStealthVisibility;
            spawnOptions.AssetContextHook = assetContextHook;
            return spawnOptions;
        }

        /// <summary>
        /// Maps a Target onto an FXTarget: EndPoint becomes Point, which FromEndPoint positioning
        /// reads, and Rotation becomes Quaternion, which FromEndPoint rotation reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXTarget ConvertFXTarget(Target<Pres> endPoint)
        {
            return new FXTarget
            {
                StartPoint = endPoint.StartPoint,
                Point = endPoint.EndPoint,
                Quaternion = endPoint.Rotation
            };
        }

        /// <summary>
        /// Spawns at an explicit world pose with default options. A prefab that fails to load
        /// returns null silently here, whereas the options overload logs an error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXElement Spawn(
            StreamableAssetDescriptor assetDescriptor,
            Vector3 spawnPosition,
            Quaternion spawnOrientation)
        {
            FXElement prefab = LoadFXElementForDescriptor(assetDescriptor);
            return (null == prefab) ? null : Spawn(assetDescriptor, prefab, spawnPosition, spawnOrientation, GetFXSpawnOptions());
        }

        /// <summary>
        /// Works out the pose from the options against the loaded prefab. Default uses the prefab
        /// asset's own transform position and rotation. OverrideOffset uses the override values as
        /// absolute world values. FromEndPoint uses the end point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FXElement Spawn(StreamableAssetDescriptor assetDescriptor, FXSpawnOptions spawnOptions)
        {
            FXElement prefab = LoadFXElementForDescriptor(assetDescriptor);

            if (prefab == null)
            {
                Logger.Error($"[SpawnFX] invalid streamable prefab: {assetDescriptor.AssetPath}");
                return null;
            }

            return Spawn(assetDescriptor, prefab, GetPositionFromOption(spawnOptions, prefab),
                GetRotationFromOption(spawnOptions, prefab), spawnOptions);
        }

        /// <summary>
        /// Binds FX to transforms and collects the resulting bindings in the shared
        /// mScratchFXSpawnList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpawnOffsetToTransformWithPolicy(
            StreamableAssetDescriptor assetDescriptor,
            Collection<Transform> rootTransforms,
            Carbon.Simulation.Data.BoundFXAttribute.SpawnPolicy policy, 
            FXSpawnOptions spawnOptions)
        {
            // Only the collection reference is checked; an empty collection still passes this
            // assert, and the private overload then reads index 0.
            Assert.IsNotNull(rootTransforms, "Missing a transform to bind FX element to!");

            FXElement prefab = LoadFXElementForDescriptor(assetDescriptor);
            SpawnOffsetToTransformWithPolicy(assetDescriptor, prefab, rootTransforms, policy, mScratchFXSpawnList, spawnOptions);
        }

        /// <summary>
        /// Same as the overload above, but appends bindings to a list the caller owns instead of
        /// the scratch list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpawnOffsetToTransformWithPolicy(
            Carbon.Attributes.StreamableAssetDescriptor assetDescriptor,
            Carbon.Core.Collections.Collection<UnityEngine.Transform> rootTransforms,
            Carbon.Simulation.Data.BoundFXAttribute.SpawnPolicy policy,
            List<FXElementTransformBinding> spawnedElements,
            FXSpawnOptions spawnOptions)
        {
            FXElement prefab = LoadFXElementForDescriptor(assetDescriptor);
            SpawnOffsetToTransformWithPolicy(assetDescriptor, prefab, rootTransforms, policy, spawnedElements, spawnOptions);
        }

        /// <summary>
        /// Refuses spawns whose bounds would be off screen. Example: a prefab whose culling bounds
        /// measure 4 units on each side is tested as a 4-unit box centred on spawnPosition; if the
        /// camera cannot see that box, the private Spawn returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanSpawnAtPosition(FXElement fxPrefab, Vector3 spawnPosition)
        {
            return mCamService == null || mCamService.IsInFrustum(GetFXElementCullingBoundsAtPoint(spawnPosition, fxPrefab));
        }

        /// <summary>
        /// Gives the absolute rotation for spawns not bound to a transform. Unknown options fall
        /// back to identity here, whereas SpawnOffsetToTransform throws for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Quaternion GetRotationFromOption(Carbon.Core.Unity.FXSpawnOptions options, FXElement prefab)
        {
            switch (options.RotationToUse)
            {
                case FXSpawnOptions.TransformOption.Default:
                {
                    // Default takes the rotation authored on the prefab asset's root transform.
                    return prefab.gameObject.transform == null ? Quaternion.identity : prefab.gameObject.transform.rotation;
                }
                case FXSpawnOptions.TransformOption.OverrideOffset:
                {
                    return options.RotationOverride;
                }
                case FXSpawnOptions.TransformOption.FromEndPoint:
                {
                    return options.EndPoint.Quaternion;
                }
                default:
                {
                    return Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// Gives the absolute position for spawns not bound to a transform; it mirrors
        /// GetRotationFromOption, with Vector3.zero as the fallback for unknown options.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 GetPositionFromOption(Carbon.Core.Unity.FXSpawnOptions options, FXElement prefab)
        {
            switch (options.PositionToUse)
            {
                case FXSpawnOptions.TransformOption.Default:
                {
                    return prefab.gameObject.transform == null ? UnityEngine.Vector3.zero : prefab.gameObject.transform.position;
                }
                case FXSpawnOptions.TransformOption.OverrideOffset:
                {
                    return options.PositionOverride;
                }
                case FXSpawnOptions.TransformOption.FromEndPoint:
                {
                    return options.EndPoint.Point;
                }
                default:
                {
                    return UnityEngine.Vector3.zero;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private FXElement LoadFXElementForDescriptor(StreamableAssetDescriptor assetDescriptor)
        {
            // Callers treat a null result as a failed load.
            return mAssetBundleManager.LoadStreamableAsset<FXElement>(assetDescriptor, true);
        }

        /// <summary>
        /// Applies the spawn policy. Default spawns one instance on the first root. AllChildren
        /// spawns one on each direct child of the first root, skipping the root itself and any
        /// grandchildren. All spawns one on every root. Example: roots [A, B] where A has 3
        /// children give 1, 3 and 2 instances for the three policies. Each binding is appended to
        /// spawnedElements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SpawnOffsetToTransformWithPolicy(
            StreamableAssetDescriptor assetDescriptor,
            FXElement prefab,
            Collection<Transform> rootTransforms,
            Carbon.Simulation.Data.BoundFXAttribute.SpawnPolicy policy,
            List<FXElementTransformBinding> spawnedElements,
            FXSpawnOptions spawnOptions)
        {
            // This is read before the switch, so every policy, All included, needs at least one
            // entry.
            Transform rootBone = rootTransforms[0];

            switch (policy)
            {
                case Carbon.Simulation.Data.BoundFXAttribute.SpawnPolicy.Default:
                {
                    SpawnAndRegisterBinding(assetDescriptor, prefab, spawnedElements, spawnOptions, rootBone);
                    return;
                }
                case Carbon.Simulation.Data.BoundFXAttribute.SpawnPolicy.AllChildren:
                {
                    int childCount = rootBone.childCount;
                            
                    for (int childIndex = 0; childIndex < childCount; ++childIndex)
                    {
                        SpawnAndRegisterBinding(assetDescriptor, prefab, spawnedElements, spawnOptions, rootBone.GetChild(childIndex));
                    }

                    return;
                }
                case Carbon.Simulation.Data.BoundFXAttribute.SpawnPolicy.All:
                {
                    for (int rootIndex = 0, count = rootTransforms.Count; rootIndex < count; ++rootIndex)
                    {
                        SpawnAndRegisterBinding(assetDescriptor, prefab, spawnedElements, spawnOptions, rootTransforms[rootIndex]);
                    }

                    return;
                }
                default:
                {
                    // Unknown policies throw rather than spawning nothing.
                    throw new ArgumentOutOfRangeException("policy", policy, null);
                }
            }
        }

        /// <summary>
        /// Spawns one instance on rootBone and records the pairing. The binding is added even when
        /// the spawn returned null (culled, or prefab missing), so readers of spawnedElements must
        /// expect null elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SpawnAndRegisterBinding(
            StreamableAssetDescriptor assetDescriptor,
            FXElement prefab,
            List<FXElementTransformBinding> spawnedElements,
            FXSpawnOptions spawnOptions,
            Transform rootBone)
        {
            FXElement spawnedFX = SpawnOffsetToTransform(assetDescriptor, prefab, rootBone, spawnOptions);
            spawnedElements.Add(new FXElementTransformBinding(spawnedFX, rootBone.transform));
        }

        /// <summary>
        /// Works out the pose relative to the bound transform, then spawns. For position, Default
        /// keeps the transform's world position and FromEndPoint replaces it with the end point.
        /// OverrideOffset adds the override as a world-space offset that the transform does not
        /// rotate: a transform at (1,0,0) with override (0,2,0) gives (1,2,0). For rotation,
        /// OverrideOffset replaces the transform's rotation rather than combining with it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FXElement SpawnOffsetToTransform(StreamableAssetDescriptor assetDescriptor, FXElement prefab, Transform transform, FXSpawnOptions spawnOptions)
        {
            Vector3 pos = transform.position;
            Quaternion rot = transform.rotation;
            
            switch (spawnOptions.PositionToUse)
            {
                case FXSpawnOptions.TransformOption.Default:
                {
                    break;
                }
                case FXSpawnOptions.TransformOption.OverrideOffset:
                {
                    pos += spawnOptions.PositionOverride;
                    break;
                }
                case FXSpawnOptions.TransformOption.FromEndPoint:
                {
                    pos = spawnOptions.EndPoint.Point;
                    break;
                }
                default:
                {
                    // Unlike GetPositionFromOption, unknown options are an error for spawns bound
                    // to a transform.
                    throw new ArgumentOutOfRangeException();
                }
            }

            switch (spawnOptions.RotationToUse)
            {
                case FXSpawnOptions.TransformOption.Default:
                {
                    break;
                }
                case FXSpawnOptions.TransformOption.OverrideOffset:
                {
                    rot = spawnOptions.RotationOverride;
                    break;
                }
                case FXSpawnOptions.TransformOption.FromEndPoint:
                {
                    rot = spawnOptions.EndPoint.Quaternion;
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException("spawnOptions.RotationToUse", (string)null);
                }
            }
                        
            return Spawn(assetDescriptor, prefab, pos, rot, spawnOptions);
        }

        /// <summary>
        /// Final step of every spawn path. Culling runs before the pool is touched, so a culled
        /// spawn costs no instance. After a successful pool spawn it appends "@" and the asset path
        /// to the instance name, records the source descriptor and registers the callback field.
        /// Only then does it report the instance to the asset hook service.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FXElement Spawn(StreamableAssetDescriptor assetDescriptor, FXElement prefab, Vector3 pos, Quaternion rot, FXSpawnOptions spawnOptions)
        {
            if (prefab == null || !CanSpawnAtPosition(prefab, pos))
            {
                return null;
            }
            
            // The options are handed to the pool as spawn data; a pooled object that is not an
            // FXElement casts to null and is treated as a failed spawn.
            FXElement spawnedFX = mPrefabPool.SpawnInstance(prefab, true, pos, rot, spawnOptions) as FXElement;
            if (spawnedFX == null)
            {
                return null;
            }
            spawnedFX.gameObject.name = (spawnedFX.gameObject.name + "@" + assetDescriptor.AssetPath);
            spawnedFX.CreatedFromAsset = assetDescriptor;
            spawnedFX.AddSpawnedCallback(mFxDespawnedCallback);
            mAssetHookService.OnInstanceSpawned(assetDescriptor, spawnedFX.gameObject);
            return spawnedFX;
        }

        /// <summary>
        /// Shorter overload with no end point, zero offset and identity rotation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Entity<Pres> SpawnAndHostFXPrefab(Entity<Pres> hostEntity, BoundFXAttribute binding, bool bindImmediately, float extraScale, Color extraTint, int boneIndexToBind = 0)
        {
            return SpawnAndHostFXPrefab(hostEntity, binding, bindImmediately, Target<Pres>.None, extraScale, extraTint, UnityEngine.Vector3.zero, Quaternion.identity, boneIndexToBind);
        }

        /// <summary>
        /// Attaches bound FX to a host entity that carries an FXHostComponent. It returns null when
        /// the host lacks that component and Entity.None when the binding has no prefab asset path.
        /// Otherwise it runs AddSpawnedFX and returns the host component's entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Entity<Pres> SpawnAndHostFXPrefab(
            Entity<Pres> hostEntity,
            BoundFXAttribute binding, 
            bool bindImmediately,
            Target<Pres> endPoint,
            float extraScale,
            Color extraTint,
            Vector3 additionalOffset,
            Quaternion additionalRotation,
            int boneIndexToBind,
            AssetContextHook assetContextHook = null,
            bool ignoreStealthVisibility = false)
        {
            var fxHost = hostEntity.GetComponent<FXHostComponent>();

            // Entities whose Id is not local always get ignoreStealthVisibility = true, whatever
            // the caller passed. The binding's position and rotation settings are converted to
            // TransformOption values.
            var spawnOptions = GetFXSpawnOptions(extraScale, BoundFXAttribute.GetTransformOption(binding.PositionToUse), 
                additionalOffset, BoundFXAttribute.GetTransformOption(binding.RotationToUse), endPoint,
                boneIndexToBind, ignoreStealthVisibility || !hostEntity.Id.IsLocal, assetContextHook);
            
            // TintOverride is set separately because no GetFXSpawnOptions overload takes a
            // parameter for it.
            spawnOptions.TintOverride = extraTint;

            if (null == fxHost)
            {
                Logger.Error($"Entity {hostEntity.Id} needs an FXHostComponent to host hookable FX!");
                return null;
            }
            
            Entity<Pres> spawnedEntity;

            if (null != binding.PrefabAssetDescriptor.AssetPath)
            {
                AddSpawnedFX(fxHost, binding, bindImmediately, endPoint, spawnOptions);
                spawnedEntity = fxHost.Entity;
            }
            else
            {
                spawnedEntity = Entity<Pres>.None;
            }

            
            return spawnedEntity;
        }

        /// <summary>
        /// Notifies the asset hook first. Then, for an element that carries an FXHosted proxy, it
        /// destroys the proxy's FXOwner entity if that entity still exists, so the owner entity
        /// goes away with the element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFXDespawned(FXElement despawnedFX)
        {
            mAssetHookService.OnInstanceDespawned(despawnedFX.gameObject);
            despawnedFX.TryGetComponent<FXHosted>(out var hostingProxy);

            if (hostingProxy != null)
            {
                Entity<Pres> entityToDestroy = hostingProxy.FXOwner;
                
                if (entityToDestroy.Exists())
                {
                    mEntitySystem.DestroyEntity(entityToDestroy);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn(FXElement fxElement)
        {
            mPrefabPool.Despawn(fxElement);
        }

        /// <summary>
        /// The service cleans up first, while the host's slot for this payload still holds the
        /// element; the slot is cleared afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyAndCleanUpHostedFX(FXHostComponent fromHost, FXHostPayload hostedFXPayload)
        {
            mFxSpawnerService.DestroyAndCleanUpHostedFX(fromHost, hostedFXPayload);
            fromHost.SpawnedFX[hostedFXPayload] = null;
        }

        /// <summary>
        /// Spawns an element for the binding and stores it in the host's SpawnedFX slot keyed by
        /// the binding payload, overwriting any earlier entry for that payload. FXGameObject
        /// becomes null when the spawn returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateSpawnedFX(FXHostComponent fxHost, FXBaseComponent baseFXComponent, FXElement element, BoundFXAttribute binding, Transform transformToBind, Vector3 position, Quaternion rotation)
        {
            FXElement newFXElement = SpawnFXElement(fxHost.BlueprintAsset, element, mEntitySystem, binding,
                transformToBind, position, rotation);
            
            fxHost.SpawnedFX[binding.Payload] = newFXElement;

            baseFXComponent.FXGameObject = newFXElement?.gameObject;
        }

        /// <summary>
        /// Despawns whatever occupies the component's payload slot, then clears the slot so later
        /// lookups see null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DestroyAndCleanUpSpawnedFX(FXHostComponent fxHost, FXBaseComponent baseFXComponent)
        {
            Despawn(fxHost.SpawnedFX[baseFXComponent.Binding.Payload]);
            fxHost.SpawnedFX[baseFXComponent.Binding.Payload] = null;
        }

        /// <summary>
        /// Must run before spawning, because it provides the pool that the private Spawn and
        /// Despawn use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup(SpawnPoolManager fxPrefabPool)
        {
            mPrefabPool = fxPrefabPool;
            mIsInitialized = true;
        }

        /// <summary>
        /// Only clears the initialized flag; the pool reference from Setup is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Teardown()
        {
            mIsInitialized = false;
        }
        
        /// <summary>
        /// Keeps the element's culling extents but moves the centre to atPoint, so culling tests
        /// where the instance will appear rather than where the prefab sits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Bounds GetFXElementCullingBoundsAtPoint(Vector3 atPoint, FXElement el)
        {
            Bounds b = el.WorldCullingBounds;
            b.center = atPoint;
            return b;
        }

        /// <summary>
        /// Each Bind stores its service, and each Unbind nulls the field whichever instance is
        /// passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<AssetBundleManager>.Bind(AssetBundleManager service)
        {
            mAssetBundleManager = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<AssetBundleManager>.Unbind(AssetBundleManager service)
        {
            mAssetBundleManager = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<CameraService>.Bind(CameraService service)
        {
            mCamService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<CameraService>.Unbind(CameraService service)
        {
            mCamService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<EntitySystem<Pres>>.Bind(EntitySystem<Pres> service)
        {
            mEntitySystem = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<EntitySystem<Pres>>.Unbind(EntitySystem<Pres> service)
        {
            mEntitySystem = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<ITeamColors>.Bind(ITeamColors service)
        {
            mTeamColors = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<ITeamColors>.Unbind(ITeamColors service)
        {
            mTeamColors = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<IFXSpawnerService>.Bind(IFXSpawnerService service)
        {
            mFxSpawnerService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<IFXSpawnerService>.Unbind(IFXSpawnerService service)
        {
            mFxSpawnerService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<AssetHookService>.Bind(AssetHookService service)
        {
            mAssetHookService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<AssetHookService>.Unbind(AssetHookService service)
        {
            mAssetHookService = null;
        }
    }
}
