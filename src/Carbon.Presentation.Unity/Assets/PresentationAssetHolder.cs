using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The models the presentation shows, indexed by model id: their prefabs, model view attributes and skeletons.
    /// </summary>
    public sealed class PresentationAssetHolder : ScriptableObject
    {
        [SerializeField] private GameObject[] m_ModelVisualisers;
        [SerializeField] private ModelViewAttributes[] m_ModelViewAttributes;
        [SerializeField] private SkeletonAttributes[] m_SkeletonAttributes;

        public GameObject[] ModelVisualisers => m_ModelVisualisers;
        public ModelViewAttributes[] ModelViewAttributes => m_ModelViewAttributes;
        public SkeletonAttributes[] SkeletonAttributes => m_SkeletonAttributes;
    }
}
