/*
 * Exposes the despawn scheduler and the spawned-instance set that FX policy resolvers read.
 */
namespace Carbon.Presentation.Unity
{
    using Carbon.Core.Collections;
    using Carbon.Core.Unity;

    using UnityEngine;

    public interface IFXPolicyResolverDependenciesProvider
    {
        PoolDespawnScheduler DespawnScheduler { get; }

        BBIHashSet<Object> SpawnedInstances { get; }
    }
}
