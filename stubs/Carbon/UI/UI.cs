// Stand-in for the Carbon engine's UI state that the presentation reads (Carbon.UI): the UI camera, the tactical
// map preview's frustum corners in UI space (filled in by the engine's level preview renderer) and the game
// viewport's corners in normalized device coordinates.
using UnityEngine;

namespace Carbon.UI
{
    public static class UICamera
    {
        public static Camera Camera { get; set; }
    }

    public static class UILevelAssetPreviewRenderer
    {
        public static Vector3[] UIFrustumVerts { get; set; } = new Vector3[4];
    }

    public static class Constants
    {
        public static class UI
        {
            public static class GameViewport
            {
                public static readonly Vector2[] ViewportVerts = { new Vector2(-1f, -1f), new Vector2(-1f, 1f), new Vector2(1f, 1f), new Vector2(1f, -1f) };
            }
        }
    }
}
