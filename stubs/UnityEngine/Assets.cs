// Stand-in for UnityEngine's assets: textures, sprites, meshes and materials, and Animator's parameter hashes, which hold only what the project
// reads and writes of them (their art is blank).
using System.Collections.Generic;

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
            // The pivot is ignored and the border is zero, whereas Unity keeps the given pivot.
            return new Sprite(texture, rect, Vector4.zero);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    // A material keeps the properties set on it (a texture's offset beside the texture); a copy starts with its source's
    // properties.
    public class Material : Object
    {
        private readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();

        public Material(Material source)
        {
            // The copy takes only the name and properties; its shader stays null, unlike Unity,
            // where the copy keeps the source's shader.
            name = source.name;
            foreach (var property in source.mProperties)
                mProperties[property.Key] = property.Value;
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
        }

        public Shader shader { get; set; }

        public Material(string name, params string[] propertyNames)
        {
            this.name = name;
            foreach (var propertyName in propertyNames)
                mProperties[propertyName] = null;
        }

        public bool HasProperty(string propertyName) { return mProperties.ContainsKey(propertyName); }
        public Texture GetTexture(string propertyName) { return Get(propertyName) as Texture; }
        public void SetTexture(string propertyName, Texture value) { mProperties[propertyName] = value; }
        public Color GetColor(string propertyName) { return Get(propertyName) is Color c ? c : Color.black; }
        public void SetColor(string propertyName, Color value) { mProperties[propertyName] = value; }
        /// <summary>
        /// IDs are stored under their decimal text, separate from names, so a float set by name
        /// can't be read here by its ID, unlike Unity.
        /// </summary>
        public float GetFloat(int nameID) { return Get(nameID.ToString()) is float f ? f : 0f; }
        public void SetFloat(int nameID, float value) { mProperties[nameID.ToString()] = value; }
        public void SetFloat(string propertyName, float value) { mProperties[propertyName] = value; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST") is Vector2 v ? v : Vector2.zero; }
        public void SetTextureOffset(string propertyName, Vector2 value) { mProperties[propertyName + "_ST"] = value; }

        private object Get(string propertyName)
        {
            mProperties.TryGetValue(propertyName, out var value);
            return value;
        }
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
