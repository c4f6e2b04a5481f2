/*
 * Each resolver here handles one spawn-policy type. TryResolve returns false when the policy is
 * another type, so the pool moves on to the next resolver, and true when it has decided. Pre-spawn
 * resolvers can force-despawn nearby elements or refuse a spawn near existing ones. Limit
 * resolvers name an element to recycle, or none. All of them read the pool's despawn scheduler and
 * spawned-instance set through BaseSpawnPolicyResolver.
 */
using System;
using Carbon.Core.Collections;
using Carbon.Core.Unity;
using Carbon.Core.Unity.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public abstract class BaseSpawnPolicyResolver
    {
        private readonly IFXPolicyResolverDependenciesProvider mDependenciesProvider;

        protected PoolDespawnScheduler DespawnScheduler { get { return mDependenciesProvider?.DespawnScheduler; } }
        protected BBIHashSet<UnityEngine.Object> SpawnedInstances { get { return mDependenciesProvider?.SpawnedInstances; } }

        protected BaseSpawnPolicyResolver(IFXPolicyResolverDependenciesProvider dependenciesProvider)
        {
            mDependenciesProvider = dependenciesProvider;
        }

        /// <summary>
        /// True when there is no scheduler, the element is not scheduled, or its scheduled despawn
        /// time is at or after its ForcedDespawnTime. An element due to go earlier than that is
        /// left alone.
        /// </summary>
        protected bool IsForcedSpawnDelayValid(FXElement fxElement)
        {
            return DespawnScheduler == null ||
                !DespawnScheduler.Contains(fxElement) ||
                DespawnScheduler.GetDespawnTimeForInstance(fxElement) >= fxElement.ForcedDespawnTime;
        }
    }

    public class DespawnWithinRadiusPolicyResolver : BaseSpawnPolicyResolver, IFXPreSpawnPolicyResolver
    {
        public DespawnWithinRadiusPolicyResolver(IFXPolicyResolverDependenciesProvider dependenciesProvider)
            : base(dependenciesProvider)
        {
        }

        /// <summary>
        /// Force-despawns every spawned element within the radius that passes the delay check, then
        /// always allows the new spawn.
        /// </summary>
        public bool TryResolve(PreSpawnPolicy policy, Vector3 position, out bool canSpawn)
        {
            canSpawn = true;
            FXPolicyDespawnWithinRadius despawnPolicy = policy as FXPolicyDespawnWithinRadius;

            if (despawnPolicy == null)
            {
                return false;
            }

            foreach (FXElement spawnedInstance in SpawnedInstances)
            {
                var spawnedPosition = spawnedInstance.transform.position;
                // Squared lengths are compared with SqrRadius, so a SqrRadius of 25 means 5 units.
                if ((position - spawnedPosition).sqrMagnitude > despawnPolicy.SqrRadius || !IsForcedSpawnDelayValid(spawnedInstance))
                {
                    continue;
                }

                spawnedInstance.ForceDespawn();
            }

            return true;
        }
    }

    public class DoNotSpawnWithinRadiusPolicyResolver : BaseSpawnPolicyResolver, IFXPreSpawnPolicyResolver
    {
        /// <summary>
        /// Delay state lives on the resolver and lasts across calls and spawn positions, not per
        /// instance.
        /// </summary>
        private bool mRadiusDelayInEffect;
        private float mRadiusEnableSpawnTime;

        public DoNotSpawnWithinRadiusPolicyResolver(IFXPolicyResolverDependenciesProvider dependenciesProvider)
            : base(dependenciesProvider)
        {
        }

        public bool TryResolve(PreSpawnPolicy policy, Vector3 position, out bool canSpawn)
        {
            canSpawn = true;
            FXPolicyDontSpawnWithinRadius dontSpawnPolicy = policy as FXPolicyDontSpawnWithinRadius;

            if (dontSpawnPolicy == null)
            {
                return false;
            }

            int sqrRadius = dontSpawnPolicy.SqrRadius;
            int numAllowedWithinRadius = 0;

            foreach (FXElement spawnedInstance in SpawnedInstances)
            {
                var spawnedPosition = spawnedInstance.transform.position;

                if ((position - spawnedPosition).sqrMagnitude > sqrRadius)
                {
                    continue;
                }

                // Both checks run for each instance inside the radius, so each nearby instance
                // moves both the delay state and the count.
                bool isRadiusDelayInEffect = ProcessRadiusDelayLimit(dontSpawnPolicy.RadiusDelay);
                bool isMaxInstancesReached = ProcessMaxInstancesLimit(dontSpawnPolicy.MaxInstances, ref numAllowedWithinRadius);

                if (isRadiusDelayInEffect || isMaxInstancesReached)
                {
                    canSpawn = false;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// The first call starts a window and returns false. Calls before the window ends return
        /// true, and the first call after it ends clears the state and returns false. With a delay
        /// of 2 and a first call at t=10, t=11 blocks and t=12.5 clears. With a positive delay, a
        /// second nearby instance in the same call therefore blocks at once.
        /// </summary>
        private bool ProcessRadiusDelayLimit(float radiusDelay)
        {
            float unscaledTime = Time.unscaledTime;

            if (!mRadiusDelayInEffect)
            {
                mRadiusEnableSpawnTime = unscaledTime + radiusDelay;
                mRadiusDelayInEffect = true;
            }
            else
            {
                if(unscaledTime < mRadiusEnableSpawnTime)
                {
                    return true;
                }

                mRadiusDelayInEffect = false;
            }

            return false;
        }

        private bool ProcessMaxInstancesLimit(int maxInstances, ref int numAllowedWithinRadius)
        {
            // The check runs before the increment. With a max of 2, the counts go 0→1, 1→2 and
            // 2→3, and the fourth nearby instance blocks. A max below 1 blocks the first nearby
            // instance.
            if(numAllowedWithinRadius > maxInstances || maxInstances < 1)
            {
                return true;
            }

            numAllowedWithinRadius++;
            return false;
        }
    }

    public class DontSpawnOnLimitResolver : BaseSpawnPolicyResolver, IFXSpawnLimitExceedPolicyResolver
    {
        public DontSpawnOnLimitResolver(IFXPolicyResolverDependenciesProvider dependenciesProvider)
            : base(dependenciesProvider)
        {
        }

        public bool TryResolve(SpawnLimitExceededPolicy policy, Vector3 position, ref FXElement fxElement)
        {
            // Returning true with a null element tells the pool that nothing is recycled, so the
            // spawn is refused.
            if (policy is FXPolicyDontSpawnOnLimit)
            {
                fxElement = null;
                return true;
            }

            return false;
        }
    }

    public class RecycleFarthestInstancesPolicyResolver : BaseSpawnPolicyResolver, IFXSpawnLimitExceedPolicyResolver
    {
        private readonly CameraService mCameraService;

        public RecycleFarthestInstancesPolicyResolver(IFXPolicyResolverDependenciesProvider dependenciesProvider, CameraService cameraService)
            : base(dependenciesProvider)
        {
            mCameraService = cameraService;
        }

        public bool TryResolve(SpawnLimitExceededPolicy policy, Vector3 position, ref FXElement fxElement)
        {
            FXPolicyRecycleFarthestInstances recycleFarthestPolicy = policy as FXPolicyRecycleFarthestInstances;
            if (recycleFarthestPolicy == null)
            {
                return false;
            }

            // May return null when no element qualifies, and the pool then refuses the spawn
            // without recycling.
            fxElement = GetFarthestSpawnedFX(recycleFarthestPolicy.SqrMinimumDistance);
            return true;
        }

        private FXElement GetFarthestSpawnedFX(int sqrMinimumDistance)
        {
            FXElement result = null;
            // The threshold starts at the minimum squared distance and rises with each pick. With
            // a minimum of 100 and elements at 50, 150 and 120, only 150 is chosen.
            float sqrDistance = sqrMinimumDistance;

            // Distance is measured from the gameplay camera rig's pan transform, not from the
            // spawn position.
            var gameCameraPosition = mCameraService.GameplayCameraRig.PanRig.position;

            foreach (FXElement spawnedInstance in SpawnedInstances)
            {
                var spawnedPosition = spawnedInstance.transform.position;
                var sqrDistanceFromCamera = (gameCameraPosition - spawnedPosition).sqrMagnitude;
                if (sqrDistanceFromCamera > sqrDistance && IsForcedSpawnDelayValid(spawnedInstance))
                {
                    result = spawnedInstance;
                    sqrDistance = sqrDistanceFromCamera;
                }
            }

            return result;
        }
    }
}
