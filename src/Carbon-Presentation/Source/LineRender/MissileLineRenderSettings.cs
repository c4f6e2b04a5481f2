/*
 * ScriptableObject asset, created from the Carbon asset menu under a missile smoke name, that
 * holds settings for a missile trail line: point budget and emission rate, material and colours,
 * trail size and growth, turbulence, helix, wind, drag, fading and stop handling. It has no
 * methods, so every value is a public field read by whatever references the asset.
 */
namespace Carbon.Presentation.Unity
{
    using UnityEngine;

    /// <summary>
    /// A data-holding container for Carbon.Presentation.Unity.MissileLineRenderer.
    /// </summary>
    [CreateAssetMenu(fileName = "MissileSmokeRenderSettings", menuName = "Carbon/MissileSmokeRenderSettings")]
    public class MissileLineRenderSettings : ScriptableObject
    {
        /// <summary>
        /// Serializable so that the nested colour set appears in the inspector through the Colors
        /// field. It holds an original and an R variant of both the line and edge colours.
        /// </summary>
        [System.Serializable]
        public struct LineColors
        {
            public Color LineColorOriginal;
            public Color LineEdgeColorOriginal;
            public Color LineColorR;
            public Color LineEdgeColorR;
        }

        #region Fields

        /// <summary>
        /// The inspector limits MaxPoints to 0–1024 and NewPointRate to 1–2048; assignments from
        /// code bypass these limits.
        /// </summary>
        [Range(0, 1024)]
        public int MaxPoints;
        [Range(1, 2048)]
        public float NewPointRate;
        public Material LineMaterial;
        public Color StartColor;
        public Color EndColor;
        [Range(0, 3)]
        public float TrailSize;
        public float TrailGrowthRate;

        public bool EnableTurbulence;
        public float TurbulenceStrength;
        public float TurbulenceScale;
        public Vector3 TurbulenceBias;
        public float TurbulenceWindCoef;

        public bool EnableHelix;
        public float HelixStrength;
        public float HelixSpinRate;

        public bool EnableWind;
        public string WindObjectTag;
        public bool AlwaysUseWindDefault;
        public Vector3 WindDefault;
        public float WindMultiplier;
        public float Bouyancy;

        public bool EnableDrag;
        [Range(0, 10)]
        public float DragCoef;

        public bool DespawnOnStop;
        public float FadeDuration;
        public float FadeDurationRange;
        public float StopTestDelay;

        public LineColors Colors;
        public float Spawnrate;
        public float SegmentLength;
        public Vector3 Gravity;
        public float RotationRate;
        public float WindStrength;
        public float SpreadCoeficient;

        #endregion // Fields
    }
}
