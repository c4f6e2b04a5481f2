// Stand-in for UnityEngine.UI.GraphicRaycaster: finds the canvas's graphics under the pointer, the topmost first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects
        {
            None,
            TwoD,
            ThreeD,
            All
        }

        protected LayerMask m_BlockingMask = -1;

        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; }

        public override Camera eventCamera
        {
            get { return null; }
        }

        /// <summary>
        /// Unlike Unity, this raycast ignores ignoreReversedGraphics, blockingObjects and the
        /// blocking mask, and tests with no camera.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            var hits = new List<Graphic>();
            foreach (var graphic in GraphicRegistry.GetGraphicsForCanvas(canvas))
            {
                if (graphic.depth != -1 && graphic.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, eventCamera))
                    hits.Add(graphic);
            }
            hits.Sort((lhs, rhs) => rhs.depth.CompareTo(lhs.depth));
            foreach (var graphic in hits)
            {
                resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, module = this, depth = graphic.depth, screenPosition = eventData.position, index = resultAppendList.Count });
            }
        }
    }
}
