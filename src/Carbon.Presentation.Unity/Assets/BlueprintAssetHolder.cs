using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Art the blueprints refer to: the power grid decal of each faction.
    /// </summary>
    public sealed class BlueprintAssetHolder : ScriptableObject
    {
        [SerializeField] private Texture2D[] m_PowerGridGridDecals;

        public Texture2D[] PowerGridGridDecals => m_PowerGridGridDecals;
    }
}
