// Stand-in for UnityEngine.Application: this stand-in is the player, so it is always playing.
namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }
    }
}
