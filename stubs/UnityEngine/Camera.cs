// Stand-in for UnityEngine.Camera: a perspective camera placed by its transform. The player loop renders the
// enabled cameras after LateUpdate: onPreRender is raised, then the frame's view-projection matrix is kept.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera camera);

        public static CameraCallback onPreRender;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// This is only derived from the screen size; in Unity aspect can also be set, which then
        /// changes the projection.
        /// </summary>
        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        // Camera space looks down -z, as in OpenGL.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var flip = Matrix4x4.identity;
                flip.m22 = -1f;
                return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
        }

        public Matrix4x4 previousViewProjectionMatrix { get; private set; } = Matrix4x4.identity;

        public Ray ScreenPointToRay(Vector3 position)
        {
            var halfHeight = (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            var x = (2f * position.x / pixelWidth - 1f) * halfHeight * aspect;
            var y = (2f * position.y / pixelHeight - 1f) * halfHeight;
            var direction = transform.rotation * new Vector3(x, y, 1f);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var clip = projectionMatrix * worldToCameraMatrix * new Vector4(position.x, position.y, position.z, 1f);
            return new Vector3((clip.x / clip.w + 1f) * 0.5f * pixelWidth, (clip.y / clip.w + 1f) * 0.5f * pixelHeight, clip.w);
        }

        internal void Render()
        {
            onPreRender?.Invoke(this);
            previousViewProjectionMatrix = projectionMatrix * worldToCameraMatrix;
        }
    }
}
