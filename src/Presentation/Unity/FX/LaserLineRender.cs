/*
 * Draws a laser beam with a LineRenderer from an emission point on this object to an FX target,
 * and bends and jitters it every frame. Awake caches the line and registers OnFXElementEventPosted
 * with the sibling FXElement. A spawn event enables the line, captures the target and the gradient
 * fade values, and draws a straight beam. A despawn event hides the line. Each Update first
 * advances the colour fade, then rebuilds the beam from the target's current position: a
 * lock-curve midpoint, wave and turbulence offsets over Settings.IterationCount segments, and a
 * raycast that clips the last point. Until a spawn sets mImpactTarget, only the fade runs.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Unity;
using Carbon.Simulation;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Carbon.Presentation.Unity
{
    [RequireComponent(typeof(LineRenderer))]
    public class LaserLineRender : MonoBehaviour
    {
        [Header("Rendering")]
        [Tooltip("Material and colors for laser.")]
        public Material LaserMaterial;

        [Header("Forces and Fade")]
        [Tooltip("Shared settings for subdivision, forces and time-based fade.")]
        public LaserLineRenderSettings Settings;

        [Header("Laser Settings")]
        [Range(0f, 1024f)]
        [Tooltip("How long the laser line should be when no collision is happening.")]
        public float LaserLength;

        /// <summary>
        /// Local to this transform; EmissionPoint converts it to world space on every read, so
        /// moving or rotating the object moves the beam's start.
        /// </summary>
        [Tooltip("Emission offset for better alignment fudging.")]
        public Vector3 EmissionOffset;

        /// <summary>
        /// When the target has a visual transform this is added in that transform's local space;
        /// otherwise it is added directly to the target's world Position.
        /// </summary>
        [Tooltip("Impact offset for better alignment fudging.")]
        public Vector3 ImpactOffset;
        
        [Header("Debugs")]
        [Tooltip("Show ends of laser with a line connecting them.")]
        public bool ShowDebugSpheres = false;
        [Tooltip("Print Callback and Collision debug text.")]
        public bool PrintDebugText = false;
        
        private const FXElement.FXEvents kSpawnOnEvent   = FXElement.FXEvents.OnSpawned;
        private const FXElement.FXEvents kDespawnOnEvent = FXElement.FXEvents.OnDespawned;
        
        private readonly FXElement.FXEventPostDelegate mOnFXElementEventPosted;
                        
        /// <summary>
        /// Recomputed on each access rather than cached, so it always follows the current
        /// transform.
        /// </summary>
        private Vector3 EmissionPoint => mTransform.TransformPoint(EmissionOffset);
        private Transform mTransform;
        /// <summary>
        /// Sampled once at spawn; lets SetDefaultLinePositions use the target's world Position when
        /// the target has no Visual.
        /// </summary>
        private bool mTargetStartedAsValid = false;
        private FXTarget mImpactTarget = null;
        private Vector3 mLastHitPoint;
        private FXElement mFXElement;

        private Color mLaserColorEndLerp;
        private float mInitialStartAlpha;
        private float mInitialEndAlpha;
        
        private LineRenderer mLine;
        private Transform mImpactTransform;
        private bool mImpactActive;
        /// <summary>
        /// Time of the last spawn (or of Awake); elapsed time since then drives the lock curve, the
        /// displacement multipliers and the wave phase.
        /// </summary>
        private float mStartTime;
        /// <summary>
        /// Random 30–120 seconds added to elapsed time, so lasers that spawn together still swing
        /// and jitter out of phase.
        /// </summary>
        private float mTimeOffset;

        private Vector2 mAxisOffsetY;
        private Vector2 mAxisOffsetZ;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            InitializeLineRenderer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
            mFXElement.RemoveDisposalTrigger();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            UpdateLaserRenderer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDrawGizmos()
        {
            // Indices 0 and 1 are the two beam ends only while the line holds two points; after
            // subdivision index 1 is the first inner vertex.
            if (!ShowDebugSpheres || mLine == null || !mLine.enabled || mLine.positionCount < 2)
            {
                return;
            }
            Vector3 start = mLine.GetPosition(0);
            Gizmos.DrawSphere(start, 0.2f);
            Vector3 end = mLine.GetPosition(1);
            Gizmos.DrawSphere(end, 0.2f);
            Gizmos.DrawLine(start, end);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeLineRenderer()
        {
            mTransform = transform;
            mLine = GetComponent<LineRenderer>();
            mLine.useWorldSpace = true; // Position of line == world space origin

            // start spawn-time behavior logic
            mLine.enabled = false;
            // The line stays hidden until a spawn event; the random offsets are rolled here and
            // rolled again on each spawn.
            mStartTime = Time.time;
            RandomizeTimeOffsets();
            RandomizeAxisOffsets();

            mFXElement = GetComponent<FXElement>();
            // The callback is registered with the despawn event only, but its switch also handles
            // OnSpawned.
            mFXElement.AddDisposalTrigger(OnFXElementEventPosted, kDespawnOnEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RandomizeAxisOffsets()
        {
            mAxisOffsetY = new Vector2(35.0f, Random.Range(23.5f, 31.5f));
            mAxisOffsetZ = new Vector2(-13.0f, Random.Range(22.5f, 27.5f));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RandomizeTimeOffsets()
        {
            mTimeOffset = Random.Range(30f, 120f); // offset the time so shaking pattern is diff per laser
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFXElementEventPosted(FXElement fromElement, FXElement.FXEvents ev, FXSpawnOptions options, object data)
        {
            // Event values other than spawn and despawn fall through and change nothing.
            switch (ev)
            {
                case FXElement.FXEvents.OnSpawned:
                    DoSpawnOps(fromElement, options);
                    break;
                case FXElement.FXEvents.OnDespawned:
                    DoDespawnOps(fromElement);
                    break;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoSpawnOps(FXElement fromElement, FXSpawnOptions options)
        {
            mLine.enabled = true;
            mImpactActive = true;
            
            mStartTime = Time.time;
            if (Settings.ColorFade)
            {
                // Each shot fades again from the gradient's first alpha, towards its last colour and alpha.
                GradientColorKey[] colorKeys = Settings.Gradient.colorKeys;
                GradientAlphaKey[] alphaKeys = Settings.Gradient.alphaKeys;
                // With a single alpha key, start and end alpha are the same value, so the
                // non-AlphaFade path in TickLaserFade has nothing to move toward.
                mLaserColorEndLerp = colorKeys[colorKeys.Length - 1].color;
                mInitialStartAlpha = alphaKeys[0].alpha;
                mInitialEndAlpha = alphaKeys[alphaKeys.Length - 1].alpha;
            }
            
            mImpactTarget = options.EndPoint;
            mImpactTransform = null;
            // Validity is taken once here; UpdateLaserRenderer re-checks IsValid on every frame
            // and stops drawing when it fails.
            mTargetStartedAsValid = mImpactTarget.IsValid();
            if (mTargetStartedAsValid)
            {
                // A valid target without a Visual leaves mImpactTransform null, so positions are
                // read from the target's world Position instead.
                mImpactTransform = mImpactTarget.Visual != null ? mImpactTarget.Visual.transform : null;
            }
            // Sets positions 0 and 1 to the emission and impact points before any Update, so the
            // beam is visible even when IterationCount is zero.
            SetDefaultLinePositions();
            RandomizeTimeOffsets();
            RandomizeAxisOffsets();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoDespawnOps(FXElement fromElement)
        {
            mLine.enabled = false;
            mImpactActive = false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 GetDefaultEndPoint()
        {
            // Example: EmissionPoint (0,1,0), transform up (0,1,0) and LaserLength 10 give
            // (0,11,0).
            return EmissionPoint + mTransform.up * LaserLength;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float EvaluateLockCurve(float normalizedPosition)
        {
            float result = 1f;
            AnimationCurve lockCurve = Settings.LockCurve;
            if (lockCurve != null)
            {
                result = Mathf.Clamp01(lockCurve.Evaluate(normalizedPosition));
            }
            // Mathf.Lerp clamps its t, so a multiplier of 0 always yields 1 (full lock) and 1
            // yields the clamped curve value. Example: curve 0.4 and multiplier 0.5 give 1 + (0.4
            // − 1) × 0.5 = 0.7. A null curve yields 1 for any multiplier.
            return Mathf.Lerp(1f, result, Settings.LockCurveMultiplier);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDefaultLinePositions()
        {
            Vector3 endPosition;
            
            // Order of preference: the visual's transform, then the world position if the target
            // started valid, otherwise no beam.
            if (mImpactTransform != null)
            {
                endPosition = mImpactTransform.TransformPoint((Vector3) mImpactTarget.LocalPosition + ImpactOffset);
            }
            else if (mTargetStartedAsValid)
            {
                endPosition = (Vector3) mImpactTarget.Position + ImpactOffset;
            }
            else
            {
                // With the target cleared, UpdateLaserRenderer returns early every frame; the line
                // stays enabled and keeps whatever positions it already had.
                mImpactTarget = null;
                return; // Error happened, lets just ignore it
            }
            mLine.SetPosition(0, EmissionPoint);
            mLine.SetPosition(1, endPosition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateLaserRenderer()
        {
            // The fade runs before the target check, so colour and alpha keep changing even on
            // frames where the geometry is not rebuilt.
            TickLaserFade();

            if (mImpactTarget == null || !mImpactTarget.IsValid())
            {
                return;
            }

            Vector3 startPosition = EmissionPoint;
            float durationInSeconds = Settings.DurationInSeconds;
            float elapsedTime = (Time.time - mStartTime);
            // Example: with a 2-second duration, 0.5 s elapsed gives 0.25; anything past 2 s stays
            // at 1.
            float normalizedPosition = Mathf.Clamp01(elapsedTime / durationInSeconds);
            
            Vector3 endPosition;

            
            if (mImpactTransform == null)
            {
                endPosition = (Vector3) mImpactTarget.Position + ImpactOffset;
            }
            else
            {
                endPosition = mImpactTransform.TransformPoint((Vector3) mImpactTarget.LocalPosition + ImpactOffset);
            }

            // At a multiplier of 1 the midpoint is the impact point; at 0.7 it sits 70% of the way
            // from the emitter toward it.
            float currentMultiplier = EvaluateLockCurve(normalizedPosition);
            Vector3 midpoint = Vector3.Lerp(startPosition, endPosition, currentMultiplier);
            // When IterationCount is zero none of this runs, and the line keeps the positions set
            // by SetDefaultLinePositions.
            if (Settings.IterationCount > 0U)
            {
                // Calculate our roughness magnitude.
                float distance = Vector3.Distance(midpoint, startPosition);
                // The distance from the start to the lock-curve midpoint feeds the curve, and the
                // result is clamped to 0–1 so it only ever scales the amplitudes down.
                float magnitudeBasedOnDistance = Mathf.Clamp(Settings.MagnitudeDistanceCurve.Evaluate(distance), 0.0f, 1.0f);
                float waveAmplitude = Settings.WaveAmplitude * magnitudeBasedOnDistance;
                float turbulenceWaveAmplitude = Settings.TurbulenceWaveAmplitude * magnitudeBasedOnDistance;
                float turbulenceFrequency = (Settings.TurbulenceRateInHertz + Settings.TurbulenceRateVariance) * 2000f;
                
                // Grows linearly with distance, so longer beams swing further for the same
                // settings.
                float currentDisplacement = Settings.Displacement * distance * Settings.GetDisplacementMultiplier(normalizedPosition);
                float currentTurbulenceDisplacement = Settings.TurbulenceDisplacement * currentMultiplier;
                float additiveWaveDisplacement = (Settings.WaveFrequencyInHertz + Settings.WaveFrequencyVariance) * 10000f;
                // Elapsed time is multiplied by a sum of world coordinates, so identical lasers at
                // different positions get different wave phases; a sum of zero freezes these
                // waves.
                float scaledTime = elapsedTime * (startPosition.x + endPosition.y + endPosition.z) / (1f + Settings.TurbulenceRateInHertz);

                // Calculate time delta
                float timeDelta = elapsedTime + mTimeOffset;
                Vector3 currentAxis = mTransform.right;

                // Calculate the direction displacement vectors.
                Vector3 forwardDirection = mTransform.forward;
                Vector3 downDirection = -mTransform.up; 
                // Example: a curve value of 1 gives a base of (2.5 − 0.5) × 5 = 10; the turbulence
                // rate sum, scaled by the distance magnitude, is added on top.
                float speed = (2.5f - (0.5f * Settings.MagnitudeDistanceCurve.Evaluate(distance))) * 5 + //standard speed
                              (Settings.TurbulenceRateInHertz + Settings.TurbulenceRateVariance) *
                              magnitudeBasedOnDistance;
                // The sine on forward and the cosine on down move the midpoint around a circle of
                // radius currentDisplacement in the plane of forward and −up.
                forwardDirection *= currentDisplacement * Mathf.Sin((speed * Mathf.Rad2Deg) * timeDelta);
                downDirection *= currentDisplacement * Mathf.Cos((speed * Mathf.Rad2Deg) * timeDelta);
                midpoint += (forwardDirection + downDirection);

                // turbulence
                Vector3 turbulenceVel = CalcTurbulenceVel(timeDelta);
                midpoint += turbulenceVel;

                float offset = 0f;
                Vector3 endVertex;
                // One random direction is drawn per frame and shared by all inner vertices, so
                // they all wave along the same line, and that line changes every frame.
                Vector3 randomUnitVector = Random.insideUnitSphere;
                int iterationCount = Settings.IterationCount;
                // Vertices 0..n; for example, 4 iterations give 5 points at offsets 0.25, 0.5,
                // 0.75 and 1 after the start.
                mLine.positionCount = iterationCount + 1;

                int i = 1;
                mLine.SetPosition(0, startPosition);

                while (i <= iterationCount)
                {
                    offset = i / (float)iterationCount;
                    normalizedPosition = EvaluateLockCurve(offset);
                    endVertex = Vector3.Lerp(startPosition, midpoint, normalizedPosition);
                    Vector3 previousVertex = mLine.GetPosition(i - 1);
                    // If the lock curve maps two neighbouring offsets to nearly the same place,
                    // the vertex is snapped to exactly the previous one.
                    endVertex = Mathf.Approximately(endVertex.x, previousVertex.x) && Mathf.Approximately(endVertex.y, previousVertex.y) && Mathf.Approximately(endVertex.z, previousVertex.z) ? previousVertex : endVertex;
                    // Only inner vertices get the wave and turbulence offsets; the final vertex
                    // stays on the midpoint until the collision check below.
                    if (i != iterationCount)
                    {
                        float sin = Mathf.Sin((scaledTime * (((Settings.WaveFrequencyVariance * 10000f) + additiveWaveDisplacement) * Mathf.Deg2Rad)) + (Settings.WaveFrequencyVariance * Mathf.PI) + (offset * (Settings.WaveFrequencyInHertz + Settings.WaveFrequencyVariance)));
                        Vector3 upVector = endVertex + (randomUnitVector * (sin * currentDisplacement * (waveAmplitude / 2f) * Settings.GetWaveMultiplier(offset)));
                        // The average of the incoming and outgoing directions, crossed with the
                        // transform's right axis, gives a side vector across the beam.
                        Vector3 normalVector = ((midpoint - previousVertex).normalized + (endPosition - midpoint).normalized).normalized;
                        Vector3 crossVector = Vector3.Cross(normalVector, currentAxis);
                        crossVector = crossVector.normalized * Settings.GetTurbulenceMultiplier(offset);
                        // timeDelta includes mTimeOffset, which is at least 30, so with a variance
                        // of 30 or less the side vector is always flipped.
                        if (timeDelta >= Settings.TurbulenceRateVariance)
                        {
                            crossVector = -crossVector;
                        }

                        Vector3 turbulenceVector = upVector + (Mathf.Sin(((turbulenceFrequency * Mathf.Deg2Rad) * scaledTime) + (10f * offset)) * crossVector * currentTurbulenceDisplacement * magnitudeBasedOnDistance * turbulenceWaveAmplitude);
                        mLine.SetPosition(i, turbulenceVector);
                    }
                    else
                    {
                        mLine.SetPosition(i, endVertex);
                    }
                    i++;
                }
                
                // Check to see if we have any type of collision.
                Ray ray = new Ray(startPosition, mLine.GetPosition(mLine.positionCount - 1) - startPosition);
                float beamLength = Vector3.Distance(startPosition, mLine.GetPosition(mLine.positionCount - 1));
                if (Physics.Raycast(ray.origin, ray.direction, out RaycastHit hit, beamLength, Settings.CollisionLayers, QueryTriggerInteraction.UseGlobal))
                {
                    // After the loop i − 1 equals iterationCount, the last index. The hit point is
                    // pushed out along the surface normal by CollisionSkin, so a skin of 0.05
                    // leaves the end 0.05 units off the surface.
                    mLine.SetPosition(i - 1, hit.point + (hit.normal * Settings.CollisionSkin));
                }
                else
                {
                    // ray.direction has unit length, so this writes the last point back to where
                    // it already was, within float rounding.
                    mLine.SetPosition(i - 1, ray.origin + (ray.direction * beamLength));
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TickLaserFade()
        {
            if (Settings.ColorFade)
            {
                // The blend starts from the first colour key every frame, so the colour is a fixed
                // mix whose weight depends on frame time rather than a running fade. Example:
                // ColorFadeSpeed 0.4 at 60 fps gives t = 0.4 × (1/60 × 75) = 0.5.
                Color endColor = Settings.Gradient.colorKeys[0].color;
                Color targetEndColor = Color.Lerp(endColor, mLaserColorEndLerp, Settings.ColorFadeSpeed * (Time.deltaTime * 75));

                mLine.endColor = targetEndColor;
                mLine.startColor = new Color(targetEndColor.r, targetEndColor.g, targetEndColor.b, mInitialStartAlpha);
                if (Settings.AlphaFade)
                {
                    // Unlike the colour, this alpha accumulates across frames. Example:
                    // AlphaFadeSpeed 0.1 at 60 fps gives t = 0.125, so end alpha is multiplied by
                    // 0.875 each frame. It reaches the line through targetEndColor on the next
                    // tick.
                    mLaserColorEndLerp.a = Mathf.Lerp(mLaserColorEndLerp.a, 0, Settings.AlphaFadeSpeed * (Time.deltaTime * 75));
                }
                else
                {
                    // Without AlphaFade the start alpha eases toward the gradient's last alpha
                    // instead, using the same per-frame rate.
                    mInitialStartAlpha = Mathf.Lerp(mInitialStartAlpha, mInitialEndAlpha, Settings.AlphaFadeSpeed * (Time.deltaTime * 75));
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 CalcTurbulenceVel(float offset)
        {
            Vector3 position = Vector3.zero;

            // The three axes share one frequency (rate plus variance, in Hz) and are offset by
            // 0.33 and 0.66 time units, with y on a cosine, so they do not peak together.
            position.x = Mathf.Sin(offset * (Settings.TurbulenceRateInHertz + Settings.TurbulenceRateVariance) * Mathf.PI * 2f);
            position.y = Mathf.Cos((offset + 0.33f) * (Settings.TurbulenceRateInHertz + Settings.TurbulenceRateVariance) * Mathf.PI * 2f);
            position.z = Mathf.Sin((offset + 0.66f) * (Settings.TurbulenceRateInHertz + Settings.TurbulenceRateVariance) * Mathf.PI * 2f);

            return position;
        }
    }
}
