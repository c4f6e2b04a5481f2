/*
 * Lets a resolver handle an exceeded spawn limit by supplying an FX element by reference.
 */
namespace Carbon.Presentation.Unity
{
    using Carbon.Core.Unity;
    using Carbon.Core.Unity.Data;

    using UnityEngine;

    public interface IFXSpawnLimitExceedPolicyResolver
    {
        bool TryResolve(SpawnLimitExceededPolicy policy, Vector3 position, ref FXElement fxElement);
    }
}
