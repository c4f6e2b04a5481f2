using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// On a hosted FX instance: the FX entity that owns it, destroyed when the instance is despawned.
    /// </summary>
    public sealed class FXHosted : MonoBehaviour
    {
        public Entity<Pres> FXOwner;
    }
}
