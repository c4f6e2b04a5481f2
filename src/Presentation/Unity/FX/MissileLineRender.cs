/*
 * Draws a missile trail as a LineRenderer built from a shifting array of points. Each new head
 * point steps from the previous head along a helix-plus-noise direction and stops at Terrain hits.
 * Awake caches the line's own material instance, its original colours and its widths, and
 * registers a callback on the sibling FXElement that resets the trail. Update adds points on a
 * timer until a randomized 1–7 second lifetime runs out. It then shrinks the widths and disposes
 * the FXElement once the end width drops to 0.01. Any material colour change is reverted on the
 * next Update.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Carbon.Core.Unity;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;

namespace Carbon.Presentation.Unity
{
    [RequireComponent(typeof(LineRenderer))]
    public class MissileLineRender : MonoBehaviour
    {
        /// <summary>
        /// Awake also writes the material's original colours into these settings; ResetLineColors
        /// and Update compare against them.
        /// </summary>
        [SerializeField] 
        private MissileLineRenderSettings m_Settings;
        
        private const FXElement.FXEvents kSpawnOnEvent   = FXElement.FXEvents.OnSpawned;
        private const FXElement.FXEvents kDespawnOnEvent = FXElement.FXEvents.OnDespawned;
        
        private readonly FXElement.FXEventPostDelegate mOnFXElementEventPosted;
        
        /// <summary>
        /// Turns on once the randomized lifetime has elapsed, and is cleared again on each spawn.
        /// </summary>
        private bool mIsFading = false;

        private LineRenderer mLine;
        /// <summary>
        /// Index 0 is the newest (head) point; AddNextPoint shifts older points toward the end and
        /// drops the last one.
        /// </summary>
        private Vector3[] mPositions;
        private Vector3[] mDirections;
        private Material mLineMaterial;
        /// <summary>
        /// Counts points added since the last spawn and stops at MaxPoints.
        /// </summary>
        private int mNumPoints;
        private bool mAllPointsAdded;
        private Vector3 mLastPos;
        private Vector3 mLastPos2;
        private float mDespawnTimer;
        private float mNextPointTimer;
        private float mNextPointDuration;
        private float mTrailStartWidth;
        private float mTrailEndWidth;
        private float mSpawnTime;
        /// <summary>
        /// Lifetime in seconds, rolled in the range 1–7 on each spawn; no new points are added
        /// after it.
        /// </summary>
        private float mRandomizedFade;
        private float mTimeOffset;
        /// <summary>
        /// Added to the helix angle in CalcHelixVel, and only grows while fading, so the spiral
        /// shifts as the trail dies.
        /// </summary>
        private float mSpiralOffset;
        private Vector2 mAxisOffsetY;
        private Vector2 mAxisOffsetZ;
        private float mWindStrength = 0f;
        private Vector3 mWindVel;
        private GameObject mWindZoneObject = null;

        private FXElement mFXElement;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            mLine = GetComponent<LineRenderer>();
            
            // Reading .material gives this renderer its own material instance, so colour writes
            // don't touch other trails; OnDestroy destroys that instance.
            mLineMaterial = mLine.material;
            m_Settings.Colors.LineColorOriginal = mLineMaterial.GetColor("_LineColor");
            m_Settings.Colors.LineEdgeColorOriginal = mLineMaterial.GetColor("_EdgeColor");

            // Saved so each spawn can restore full width after a previous fade shrank it.
            mTrailStartWidth = mLine.startWidth;
            mTrailEndWidth = mLine.endWidth;

            mFXElement = GetComponent<FXElement>();
            // Registered with the despawn event, but the handler ignores the event type and always
            // runs OnSpawned.
            mFXElement.AddDisposalTrigger(OnFXElementEventPosted, kDespawnOnEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
            mFXElement.RemoveDisposalTrigger();
            Destroy(mLineMaterial);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update()
        {
            if ((Time.time - mSpawnTime) > mRandomizedFade) //if its been alive longer than it should then it can start fading, removing any missiles that are alive too long
                mIsFading = true;
            
            // A point is added only when the timer has passed the interval, arrays exist, and the
            // trail is not yet full; the timer is reset even when the lifetime check below skips
            // the add.
            if (mNextPointTimer > mNextPointDuration && mPositions != null && !mAllPointsAdded)
            {
                if ((Time.time - mSpawnTime) < mRandomizedFade) //only add more points if its still slated to be active
                    AddNextPoint(mLastPos, CalcHelixVel() + CalcTurbulenceVel(m_Settings.WindStrength, m_Settings.SpreadCoeficient));
                
                mNextPointTimer = 0f;
            }
            else
                mNextPointTimer += Time.deltaTime;



            // AddNextPoint already uploads positions; this pushes them again only when mLastPos
            // moved since the previous frame.
            if (mLastPos != mLastPos2)
                mLine.SetPositions(mPositions);

            if (mIsFading)
            {
                // Advances the helix phase by a random 1–3 radians per second, rolled anew each
                // frame.
                mSpiralOffset += Time.deltaTime * Random.Range(1f, 3f);
                if (Mathf.Approximately(mLine.startWidth, mLine.endWidth))
                {
                    // Mathf.Lerp clamps t to 1. At 60 fps, deltaTime × 75 is 1.25, so the width
                    // reaches 0 in one frame; at 150 fps t is 0.5 and the width halves each frame.
                    mLine.startWidth = Mathf.Lerp(mLine.startWidth, 0, 1f * (Time.deltaTime * 75f));
                    mLine.endWidth = Mathf.Lerp(mLine.endWidth, 0f, 1f * (Time.deltaTime * 75f));
                }
                else
                {
                    mLine.startWidth = Mathf.Lerp(mLine.startWidth, 0, 1f * (Time.deltaTime * 75f));
                    mLine.endWidth = Mathf.Lerp(mLine.endWidth, 0f, 1f * (Time.deltaTime * 75f));
                }
                // The FXElement is disposed once the end width is at or below 0.01; the start
                // width is not checked.
                if (mLine.endWidth <= 0.01f)
                    mFXElement.DisposeThis();
            }

            mLastPos2 = mLastPos;

            // Any tint applied by SetLineColors lasts only until the next Update, which sees the
            // difference and restores the originals.
            if (mLineMaterial.GetColor("_LineColor") != m_Settings.Colors.LineColorOriginal || mLineMaterial.GetColor("_EdgeColor") != m_Settings.Colors.LineEdgeColorOriginal)
                ResetLineColors();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFXElementEventPosted(FXElement fromElement, FXElement.FXEvents ev, FXSpawnOptions options, object data)
        {
            OnSpawned();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetLineColors()
        {
            //Set color for Result
            //Set color of glow
            mLineMaterial.SetColor("_LineColor", m_Settings.Colors.LineColorR);
            //Set color of edge lines
            mLineMaterial.SetColor("_EdgeColor", m_Settings.Colors.LineEdgeColorR);

            mLineMaterial.SetFloat("_Smoothness", 5f);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetLineColors()
        {
            //Set color for Result
            //Set color of glow
            mLineMaterial.SetColor("_LineColor", m_Settings.Colors.LineColorOriginal);
            //Set color of edge lines
            mLineMaterial.SetColor("_EdgeColor", m_Settings.Colors.LineEdgeColorOriginal);

            mLineMaterial.SetFloat("_Smoothness", 5f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSpawned()
        {
            // Time base for the lifetime check and for the noise in CalcTurbulenceVel.
            mSpawnTime = Time.time;

            RandomizeAxisOffsets();
            // ResetLineRendererPoints sets mNextPointDuration and RandomizeDuration then
            // overwrites it, so this order decides which interval is used.
            ResetLineRendererPoints();
            RandomizeDuration();
            
            // reset side effects
            mLine.startWidth = mTrailStartWidth;
            mLine.endWidth = mTrailEndWidth;
            // Width and fade state are reset last so a reused instance starts thick and not
            // fading.
            mIsFading = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetLineRendererPoints()
        {
            const uint kLinePointCountRepeat = 1;
            
            mLine.positionCount = m_Settings.MaxPoints;
            mLine.SetPositions(Array.Empty<Vector3>());

            // New zeroed arrays on every spawn discard the previous trail; the first head point
            // steps out from the zero vector.
            mDirections = new Vector3[m_Settings.MaxPoints];
            
            mPositions = new Vector3[m_Settings.MaxPoints];

            mNumPoints = 0;
            mNextPointTimer = 0.0f;
            // Example: MaxPoints 100 and Spawnrate 50 give 0.01 / 2 = 0.005 seconds between
            // points.
            mNextPointDuration = 0.01f / (m_Settings.MaxPoints / m_Settings.Spawnrate);

            // Runs once, seeding one head point before the first upload.
            for (uint i = 0; i < kLinePointCountRepeat; i++)
            {
                AddNextPoint(mLastPos, CalcHelixVel() + CalcTurbulenceVel(m_Settings.WindStrength, m_Settings.SpreadCoeficient));
            }
            UpdateLinePositions();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateLinePositions()
        {
            mLine.SetPositions(mPositions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddNextPoint(Vector3 pos, Vector3 dir)
        {
            // Copies each point one slot toward the end; afterwards slots 0 and 1 both hold the
            // old head, and slot 0 is replaced below.
            for (int i = m_Settings.MaxPoints - 1; i >= 0; i--)
            {
                if (i > 0)
                {
                    mPositions[i] = mPositions[i - 1];
                }
            }
            for (int i = m_Settings.MaxPoints - 1; i >= 0; i--)
            {
                if (i > 0)
                {
                    mDirections[i] = mDirections[i - 1];
                }
            }
           
            Vector3 normalized = dir.normalized;
            // The cast starts at the old head and checks only the "Terrain" and "GAB_LAYER_TILE"
            // layers, reaching at most SegmentLength.
            Physics.Raycast(new Ray(mPositions[0], normalized), out var rayout, m_Settings.SegmentLength, LayerMask.GetMask("Terrain", "GAB_LAYER_TILE"));

            mDirections[0] = normalized;

            // On a miss the out hit stays default, so a zero normal is taken to mean nothing was
            // hit.
            if (rayout.normal != Vector3.zero)
            {
                mPositions[0] = rayout.point;
            }
            else
            {
                // Example: head (0,0,0), dir (0,2,0) and SegmentLength 0.5 with no hit give a new
                // head at (0,0.5,0).
                mPositions[0] = mPositions[0] + mDirections[0] * m_Settings.SegmentLength;
            }

            UpdateLinePositions();

            // After MaxPoints adds the count stops growing while older points keep falling off the
            // end.
            if (mNumPoints < m_Settings.MaxPoints)
            {
                mNumPoints++;
            }
            mLastPos = pos;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePositions()
        {
            if (mLastPos != null)
            {
                for (int i = 0; i < mNumPoints; i++)
                {
                    // Each stored point drifts by −Gravity × deltaTime per call, and mLastPos
                    // drifts the same way.
                    mPositions[i] += m_Settings.Gravity * (-1 * Time.deltaTime);
                }
                mLastPos += m_Settings.Gravity * (-1 * Time.deltaTime);

                // Once full, this flag stops Update from adding further points.
                if (mNumPoints >= m_Settings.MaxPoints)
                {
                    mAllPointsAdded = true;
                }
            }
            else
            {
                mLastPos = Vector3.zero;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetPropertyValue(string memberName, Type type, Component c)
        {
            // Looks for an instance field first, then an instance property (public or not), and
            // returns null if neither exists; static members are not searched.
            FieldInfo field = type.GetField(memberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null)
            {
                return field.GetValue(c);
            }

            PropertyInfo property = type.GetProperty(memberName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property != null)
            {
                return property.GetValue(c, null);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TestHasStopped()
        {
            if (mNumPoints >= m_Settings.MaxPoints / 25)
            {
                Vector3 vector3 = mPositions[0] - mPositions[mNumPoints];
                if (mLine.positionCount > 0)
                {
                    vector3 = mPositions[0] - mPositions[mLine.positionCount - 1];
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RandomizeAxisOffsets()
        {
        } 

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RandomizeDuration()
        {
            mRandomizedFade = Random.Range(1f, 7f);
            // Random.Range with ints returns 10–39. Example: MaxPoints 140 with Spawnrate 50 + 20
            // gives 0.01 / (140 / 70) = 0.005 seconds.
            mNextPointDuration = 0.01f / (m_Settings.MaxPoints / (m_Settings.Spawnrate + Random.Range(10, 40)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyWind()
        {
            if (mWindZoneObject != null)
            {
                Destroy(mWindZoneObject);
            }

            // Each call destroys the previous wind object and creates a new one, so at most one
            // exists per trail.
            mWindZoneObject = new GameObject("WindZone", typeof(WindZone));
            WindZone windZone = mWindZoneObject.GetComponent<WindZone>();
            windZone.windMain = mWindStrength;
            // Faces opposite to mWindVel, starting from the position recorded last frame.
            windZone.transform.rotation = Quaternion.LookRotation(-mWindVel);
            windZone.transform.position = mLastPos2;

            // Example: strength 25 runs 25 steps of 2.5 units, placing the zone 62.5 units ahead
            // along its forward axis.
            for (int i = 0; i < windZone.windMain; i++)
            {
                windZone.transform.position = windZone.transform.position + windZone.transform.forward * (mWindStrength / 10);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyWindSettings(float baseStr, Vector3 direction)
        {
            mWindVel = direction;
            // Stored for ApplyWind, which reads both values.
            mWindStrength = baseStr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 CalcTurbulenceVel(float windStr, float spreadCoef)
        {
            // Noise time is time since spawn scaled by windStr, so a windStr of 0 holds the first
            // argument at zero; the base point (t, −t) still moves every frame.
            Vector3 position = PerlinNoiseHelper.Noise3DLinear((Time.time - mSpawnTime) * windStr, new Vector2(Time.time, -Time.time), mAxisOffsetY, mAxisOffsetZ);
            return position / spreadCoef; //the lower the spread coefficient, the more scattered the points will be
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 CalcHelixVel()
        {
            Vector3 position = Vector3.zero;
            // The y/z pair is a unit circle, so the vector has length 1; InverseTransformDirection
            // ignores scale and keeps that length. Example: RotationRate 100 gives 360 % 100 = 60,
            // and the angle is 60 + mSpiralOffset radians.
            return transform.InverseTransformDirection(new Vector3(position.x, Mathf.Sin(360 % m_Settings.RotationRate + mSpiralOffset), Mathf.Cos(360 % m_Settings.RotationRate + mSpiralOffset)));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 CalcSpreadVelocity()
        {
            Vector3 position = new Vector3(1, 1, 1);
            Bounds bounds = GetComponent<Renderer>().bounds;

            Vector3 result = Vector3.one;
            Vector3 center = bounds.center;

            var angle = Quaternion.LookRotation(center - position).eulerAngles; //get the angle direction from the center of mass to the current position

            float velX = Mathf.Cos(angle.x * Mathf.PI / 180.0f); //use cosine to make sure the result is between -1 and 1. No point scattering it if it gets set far away from the missile core
            float velY = Mathf.Sin(angle.y * Mathf.PI / 180.0f);
            float velZ = Mathf.Cos(angle.z * Mathf.PI / 180.0f);
            result = new Vector3(velX, velY, velZ);

            return result;
        }
    }
}
