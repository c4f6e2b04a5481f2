// Stand-in for UnityEngine's effect types: a line renderer keeps its points, colours and widths (it draws nothing);
// curves and gradients evaluate their keys; the wind zone and gizmos keep what is set on them; Random draws from
// one seeded generator.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [NonSerialized] private Vector3[] mPositions;

        public bool useWorldSpace { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        private Vector3[] Positions
        {
            get { return mPositions ?? (mPositions = new Vector3[2]); }
        }

        public int positionCount
        {
            get { return Positions.Length; }
            set { Array.Resize(ref mPositions, value); }
        }

        public Vector3 GetPosition(int index) { return Positions[index]; }
        public void SetPosition(int index, Vector3 position) { Positions[index] = position; }

        // Sets the first points; the rest keep theirs.
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, Positions, Math.Min(positions.Length, Positions.Length));
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Straight lines between its keys, flat before the first and after the last.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (var i = 1; i < keys.Length; ++i)
            {
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[0];
    }

    public class WindZone : Component
    {
        public float windMain { get; set; }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public static class Gizmos
    {
        /// <summary>
        /// Gizmos here draw nothing and keep nothing, unlike Unity, which draws spheres and lines
        /// in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 0, so every run gives the same draws, unlike Unity, which
        /// seeds its generator differently at each start.
        /// </summary>
        private static readonly System.Random sRandom = new System.Random(0);

        public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return sRandom.Next(min, max); }

        public static Vector3 insideUnitSphere
        {
            // The radius is drawn uniformly, so points gather toward the centre, unlike Unity,
            // which spreads them evenly over the ball's volume.
            get { return new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)).normalized * Range(0f, 1f); }
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsNotNull(object value, string message)
        {
            // A failed check throws InvalidOperationException here, where Unity uses its own
            // AssertionException.
            if (value == null)
                throw new InvalidOperationException(message);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }

        public static void IsFalse(bool condition, string message)
        {
            IsTrue(!condition, message);
        }
    }
}
