using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The game window's resolution.
    /// </summary>
    public static class ScreenResolution
    {
        public static float AspectRatio
        {
            // Float division, so 1920 by 1080 gives about 1.778.
            get { return (float)Screen.width / Screen.height; }
        }
    }
}
