// Stand-in for the Carbon engine's component assertions (Carbon.Simulation.Components): a fatal one throws, a warning
// logs. The files that assert this way all use this namespace; the one that asserts Unity's way does not.
using Carbon.Core;

namespace Carbon.Simulation.Components
{
    public static class Assert
    {
        public static void Fatal(bool condition, string message)
        {
            if (!condition)
                throw new AssertionException(message);
        }

        public static void Warn(bool condition)
        {
            if (!condition)
                UnityEngine.Debug.LogWarning("Assertion failed");
        }
    }
}
