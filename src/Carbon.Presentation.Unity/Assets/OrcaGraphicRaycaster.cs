using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// This class was taken from https://forum.unity.com/threads/raycast-to-a-specific-layer-and-through-things-set-to-ignore-raycast.822430/
    /// </summary>
    public class OrcaGraphicRaycaster : GraphicRaycaster {
        /// <summary>
        /// Perform the raycast and filter the results further by the layer mask set in the inspector —
        /// if there is no hit on a layer specified by the mask, the current raycast result is unset.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
            // The facing test needs both a camera and a previous hit. Without them it is skipped
            // and the cast below always runs.
            if (this.ignoreReversedGraphics == true && eventData.enterEventCamera != null && eventData.pointerCurrentRaycast.gameObject != null) {
                //If we dont want to raycast on "backwards-facing" graphics we need a direction first: the camera and the graphic hit last

                //Cast forward and backward
                Vector3 forward = eventData.pointerCurrentRaycast.worldPosition - eventData.enterEventCamera.transform.position;
                Vector3 backward = eventData.enterEventCamera.transform.position - eventData.pointerCurrentRaycast.worldPosition;

                //Compare the direction of the ray to the diretction of the graphics
                float dotForward = Vector3.Dot(forward, this.blockingObjects == BlockingObjects.ThreeD ? eventData.pointerCurrentRaycast.gameObject.transform.forward : eventData.pointerCurrentRaycast.gameObject.transform.up);
                float dotBackward = Vector3.Dot(backward, this.blockingObjects == BlockingObjects.ThreeD ? eventData.pointerCurrentRaycast.gameObject.transform.forward : eventData.pointerCurrentRaycast.gameObject.transform.up);

                //We check if using the forward direction or the reverse rather than Ignore/Use
                bool useForward = Vector3.Angle(eventData.enterEventCamera.transform.forward, this.blockingObjects == BlockingObjects.ThreeD ? eventData.pointerCurrentRaycast.gameObject.transform.forward : eventData.pointerCurrentRaycast.gameObject.transform.up) > 90;

                //This defines wether the graphic is "facing" the camera
                bool graphicFacingCamera = (dotForward > 0);
                bool graphicBackwardsFacingCamera = (dotBackward > 0);
                // Unless the facing test passes, the method returns here. Nothing is added to
                // resultAppendList and pointerCurrentRaycast stays unchanged.
                if ((graphicFacingCamera == true && graphicBackwardsFacingCamera == false && useForward == false) || (graphicFacingCamera == false && graphicBackwardsFacingCamera == true && useForward == true) || (graphicFacingCamera == true && graphicBackwardsFacingCamera == true)) {
                } else {
                    return;
                }
            }
            //An unhelpful compulsion from the original code to use temporary lists to store results.
            List<RaycastResult> tempRaycastResults = new List<RaycastResult>();

            //3D or 2D?
            bool is3D = this.blockingObjects == BlockingObjects.ThreeD;

            //The pointer position and the camera to cast from
            Vector2 pointerPosition = eventData.position;
            Camera currentCamera = this.eventCamera;
            Canvas canvas = this.GetComponent<Canvas>();

            //Find out the far limit of the camera to cast to
            float hitDistance = float.MaxValue;
            // The far limit is 99% of the far clip plane, so a far plane of 1000 gives 990.
            // Without a camera the limit is 10 * 0.99 = 9.9.
            float farDist = Mathf.Min(currentCamera == null ? 10.0f : currentCamera.farClipPlane, float.MaxValue) * 0.99f;

            //Work out the cast for the camera we are using
            Ray ray = currentCamera != null ? currentCamera.ScreenPointToRay(pointerPosition) : new Ray(pointerPosition, Vector3.forward);
            // Only 3D blocking uses physics. The nearest blocker on m_BlockingMask sets the
            // cutoff, and graphics at or beyond it are dropped. In 2D the cutoff stays at
            // float.MaxValue.
            if (is3D) {
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, farDist, this.m_BlockingMask.value) == true) {
                    hitDistance = hit.distance;
                }
            }

            // Every graphic registered with this canvas is tested. The depth sort below decides
            // which one wins.
            IList<Graphic> foundGraphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
            Vector2 localPos;

            for (int i = 0; i < foundGraphics.Count; ++i) {
                Graphic graphic = foundGraphics[i];

                // -1 means it hasn't been processed by the canvas, which means it isn't actually drawn
                if (graphic.depth == -1 || graphic.raycastTarget == false || graphic.canvasRenderer.cull == true) {
                    continue;
                }

                // Graphics that are not under the pointer are skipped before the local point
                // conversion.
                if (RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, pointerPosition, eventData.enterEventCamera) == false) {
                    continue;
                }

                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(graphic.rectTransform, pointerPosition, eventData.enterEventCamera, out localPos) == false) {
                    continue;
                }

                // Distance along the ray to the graphic's plane: dot(normal, position - origin) /
                // dot(normal, direction). A ray parallel to the plane divides by zero here.
                float graphicDistance = Vector3.Dot(graphic.transform.forward, graphic.transform.position - ray.origin) / Vector3.Dot(graphic.transform.forward, ray.direction);
                if (graphic.Raycast(localPos, eventData.enterEventCamera) == true && graphicDistance < hitDistance) {
                    // index is the append list's count at cast time, so every candidate from this
                    // call shares the same index.
                    tempRaycastResults.Add(new RaycastResult {
                        gameObject = graphic.gameObject,
                        module = this,
                        depth = graphic.depth,
                        sortingLayer = canvas.sortingLayerID,
                        sortingOrder = canvas.sortingOrder,
                        worldPosition = ray.origin + ray.direction.normalized * graphicDistance,
                        worldNormal = this.blockingObjects == BlockingObjects.ThreeD ? graphic.transform.forward : graphic.transform.up,
                        screenPosition = pointerPosition,
                        distance = this.blockingObjects == BlockingObjects.ThreeD ? graphicDistance : graphicDistance / canvas.scaleFactor,
                        displayIndex = canvas.targetDisplay,
                        index = resultAppendList.Count
                    });
                }
            }

            // Highest depth comes first, so the front-most graphic becomes the single result.
            tempRaycastResults.Sort((lhs, rhs) => rhs.depth.CompareTo(lhs.depth));
            // Exactly one result is appended per call, an empty RaycastResult when nothing was
            // hit. It also replaces pointerCurrentRaycast, which the facing test reads on the next
            // call.
            eventData.pointerCurrentRaycast = tempRaycastResults.Count > 0 ? tempRaycastResults[0] : new RaycastResult();
            resultAppendList.Add(eventData.pointerCurrentRaycast);
        }
    }
}
