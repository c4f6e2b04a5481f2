/*
 * Builds a 3D noise vector from Perlin samples. x comes from Perlin.NoiseSqPhi of p.x. y and z
 * come from Perlin.Noise, mixing time with the y components of the two axis offsets and scaled
 * coordinates of p.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public static class PerlinNoiseHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 Noise3DLinear(float time, Vector2 pBase, Vector2 axisSampleOffsetY, Vector2 axisSampleOffsetZ)
        {
            // Scale 1 and bias 0 pass the Perlin3D result through unchanged.
            return Perlin3DScaleBias(time, pBase, axisSampleOffsetY, axisSampleOffsetZ, 1f, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Vector3 Perlin3DScaleBias(float time, Vector2 p, Vector2 axisSampleOffsetY, Vector2 axisSampleOffsetZ, float scale, float bias)
        {
            return Perlin3D(time, p, axisSampleOffsetY, axisSampleOffsetZ) * scale + new Vector3(bias, bias, bias);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Vector3 Perlin3D(float time, Vector2 p, Vector2 axisSampleOffsetY, Vector2 axisSampleOffsetZ)
        {
            // Only p2.y is used, so z samples at offsetZ.y + 3.1 × (offsetZ.y + 32.78 × p.y); the
            // x offsets are not used.
            Vector2 p2 = axisSampleOffsetZ + 32.78f * p;

            float x = Perlin.NoiseSqPhi(p.x);
            float y = Perlin.Noise(axisSampleOffsetY.y + 3.77f * p.x, time);
            float z = Perlin.Noise(axisSampleOffsetZ.y + 3.1f * p2.y, time);

            return new Vector3(x, y, z);
        }
    }
}
