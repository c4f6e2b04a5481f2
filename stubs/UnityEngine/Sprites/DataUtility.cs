// Stand-in for UnityEngine.Sprites.DataUtility: a sprite's UV rectangle within its texture and its padding.
namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            var texture = sprite.texture;
            var r = sprite.rect;
            return new Vector4(r.x / texture.width, r.y / texture.height, (r.x + r.width) / texture.width, (r.y + r.height) / texture.height);
        }

        public static Vector4 GetPadding(Sprite sprite)
        {
            return Vector4.zero;
        }
    }
}
