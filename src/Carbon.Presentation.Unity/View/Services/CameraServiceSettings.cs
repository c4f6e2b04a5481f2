/*
 * Inspector-serialized camera configuration exposed through read-only properties: edge-pan mode
 * and offsets, pan speeds, the gameplay rig, the Cinemachine brain and the other camera references
 * that CameraService reads.
 */
using Cinemachine;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    [System.Serializable]
    public class CameraServiceSettings
    {
        /// <summary>
        /// Chooses the 360 direction mode over the fixed sign-per-axis mode for CameraService's
        /// mouse pan.
        /// </summary>
        [SerializeField] private bool m_Use360EdgePan;
        /// <summary>
        /// Fractions of screen height and width that widen the border rect in GetBorderVector. They
        /// change the clamp range but not the sign of the direction.
        /// </summary>
        [SerializeField] private float m_TopOffset;
        [SerializeField] private float m_LeftOffset;
        [SerializeField] private float m_ZoomSpeed;
        /// <summary>
        /// CameraSpeed and KeyPanAmplitute are multiplied together for each arrow-key pan step.
        /// </summary>
        [SerializeField] private float m_CameraSpeed;
        [SerializeField] private float m_KeyPanAmplitute;
        [SerializeField] private RTSCameraRig m_GameplayCamera;
        [SerializeField] private BackBufferIntelCameraRig m_IntelCamera;
        [SerializeField] private VirtualCameraSettings m_VirtualCameras;
        [SerializeField] private TacticalMapSettings m_TacticalMapSettings;
        [SerializeField] private Camera m_DecoratorCamera;

        [SerializeField] private CinemachineBrain m_CinemachineBrain;

        public bool Use360EdgePan => m_Use360EdgePan;
        public float TopOffset => m_TopOffset;
        public float LeftOffset => m_LeftOffset;
        public float CameraSpeed => m_CameraSpeed;
        public float ZoomSpeed => m_ZoomSpeed;
        public float KeyPanAmplitute => m_KeyPanAmplitute;
        public RTSCameraRig GameplayCamera => m_GameplayCamera;
        public BackBufferIntelCameraRig IntelCamera => m_IntelCamera;
        public CinemachineBrain CinemachineBrain => m_CinemachineBrain;
        public VirtualCameraSettings VirtualCameras => m_VirtualCameras;
        public TacticalMapSettings TacticalMapSettings => m_TacticalMapSettings;
        public Camera DecoratorCamera => m_DecoratorCamera;
    }
}
