using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// On the sight radius prefab: whether its elevation follows the terrain's height tiers, and by how much.
    /// </summary>
    public sealed class SightRadiusSpawnedHandler : MonoBehaviour
    {
        public bool HeightTierEnabled;
        public float PlayerHeightOffset;
        public float HeightTierMultiplier;
    }
}
