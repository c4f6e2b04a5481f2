// Stand-in for Cinemachine: virtual cameras and the brain. Each frame, in LateUpdate, the brain takes the live
// virtual camera (the enabled one of highest priority), lets it place itself (a FreeLook stands between its top,
// middle and bottom orbits around its parent, by its Y axis: 1 the top, 0 the bottom), places its output camera where
// that camera is (turned to its LookAt target when it has one), gives it that camera's field of view, and raises
// CameraUpdated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        GameObject VirtualCameraGameObject { get; }
    }

    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
    }

    [Serializable]
    public struct AxisState
    {
        public float Value;

        [Serializable]
        public struct Recentering
        {
            public bool m_enabled;
        }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        internal static readonly List<CinemachineVirtualCameraBase> sActive = new List<CinemachineVirtualCameraBase>();

        public int Priority { get; set; } = 10;
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }

        public GameObject VirtualCameraGameObject
        {
            get { return gameObject; }
        }

        internal abstract float FieldOfView { get; }

        internal virtual void UpdateCameraState()
        {
        }

        protected virtual void OnEnable()
        {
            sActive.Add(this);
        }

        protected virtual void OnDisable()
        {
            sActive.Remove(this);
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };

        internal override float FieldOfView
        {
            get { return m_Lens.FieldOfView; }
        }
    }

    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        [Serializable]
        public struct Orbit
        {
            public float m_Height;
            public float m_Radius;

            public Orbit(float height, float radius)
            {
                m_Height = height;
                m_Radius = radius;
            }
        }

        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };
        public AxisState m_YAxis;
        public AxisState.Recentering m_YAxisRecentering;
        public Orbit[] m_Orbits = new Orbit[3];

        internal override float FieldOfView
        {
            get { return m_Lens.FieldOfView; }
        }

        internal override void UpdateCameraState()
        {
            var t = Mathf.Clamp01(m_YAxis.Value) * 2f;
            var lower = t < 1f ? m_Orbits[2] : m_Orbits[1];
            var upper = t < 1f ? m_Orbits[1] : m_Orbits[0];
            t = t < 1f ? t : t - 1f;
            // This stub sets only a local position, from the Y axis and straight-line
            // interpolation between two orbits, and ignores Follow. Cinemachine's FreeLook also
            // orbits its Follow target by an X axis and curves between orbits.
            transform.localPosition = new Vector3(0f, Mathf.Lerp(lower.m_Height, upper.m_Height, t), -Mathf.Lerp(lower.m_Radius, upper.m_Radius, t));
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public event Action<ICinemachineCamera, Camera> CameraUpdated;

        public Camera OutputCamera
        {
            get { return GetComponent<Camera>(); }
        }

        public ICinemachineCamera ActiveVirtualCamera { get; private set; }

        private void LateUpdate()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (var virtualCamera in CinemachineVirtualCameraBase.sActive)
            {
                // On equal priority the camera enabled first wins here, whereas Cinemachine picks
                // the one activated most recently.
                if (live == null || virtualCamera.Priority > live.Priority)
                    live = virtualCamera;
            }
            ActiveVirtualCamera = live;
            if (live == null)
                return;

            live.UpdateCameraState();
            var output = OutputCamera;
            var position = live.transform.position;
            var rotation = live.LookAt == null ? live.transform.rotation : Quaternion.LookRotation(live.LookAt.position - position);
            // The output camera cuts straight to the live camera; there is no blending as in
            // Cinemachine.
            output.transform.SetPositionAndRotation(position, rotation);
            output.fieldOfView = live.FieldOfView;
            CameraUpdated?.Invoke(live, output);
        }
    }
}
