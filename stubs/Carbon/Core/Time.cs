// Stand-in for the Carbon engine's game time (Carbon.Core.Numerics), fixed-point vectors (Carbon.Core) and debug
// drawing (Carbon.Core.Unity): game time counts the frames played; the debug draw keeps the disks asked for until its
// update draws them (it draws nothing here).
using System.Collections.Generic;
using Carbon.Core.Numerics.Q64;
using UnityEngine;

namespace Carbon.Core.Numerics
{
    public static class GameTime
    {
        public static long ElapsedFrames { get { return Time.frameCount; } }
    }
}

namespace Carbon.Core
{
    public readonly struct FixedVector
    {
        public readonly Real X;
        public readonly Real Y;
        public readonly Real Z;

        public FixedVector(Real x, Real y, Real z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static explicit operator UnityEngine.Vector3(FixedVector v) { return new UnityEngine.Vector3((float)v.X, (float)v.Y, (float)v.Z); }
    }
}

namespace Carbon.Core.Unity
{
    public sealed class UnityDebugDraw
    {
        private readonly List<KeyValuePair<UnityEngine.Vector3, Color>> mDisks = new List<KeyValuePair<UnityEngine.Vector3, Color>>();

        // The disks of the last update.
        public List<KeyValuePair<UnityEngine.Vector3, Color>> DrawnDisks { get; } = new List<KeyValuePair<UnityEngine.Vector3, Color>>();

        public void DrawDisk(UnityEngine.Vector3 center, Color color, int lineWeight, float radius, bool filled)
        {
            mDisks.Add(new KeyValuePair<UnityEngine.Vector3, Color>(center, color));
        }

        public void Update()
        {
            DrawnDisks.Clear();
            DrawnDisks.AddRange(mDisks);
            mDisks.Clear();
        }
    }
}
