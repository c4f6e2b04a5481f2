/*
 * Builds one SpawnPoolManager for each UnityObjectPoolAttributes entry in the attribute database
 * and keeps them by target pool. The static constructor uses reflection to find the generic
 * instance method TryCreatePoolAwareSpawnPool that takes ITeamColors and a
 * SpawnPoolConfig-compatible parameter. SetUp closes that method over each entry's component type,
 * invokes it, and prewarms the pool from its asset bundle. For the FX pool, SetUp also wraps the
 * manager as FXSpawner. The attribute database and asset bundle manager must be bound before
 * SetUp. Lookups return null for any target SetUp did not fill.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed partial class CarbonUnityPoolsManager :
        ISetUp,
        IUse<IAttributeDatabase>,
        IUse<AssetBundleManager>,
        IUse<CarbonFXSpawner>
    {
        CarbonFXSpawner mFXSpawner;
        /// <summary>
        /// There is one manager per target. A later attribute entry with the same target replaces
        /// the earlier one.
        /// </summary>
        readonly Dictionary<UnityObjectPoolAttributes.TargetPool, SpawnPoolManager> mPools = new();

        IAttributeDatabase mAttributeDatabase;
        AssetBundleManager mAssetBundleManager;

        ITeamColors mTeamColors;

        public CarbonFXSpawner FXSpawner
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mFXSpawner;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mFXSpawner = value;
        }

        //----------------------------------------------------------------------
        static readonly MethodInfo kTryCreatePoolAwareSpawnPoolWithConfigMethodInfo;
        static readonly Type[] sTryCreateGenericParamsScratchArray;
        static readonly object[] sTryCreateGenericSpawnPoolArgsScratchArray;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CarbonUnityPoolsManager()
        {
            sTryCreateGenericParamsScratchArray = new Type[SpawnPoolType.TypeParameterCount];
            sTryCreateGenericSpawnPoolArgsScratchArray = new object[SpawnPoolConfig.ParameterCount];

            // Only non-public instance methods are searched, so the method found must be a private
            // or internal instance method.
            var methods = typeof(CarbonUnityPoolsManager).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic);

            foreach (var method in methods)
            {
                // ContainsGenericParameters keeps only open generic definitions, which later get
                // closed over each pool's component type.
                if (!method.ContainsGenericParameters)
                    continue;

                if (method.Name != nameof(TryCreatePoolAwareSpawnPool))
                    continue;

                var methodParams = method.GetParameters();

                // A match needs exactly two parameters: ITeamColors first, then a type for which
                // IsAssignableFromGeneric accepts SpawnPoolConfig. The first match wins because of
                // the break.
                if (methodParams.Length != 2)
                    continue;

                var firstParamType = methodParams[0].ParameterType;
                var secondParamType = methodParams[1].ParameterType;

                if (firstParamType == typeof(ITeamColors) && secondParamType.IsAssignableFromGeneric(typeof(SpawnPoolConfig)))
                {
                    kTryCreatePoolAwareSpawnPoolWithConfigMethodInfo = method;

                    break;
                }
            }

            // If no overload matched, the field stays null, and the
            // CreateGenericMethodWithParameterTypes call in SetUp would have nothing to use.
            DebugAssert.State(kTryCreatePoolAwareSpawnPoolWithConfigMethodInfo != null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float deltaTime)
        {
            UnitySystem.UpdatePools(deltaTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpawnPoolManager TryGetManagerForPoolTargetType(UnityObjectPoolAttributes.TargetPool target)
        {
            // For a target SetUp never registered, TryGetValue leaves value at null, and null is
            // returned.
            mPools.TryGetValue(target, out var value);

            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.SetUp()
        {
            var unityObjectPoolAttrs = mAttributeDatabase.Query<UnityObjectPoolAttributes>();

            foreach (var poolAttrs in unityObjectPoolAttrs)
            {
                var poolType = poolAttrs.Type;

                // Create the spawn pool manager implicitly with the type (since it's attributes)
                if (!poolType.IsAssignableFromGeneric(typeof(Component)))
                {
                    Debug.LogWarning(
                        $"[{nameof(CarbonUnityPoolsManager)}] [{nameof(ISetUp.SetUp)}] {nameof(UnityObjectPoolAttributes)} for type {poolType.GetTypeNameAndAssemblyQualifiedName()} {nameof(UnityObjectPoolAttributes.Type)} is not a Unity Component, it will be ignored.");
                    continue;
                }

                var config = new SpawnPoolConfig(poolAttrs);

                // Closes the open generic method over this entry's type, with
                // InterfaceTypeFilter.Concrete passed as the type filter.
                var tryCreatePoolAwareSpawnMethodInfo = kTryCreatePoolAwareSpawnPoolWithConfigMethodInfo
                    .CreateGenericMethodWithParameterTypes(
                        poolType, InterfaceTypeFilter.Concrete);

                // Every pool receives the same mTeamColors and a config built from its attributes.
                // Because of the as cast, a result that is not a SpawnPoolManager becomes null.
                var spawnPoolManager = tryCreatePoolAwareSpawnMethodInfo
                    .Invoke(this,
                        new object[] { mTeamColors, config }) as SpawnPoolManager;

                DebugAssert.State(spawnPoolManager != null);

                // Prewarming runs once per insertion result of the pool type. A type with no
                // insertion results is never prewarmed, and one with several prewarms the same
                // bundle that many times.
                foreach (var insertionResult in spawnPoolManager.SpawnPoolType.InsertionResults)
                {
                    DebugAssert.State(TryPrewarmPoolUsingBestGuessType(poolAttrs, spawnPoolManager),
                        $"[CarbonUnityPoolsManager] Unable to prewarm pool for Streamed Asset Descriptor {insertionResult.Descriptor.Path}");
                }

                // Only FXPool has its own action here, which is to wrap the manager in a
                // CarbonFXSpawner. All other targets go straight to registration.
                switch (poolAttrs.Target)
                {
                    case UnityObjectPoolAttributes.TargetPool.FXPool:
                        FXSpawner = new CarbonFXSpawner(spawnPoolManager);
                        break;
                    case UnityObjectPoolAttributes.TargetPool.CameraActorPool:
                        break;
                    case UnityObjectPoolAttributes.TargetPool.DecalPool:
                        break;
                    case UnityObjectPoolAttributes.TargetPool.ProjectilePool:
                        break;
                    case UnityObjectPoolAttributes.TargetPool.SoldierPool:
                        break;
                    case UnityObjectPoolAttributes.TargetPool.VehiclePool:
                        break;
                    case UnityObjectPoolAttributes.TargetPool.MultiPool:
                        break;
                }

                mPools[poolAttrs.Target] = spawnPoolManager;
            }

            // FXSpawner can also be set through IUse<CarbonFXSpawner>.Bind, so this check passes
            // if a spawner was bound even when no FXPool attribute exists.
            DebugAssert.State(FXSpawner != null); // did we get an fx spawner through the pool attribute configuration?
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.TearDown() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool TryPrewarmPoolUsingBestGuessType(UnityObjectPoolAttributes poolAttrs, SpawnPoolManager poolManager)
        {
            // With an invalid bundle ID or a prewarm amount of zero or less, nothing is prewarmed
            // and the method still reports success.
            if (poolAttrs.AssetBundleID != AssetBundleID.Invalid && poolAttrs.PrewarmAmount > 0)
            {
                var descriptorsToPrewarm
                    = mAssetBundleManager.GetStreamableAssetDescriptorsFromBundleID(poolAttrs.AssetBundleID);

                // An FX bundle with more than one asset splits the total across its assets. For
                // example, 10 across 3 descriptors gives ceil(3.33) = 4 each. Only the first
                // descriptor decides whether the bundle counts as FX.
                var prewarmCountPerAsset
                    = IsFXAsset(descriptorsToPrewarm[0]) && descriptorsToPrewarm.Count > 1
                        ? Mathf.CeilToInt((float)poolAttrs.PrewarmAmount / descriptorsToPrewarm.Count)
                        : poolAttrs.PrewarmAmount;

                // The final argument is true only for the FX target.
                if (!mAssetBundleManager.PrewarmGameObjectPoolForStreamableAssets(poolAttrs.AssetBundleID,
                    prewarmCountPerAsset, poolAttrs.Target == UnityObjectPoolAttributes.TargetPool.FXPool))
                    return false;

                // This flag is set only after the FX bundle has prewarmed successfully.
                if (poolAttrs.Target == UnityObjectPoolAttributes.TargetPool.FXPool)
                    poolManager.AllowUnfoundDescriptors = true;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool IsFXAsset(StreamableAssetDescriptor sad)
        {
            var anyFXAsset = false;

            // A descriptor that is not a BlastStreamableAssetDescriptor becomes null here, so it
            // is never treated as FX.
            var blastSad = sad as BlastStreamableAssetDescriptor;

            if (blastSad != null)
            {
                // Both VFX and AudioSound assets count as FX.
                var isVFXAsset = blastSad.AssetClass == StreamableAssetDescriptor.eAssetClass.VFX;
                var isASAsset  = blastSad.AssetClass == StreamableAssetDescriptor.eAssetClass.AudioSound;

                anyFXAsset = isVFXAsset || isASAsset;
            }

            return anyFXAsset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAttributeDatabase>.Bind(IAttributeDatabase  service) => mAttributeDatabase  = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAttributeDatabase>.Unbind(IAttributeDatabase service) => mAttributeDatabase = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetBundleManager>.Bind(AssetBundleManager  service) => mAssetBundleManager  = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetBundleManager>.Unbind(AssetBundleManager service) => mAssetBundleManager = null;

        /// <summary>
        /// Binding a spawner sets FXSpawner, and a later SetUp with an FXPool attribute replaces
        /// it. Unbinding clears it whichever way it was set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CarbonFXSpawner>.Bind(CarbonFXSpawner  service) => FXSpawner  = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<CarbonFXSpawner>.Unbind(CarbonFXSpawner service) => FXSpawner = null;
    }
}
