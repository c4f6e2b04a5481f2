// Stand-in for the Carbon engine's world raycaster (Carbon.Core.Unity): the hit under the mouse pointer, cast from a
// camera into the scene's colliders on the given layers, and any ray cast into them. Also the engine's Unity
// extensions the project calls.
using Carbon.Core.Entities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Carbon.Core.Unity
{
    public interface ICarbonRaycaster
    {
        bool GetCurrentRaycastHit(out RaycastHit hit, int layerMask);
        bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask);
        int CameraRaycastPlane { get; }
    }

    public sealed class CarbonRaycaster : ICarbonRaycaster
    {
        private readonly Camera mCamera;

        public CarbonRaycaster(Camera camera)
        {
            mCamera = camera;
        }

        public bool GetCurrentRaycastHit(out RaycastHit hit, int layerMask)
        {
            return Physics.Raycast(mCamera.ScreenPointToRay(Input.mousePosition), out hit, mCamera.farClipPlane, layerMask);
        }

        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Physics.Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        // The layers of the plane the camera looks at (the ground).
        public int CameraRaycastPlane { get; set; } = Physics.DefaultRaycastLayers;
    }

    public static class UnityExtensions
    {
        public static T GetMonoBehaviourInParentOrNull<T>(this GameObject gameObject) where T : class
        {
            var found = gameObject.GetComponentInParent<T>();
            return found.IsNull() ? null : found;
        }

        // A raycast result of the UI as a world hit: it hit nothing in the world.
        public static RaycastHit NullRaycastHit(this RaycastResult result)
        {
            return new RaycastHit { point = result.worldPosition, normal = result.worldNormal, distance = result.distance };
        }
    }
}
