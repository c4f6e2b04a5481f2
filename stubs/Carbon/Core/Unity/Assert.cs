// Stand-in for the Carbon engine's Unity-side assertions (Carbon.Core.Unity): a fatal one throws, a warning logs.
namespace Carbon.Core.Unity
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
