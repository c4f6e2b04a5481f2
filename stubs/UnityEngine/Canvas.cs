// Stand-in for UnityEngine's canvas types (Canvas, CanvasRenderer, RectTransform, RectTransformUtility, UIVertex)
// for screen-space overlay canvases, whose units are screen pixels. Each frame, after LateUpdate, the canvases
// number their drawn graphics in hierarchy order (their depth) and rebuild the meshes of those marked dirty.
using UnityEngine.UI;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            // This rect is built from sizeDelta alone. That matches Unity's rect only while the
            // anchors meet at one point; stretched anchors in Unity widen the rect beyond
            // sizeDelta.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var localPoint);
            return rect.rect.Contains(localPoint);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public int targetDisplay { get; set; }

        internal void UpdateGraphics()
        {
            var depth = 0;
            foreach (var graphic in GetComponentsInChildren<Graphic>(true))
            {
                var drawn = graphic.isActiveAndEnabled && !graphic.canvasRenderer.cull;
                graphic.depth = drawn ? depth++ : -1;
                if (drawn)
                    graphic.RebuildIfDirty();
            }
        }
    }

    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }
        public Mesh mesh { get; private set; }

        public void SetMesh(Mesh newMesh)
        {
            mesh = newMesh;
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;

        public static UIVertex simpleVert
        {
            get { return new UIVertex { color = Color.white }; }
        }
    }
}
