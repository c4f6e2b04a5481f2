// Stand-in for UnityEngine.UI's graphics (Graphic, MaskableGraphic, Image, VertexHelper, GraphicRegistry): a graphic
// registers with its canvas while enabled; when marked dirty, the canvas update has it populate its mesh again, in
// the one vertex helper that all graphics share.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> mVertices = new List<UIVertex>();
        private readonly List<int> mIndices = new List<int>();

        public int currentVertCount
        {
            get { return mVertices.Count; }
        }

        public void Clear()
        {
            mVertices.Clear();
            mIndices.Clear();
        }

        public void AddVert(Vector3 position, Color color, Vector2 uv0)
        {
            mVertices.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        }

        public void AddVert(UIVertex vertex)
        {
            mVertices.Add(vertex);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            mIndices.Add(idx0);
            mIndices.Add(idx1);
            mIndices.Add(idx2);
        }

        /// <summary>
        /// Only positions and triangle indices reach the mesh in this stub, unlike Unity's
        /// FillMesh, which also copies colors, UVs, normals and tangents.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.vertices = mVertices.ConvertAll(v => v.position).ToArray();
            mesh.triangles = mIndices.ToArray();
        }
    }

    public static class GraphicRegistry
    {
        private static readonly Dictionary<Canvas, List<Graphic>> sGraphics = new Dictionary<Canvas, List<Graphic>>();

        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
        {
            return canvas != null && sGraphics.TryGetValue(canvas, out var graphics) ? graphics : new List<Graphic>();
        }

        internal static void Register(Canvas canvas, Graphic graphic)
        {
            if (!sGraphics.TryGetValue(canvas, out var graphics))
                sGraphics.Add(canvas, graphics = new List<Graphic>());
            graphics.Add(graphic);
        }

        internal static void Unregister(Canvas canvas, Graphic graphic)
        {
            if (canvas != null && sGraphics.TryGetValue(canvas, out var graphics))
                graphics.Remove(graphic);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        private static readonly VertexHelper sVertexHelper = new VertexHelper();

        private Canvas mCanvas;
        private bool mVerticesDirty = true;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public int depth { get; internal set; } = -1;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        protected virtual void OnEnable()
        {
            mCanvas = GetComponentInParent<Canvas>();
            GraphicRegistry.Register(mCanvas, this);
            SetVerticesDirty();
        }

        protected virtual void OnDisable()
        {
            GraphicRegistry.Unregister(mCanvas, this);
        }

        public virtual void SetVerticesDirty()
        {
            mVerticesDirty = true;
        }

        /// <summary>
        /// The screen point and camera are ignored, so any active, enabled graphic counts as hit,
        /// unlike Unity, which also consults ICanvasRaycastFilter components up the hierarchy.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return isActiveAndEnabled;
        }

        /// <summary>
        /// Returns the rect unchanged, unlike Unity, which pixel-snaps it on a pixel-perfect
        /// canvas.
        /// </summary>
        public Rect GetPixelAdjustedRect()
        {
            return rectTransform.rect;
        }

        internal void RebuildIfDirty()
        {
            if (!mVerticesDirty)
                return;
            mVerticesDirty = false;
            var vertexHelper = sVertexHelper;
            OnPopulateMesh(vertexHelper);
            var mesh = new Mesh();
            vertexHelper.FillMesh(mesh);
            canvasRenderer.SetMesh(mesh);
        }

        // A quad over the rectangle.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        /// <summary>
        /// Setting the sprite does not mark the graphic dirty here, unlike Unity's Image.
        /// </summary>
        public Sprite sprite { get; set; }
    }
}
