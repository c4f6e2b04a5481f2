// Stand-in for UnityEngine.Cursor: the hardware cursor, which records what it was asked to show.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }

        /// <summary>
        /// The cursor mode is not kept; Unity uses it to choose between a hardware and a software
        /// cursor.
        /// </summary>
        public static void SetCursor(Texture2D newTexture, Vector2 newHotspot, CursorMode cursorMode)
        {
            texture = newTexture;
            hotspot = newHotspot;
        }

        internal static void Reset()
        {
            SetCursor(null, Vector2.zero, CursorMode.Auto);
            visible = true;
            lockState = CursorLockMode.None;
        }
    }
}
