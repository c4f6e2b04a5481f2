/*
 * Adds spawn-policy decisions to a Unity prefab pool of FX elements. Before a spawn, each
 * configured pre-spawn policy goes to the first resolver that accepts its type, and any refusal
 * stops the spawn. When the total-instance or per-frame limits are exceeded, the matching limit
 * policies go to limit resolvers, which may pick an existing element to force-despawn. The current
 * request is still refused. The resolvers get the pool's despawn scheduler and spawned-instance
 * set back through the IFXPolicyResolverDependenciesProvider members.
 */
using System;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Unity;
using Carbon.Core.Unity.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class FXElementPrefabPool : UnityPrefabPool<FXElement>, IFXPolicyResolverDependenciesProvider
    {
        /// <summary>
        /// The order sets priority: for each policy, the first resolver whose TryResolve returns
        /// true decides the outcome.
        /// </summary>
        private readonly IFXSpawnLimitExceedPolicyResolver[] mSpawnLimitExceededPolicyResolvers;
        private readonly IFXPreSpawnPolicyResolver[] mPreSpawnPolicyResolvers;

        PoolDespawnScheduler
            IFXPolicyResolverDependenciesProvider.DespawnScheduler { get { return mDespawnScheduler; } }

        BBIHashSet<UnityEngine.Object>
            IFXPolicyResolverDependenciesProvider.SpawnedInstances { get { return mSpawnedInstances; } }

        public FXElementPrefabPool(FXElement prefab, UnityObjectPoolAttributes.PoolsSpawnProperties spawnPoolProperties, CameraService cameraService) : base(prefab, spawnPoolProperties)
        {
            mSpawnLimitExceededPolicyResolvers = new IFXSpawnLimitExceedPolicyResolver[]
            {
                new DontSpawnOnLimitResolver(this),
                new RecycleOldestInstancesPolicyResolver(this),
                new RecycleFarthestInstancesPolicyResolver(this, cameraService)
            };

            mPreSpawnPolicyResolvers = new IFXPreSpawnPolicyResolver[]
            {
                new DespawnWithinRadiusPolicyResolver(this),
                new DoNotSpawnWithinRadiusPolicyResolver(this)
            };
        }

        protected override PolicyResult ProcessPreSpawnPolicy(Vector3 position)
        {
            SpawnPolicySet spawnPolicies = PoolProperties.SpawnPolicies;
            // Without a policy set, pre-spawn checks allow the spawn, but both limit paths below
            // refuse it.
            if (spawnPolicies == null)
            {
                return PolicyResult.Spawn();
            }

            foreach (var preSpawnPolicyReference in spawnPolicies.SpawnPolicies)
            {
                // Null references and objects that are not PreSpawnPolicy are skipped, not treated
                // as refusals.
                var preSpawnPolicy = preSpawnPolicyReference?.ReferenceObject as PreSpawnPolicy;
                if (preSpawnPolicy == null)
                {
                    continue;
                }

                var shouldSpawn = ResolvePreSpawnPolicy(preSpawnPolicy, position);
                if (!shouldSpawn)
                {
                    // The first refusing policy is reported, and later policies are not evaluated.
                    return PolicyResult.DontSpawn(preSpawnPolicy);
                }
            }

            return PolicyResult.Spawn();
        }

        protected override PolicyResult ProcessTotalInstancesExceeded(Vector3 position)
        {
            SpawnPolicySet spawnPolicies = PoolProperties.SpawnPolicies;
            if (spawnPolicies == null)
            {
                return PolicyResult.DontSpawn();
            }

            return ProcessLimitExceededPolicies(position, spawnPolicies.MaxInstancesLimitPolicies);
        }

        protected override PolicyResult ProcessSpawnsPerFrameExceeded(Vector3 position)
        {
            SpawnPolicySet spawnPolicies = PoolProperties.SpawnPolicies;
            if (spawnPolicies == null)
            {
                return PolicyResult.DontSpawn();
            }

            return ProcessLimitExceededPolicies(position, spawnPolicies.MaxSpawnsPerFrameLimitPolicies);
        }

        private PolicyResult ProcessLimitExceededPolicies(Vector3 position, Reference<SpawnLimitExceededPolicy>[] policies)
        {
            FXElement fxElement = null;
            SpawnLimitExceededPolicy dontSpawnPolicy = null;

            foreach (var limitExceededPolicy in policies)
            {
                var policyObj = limitExceededPolicy?.ReferenceObject as SpawnLimitExceededPolicy;
                if (policyObj == null)
                {
                    return PolicyResult.Spawn();
                }

                dontSpawnPolicy = policyObj;
                // Policies are tried in order until one yields an element to recycle. The last
                // policy tried is reported. For example, with [DontSpawnOnLimit, RecycleFarthest],
                // the first gives null, so the second runs.
                fxElement = ResolveLimitExceedPolicy(policyObj, position);

                if (fxElement != null)
                {
                    break;
                }
            }

            // With an empty policy array the loop never runs, and the result is DontSpawn with a
            // null policy.
            if (fxElement == null)
            {
                return PolicyResult.DontSpawn(dontSpawnPolicy);
            }

            // Recycling frees a slot for later requests, yet this request is still reported as
            // DontSpawn.
            fxElement.ForceDespawn();
            return PolicyResult.DontSpawn(dontSpawnPolicy);
        }

        private bool ResolvePreSpawnPolicy(PreSpawnPolicy policy, Vector3 position)
        {
            foreach (IFXPreSpawnPolicyResolver resolver in mPreSpawnPolicyResolvers)
            {
                if (resolver.TryResolve(policy, position, out bool canSpawn))
                {
                    return canSpawn;
                }
            }

            // Each policy type must have a resolver listed in the constructor, otherwise the spawn
            // attempt throws.
            throw new InvalidOperationException($"Policy resolver not found for {policy}");
        }

        private FXElement ResolveLimitExceedPolicy(SpawnLimitExceededPolicy policy, Vector3 position)
        {
            FXElement fxElement = null;
            foreach (IFXSpawnLimitExceedPolicyResolver limitPolicyResolver in mSpawnLimitExceededPolicyResolvers)
            {
                if (limitPolicyResolver.TryResolve(policy, position, ref fxElement))
                {
                    return fxElement;
                }
            }

            throw new InvalidOperationException($"Policy resolver not found for {policy}");
        }
    }
}
