// Stand-in for UnityEngine's assets: textures, sprites, meshes and materials, and Animator's parameter hashes, which hold only what the project
// reads and writes of them (their art is blank).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D sWhiteTexture;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public static Texture2D whiteTexture
        {
            get { return sWhiteTexture ?? (sWhiteTexture = new Texture2D(4, 4) { name = "white" }); }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; }
        public Rect rect { get; }
        public Vector4 border { get; }

        private Sprite(Texture2D texture, Rect rect, Vector4 border)
        {
            this.texture = texture;
            this.rect = rect;
            this.border = border;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite(texture, rect, Vector4.zero);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class Material : Object
    {
    }

    public class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            var hash = 17;
            foreach (var c in name ?? "")
                hash = hash * 31 + c;
            return hash;
        }
    }
}
