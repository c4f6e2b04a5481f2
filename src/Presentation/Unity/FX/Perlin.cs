using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Two-dimensional Perlin noise, about [-1, 1].
    /// </summary>
    public static class Perlin
    {
        private const float kPhi = 1.618034f;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Noise(float x, float y)
        {
            int xi = Mathf.FloorToInt(x);
            int yi = Mathf.FloorToInt(y);
            float xf = x - xi;
            float yf = y - yi;
            float u = Fade(xf);
            float bottom = Mathf.Lerp(Gradient(xi, yi, xf, yf), Gradient(xi + 1, yi, xf - 1f, yf), u);
            float top = Mathf.Lerp(Gradient(xi, yi + 1, xf, yf - 1f), Gradient(xi + 1, yi + 1, xf - 1f, yf - 1f), u);
            return Mathf.Lerp(bottom, top, Fade(yf));
        }

        // The noise along x at the golden ratio's spacing, squared, keeping its sign.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float NoiseSqPhi(float x)
        {
            float noise = Noise(x * kPhi, 0.5f);
            return noise * Mathf.Abs(noise);
        }

        private static float Fade(float t)
        {
            return t * t * t * (t * (t * 6f - 15f) + 10f);
        }

        // The dot product of the corner's pseudo-random gradient with the offset from it.
        private static float Gradient(int cornerX, int cornerY, float x, float y)
        {
            int hash = ((cornerX * 73856093) ^ (cornerY * 19349663)) >> 3;
            return ((hash & 1) == 0 ? x : -x) + ((hash & 2) == 0 ? y : -y);
        }
    }
}
