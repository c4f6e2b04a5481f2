// Stand-in for the Carbon engine's assertion helpers (Carbon.Core): a failed check throws.
using System;
using System.Runtime.CompilerServices;

namespace Carbon.Core
{
    public static class Optimization
    {
        public const MethodImplOptions Inline = MethodImplOptions.AggressiveInlining;
    }

    public static class DebugAssert
    {
        public static void IsNotNull(object value)
        {
            if (value == null)
                throw new ArgumentNullException();
        }
    }
}
