/*
 * UI graphic that draws a filled quad from the level preview renderer's frustum vertices, scaled
 * and offset into this graphic's space. Update marks the vertices dirty every frame, in edit mode
 * too, so the mesh is rebuilt from current data.
 */
using Carbon.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Carbon.Presentation.Unity
{
    [RequireComponent(typeof(CanvasRenderer))]
    [ExecuteInEditMode]
    public class UICameraFrustumDrawer : MaskableGraphic
    {
        /// <summary>
        /// Set at runtime and not saved with the component, like Scale.
        /// </summary>
        [System.NonSerialized]
        public Vector2 Offset;

        [System.NonSerialized]
        public Vector2 Scale;

        static readonly Plane kGroundPlane = new Plane(new Vector3(0, 1, 0), new Vector3(0, 0, 0));

        private Vector3[] Verts;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            if (Verts == null)
            {
                Verts = new Vector3[4];
            }
            vh.Clear();

            var uiFrustumVerts = UILevelAssetPreviewRenderer.UIFrustumVerts;
            var viewportVerts = Constants.UI.GameViewport.ViewportVerts;

            var halfScreenW = Screen.width / 2.0f;
            var halfScreenH = Screen.height / 2.0f;
            for (var i = 0; i < uiFrustumVerts.Length; ++i)
            {
                // Dividing by Screen.width / Scale.x equals multiplying by Scale.x / Screen.width;
                // with width 1920, Scale.x 200 and a vertex x of 960 this gives 100 plus Offset.x.
                var x = uiFrustumVerts[i].x / (Screen.width / Scale.x) + Offset.x;
                var y = uiFrustumVerts[i].y / (Screen.height / Scale.y) + Offset.y;
                // Viewport values map to pixels by v * half + half, so -1 becomes 0 and 1 becomes
                // the full width or height.
                Verts[i] = GetGroundVert(new Vector3(viewportVerts[i].x * halfScreenW + halfScreenW, viewportVerts[i].y * halfScreenH + halfScreenH));
                var vert = UIVertex.simpleVert;
                vert.color = color;
                vert.position = new Vector3(x, y, 0.0f);
                vh.AddVert(vert);
            }
            // The two triangles index vertices 0 to 3 and Verts holds four, so the frustum data
            // needs exactly four vertices.
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(0, 2, 3);
        }

        void Update()
        {
            SetVerticesDirty();
        }

        /// <summary>
        /// Casts a ray from the UI camera through the screen point onto the y = 0 plane and returns
        /// the hit, or the origin when the ray does not reach the plane.
        /// </summary>
        private Vector3 GetGroundVert(Vector3 screenSpace)
        {
            var ray = UICamera.Camera.ScreenPointToRay(screenSpace);
            float hitDist;
            if (kGroundPlane.Raycast(ray, out hitDist))
            {
                return ray.GetPoint(hitDist);
            }
            return Vector3.zero;
        }
    }
}
