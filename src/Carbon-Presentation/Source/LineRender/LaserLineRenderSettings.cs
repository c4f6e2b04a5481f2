/*
 * Serializable ScriptableObject asset, created from the Carbon asset menu, that stores tuning
 * values for a laser line: fade timing, vertex density, turbulence, helix, lock and wave curves,
 * collision, and colour and alpha fading. The three multiplier methods each evaluate an optional
 * curve at a normalized position. When no curve is assigned they fall back to 1, so the base value
 * passes through unscaled.
 */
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

        /// <summary>
        /// The Range attribute only clamps the inspector slider to 0–5; values assigned from code
        /// are not clamped.
        /// </summary>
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
        /// <summary>
        /// Kept between 0 and 1 in the inspector only, like the other Range fields.
        /// </summary>
        [Range(0f, 1f)]
        public float LockCurveMultiplier;
        public float DurationInSeconds;
        public int IterationCount;
        public AnimationCurve MagnitudeDistanceCurve;
        public float Displacement;
        public AnimationCurve DisplacementCurve;
        public float WaveAmplitude;
        public float WaveFrequencyInHertz;
        public float WaveFrequencyVariance;
        public AnimationCurve WaveCurve;
        public float TurbulenceDisplacement;
        public float TurbulenceWaveAmplitude;
        public float TurbulenceRateInHertz;
        public float TurbulenceRateVariance;
        public AnimationCurve TurbulenceCurve;
        public float CollisionSkin;
        public LayerMask CollisionLayers;
        public bool ColorFade;
        public Gradient Gradient;
        public float ColorFadeSpeed;
        public bool AlphaFade;
        public float AlphaFadeSpeed;

        #endregion // Fields

        /// <summary>
        /// Evaluates DisplacementCurve at the position; for example, a linear 0→1 curve gives 0.5
        /// at position 0.5. A null curve yields 1, leaving displacement unchanged. The wave and
        /// turbulence methods below follow the same pattern.
        /// </summary>
        public float GetDisplacementMultiplier(float normalizedPosition)
        {
            return DisplacementCurve == null ? 1f : DisplacementCurve.Evaluate(normalizedPosition);
        }

        public float GetWaveMultiplier(float normalizedPosition)
        {
            return WaveCurve == null ? 1f : WaveCurve.Evaluate(normalizedPosition);
        }

        public float GetTurbulenceMultiplier(float normalizedPosition)
        {
            return TurbulenceCurve == null ? 1f : TurbulenceCurve.Evaluate(normalizedPosition);
        }
    }
}
