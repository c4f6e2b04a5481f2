/*
 * Decides through a pre-spawn policy whether FX may spawn at a position.
 */
namespace Carbon.Presentation.Unity
{
    using Carbon.Core.Unity.Data;

    using UnityEngine;

    public interface IFXPreSpawnPolicyResolver
    {
        bool TryResolve(PreSpawnPolicy policy, Vector3 position, out bool canSpawn);
    }
}
