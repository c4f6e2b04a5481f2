/*
 * Resolves the recycle-oldest spawn-limit policy. It scans the despawn scheduler and picks an FX
 * element from the bucket with the smallest schedule key, skipping elements already being
 * force-despawned.
 */
namespace Carbon.Presentation.Unity
{
    using Carbon.Core;
    using Carbon.Core.Unity;
    using Carbon.Core.Unity.Data;

    using Vector3 = UnityEngine.Vector3;

    public class RecycleOldestInstancesPolicyResolver : BaseSpawnPolicyResolver, IFXSpawnLimitExceedPolicyResolver
    {
        public RecycleOldestInstancesPolicyResolver(IFXPolicyResolverDependenciesProvider dependenciesProvider)
            : base(dependenciesProvider)
        {
        }

        /// <summary>
        /// This returns true whenever the policy type matches, even when no candidate is found and
        /// fxElement is set to null.
        /// </summary>
        public bool TryResolve(SpawnLimitExceededPolicy policy, Vector3 position, ref FXElement fxElement)
        {
            if (policy is FXPolicyRecycleOldestInstances)
            {
                fxElement = this.GetOldestSpawnedFX();
                return true;
            }

            return false;
        }

        private FXElement GetOldestSpawnedFX()
        {
            FXElement result = null;
            float oldestSpawnedTimestamp = float.MaxValue;

            // With no scheduler there is nothing to recycle, so the result is null.
            if (this.DespawnScheduler is null)
            {
                return null;
            }

            foreach (var schedulePair in this.DespawnScheduler.Schedule)
            {
                // A bucket is skipped only when its key is strictly larger than the best key so
                // far. For example, keys visited as 5, 3, 7 select from 5, then replace with 3,
                // then skip 7. A later bucket with an equal key still replaces the result.
                if (schedulePair.Key > oldestSpawnedTimestamp || schedulePair.Value.Count == 0)
                {
                    continue;
                }

                // Within a bucket, each qualifying element overwrites the previous one, so the
                // last qualifying element wins.
                foreach (var despawnData in schedulePair.Value)
                {
                    FXElement fxElement = despawnData.Instance as FXElement;
                    if (fxElement != null && !fxElement.ForceDespawning)
                    {
                        result = fxElement;
                        oldestSpawnedTimestamp = schedulePair.Key;
                    }
                }
            }

            return result;
        }
    }
}
