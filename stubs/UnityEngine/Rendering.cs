// Stand-in for UnityEngine's renderers: a renderer draws its materials when enabled, and keeps the property block
// set on it; its bounds are its transform's position, as this stand-in has no meshes.
namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        private readonly System.Collections.Generic.Dictionary<int, object> mValues = new System.Collections.Generic.Dictionary<int, object>();

        public void Clear() { mValues.Clear(); }
        public void SetTexture(int nameID, Texture value) { mValues[nameID] = value; }
        public void SetMatrix(int nameID, Matrix4x4 value) { mValues[nameID] = value; }
        public void SetBuffer(int nameID, ComputeBuffer value) { mValues[nameID] = value; }
        public void SetVector(int nameID, Vector4 value) { mValues[nameID] = value; }
        public void SetFloat(int nameID, float value) { mValues[nameID] = value; }

        public object GetValue(int nameID)
        {
            mValues.TryGetValue(nameID, out var value);
            return value;
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            mValues.Clear();
            foreach (var pair in other.mValues)
                mValues[pair.Key] = pair.Value;
        }
    }

    public sealed class ComputeBuffer
    {
        public int count { get; }
        public int stride { get; }

        /// <summary>
        /// Only the count and stride are kept, while Unity allocates a GPU buffer.
        /// </summary>
        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
            this.stride = stride;
        }
    }

    public class Renderer : Component
    {
        private Material[] mSharedMaterials = new Material[0];
        private Material mMaterial;
        private readonly MaterialPropertyBlock mPropertyBlock = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])mSharedMaterials.Clone(); }
            set { mSharedMaterials = (Material[])value.Clone(); mMaterial = null; }
        }

        public Material sharedMaterial
        {
            get { return mSharedMaterials.Length > 0 ? mSharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        // The renderer's own copy of its first material.
        public Material material
        {
            get
            {
                if (mMaterial == null && mSharedMaterials.Length > 0)
                {
                    mMaterial = new Material(mSharedMaterials[0]);
                    mSharedMaterials = (Material[])mSharedMaterials.Clone();
                    mSharedMaterials[0] = mMaterial;
                }
                return mMaterial;
            }
        }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.CopyFrom(mPropertyBlock); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { mPropertyBlock.CopyFrom(properties); }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone { get; set; }
        /// <summary>
        /// This is only stored: the bounds stay at the transform's position here, while Unity
        /// derives a skinned renderer's bounds from its local bounds.
        /// </summary>
        public Bounds localBounds { get; set; }
    }
}
