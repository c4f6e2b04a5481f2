using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The materials that override a model's own, indexed by material type.
    /// </summary>
    public sealed class ResourceMaterialAssetHolder : ScriptableObject
    {
        public enum MaterialType
        {
            kMaterialTypeVisualisationAlly,
            kMaterialTypeVisualisationEnemy
        }

        [SerializeField] private Material[] m_ModelViewMaterials;

        public Material[] ModelViewMaterials => m_ModelViewMaterials;
    }
}
