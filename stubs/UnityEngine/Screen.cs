// Stand-in for UnityEngine.Screen: the game window's size in pixels, which the host sets.
namespace UnityEngine
{
    public static class Screen
    {
        private const int kDefaultWidth = 1920;
        private const int kDefaultHeight = 1080;

        public static int width { get; private set; } = kDefaultWidth;
        public static int height { get; private set; } = kDefaultHeight;

        internal static void Reset()
        {
            SetResolution(kDefaultWidth, kDefaultHeight, true);
        }

        public static void SetResolution(int newWidth, int newHeight, bool fullscreen)
        {
            width = newWidth;
            height = newHeight;
        }
    }
}
