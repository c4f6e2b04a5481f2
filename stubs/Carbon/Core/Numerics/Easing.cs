// Stand-in for the Carbon engine's easing (Carbon.Core.Numerics): parameters that ease a value over a duration, and
// the float comparison helpers.
using System;

namespace Carbon.Core.Numerics
{
    public static class Easing<T>
    {
        public readonly struct Parameters
        {
            private readonly Func<float, T> mEase;

            public Parameters(float duration, Func<float, T> ease)
            {
                Duration = duration;
                mEase = ease;
            }

            public float Duration { get; }

            // The value at the given time, from 0 to the duration.
            public T Ease(float time)
            {
                return mEase == null ? default : mEase(Math.Min(Math.Max(time, 0f), Duration));
            }
        }
    }

    public static class FloatExtensions
    {
        public static bool IsNotZero(this float value)
        {
            return Math.Abs(value) > float.Epsilon;
        }
    }
}
