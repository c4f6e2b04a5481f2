using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A data-holding container for Carbon.Presentation.Unity.LaserLineRenderer.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu(fileName = "LaserLineRenderSettings", menuName = "Carbon/LaserLineRenderSettings")]
    public class LaserLineRenderSettings : ScriptableObject
    {
        #region Fields

        [Range(0f, 5f)]
        public float FadeTime;
        public AnimationCurve FadeCurve;
        public bool UseVertsPerUnit;
        [Range(0.1f, 4f)]
        public float VertsPerUnit;
        public bool EnableTurbulence;
        public bool UseRandomTurbulenceTimeOffset;
        public float TurbulenceStrength;
        public float TurbulenceSpeed;
        public float TurbulenceScale;
        public Vector3 TurbulenceBias;
        public bool EnableHelix;
        public bool UseRandomHelixTimeOffset;
        public float HelixSpinRate;
        public float HelixStrength;
        public bool UseLockCurve;
        public AnimationCurve LockCurve;

        #endregion // Fields
    }
}
