using Carbon.Attributes;
using Carbon.Core.Data;
using Carbon.Simulation;
using Cinemachine;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    [System.Serializable]
    public class RTSCameraRig
    {
        [SerializeField] private GameObject m_PanRig;

        [SerializeField] private float m_CameraTranslationDamping = 0.25f;
        [SerializeField] private CameraLensKit m_CameraLensKit;

        private CinemachineFreeLook mVirtualCameraCache;
        private Bounds mCameraBounds;
        private Vector3 mCameraTranslationVelocity;
        private Vector3 mCameraLookAtPosition;

        public Transform Transform => m_PanRig.transform;
        public Transform PanRig => m_PanRig.transform;
        public CameraLensType ActiveLensType
        {
            set => m_CameraLensKit.SelectedLensType = value;
        }

        public CinemachineFreeLook VirtualCamera
        {
            get
            {
                // Unity's == also treats a destroyed camera as null, so it is looked up again.
                if (mVirtualCameraCache == null)
                {
                    mVirtualCameraCache = PanRig.GetComponentInChildren<CinemachineFreeLook>();
                }

                return mVirtualCameraCache;
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            mCameraLookAtPosition = worldPosition;
        }

        public void SetBounds(Bounds bounds)
        {
            // Takes effect on the next pan or rig update; the current position is not clamped
            // here.
            mCameraBounds = bounds;
        }

        public void PanInDirection(Vector3 direction)
        {
            PanRig.position = PanRig.position + direction;
            // The rig moves unclamped by the full direction. The look-at target stays inside the
            // bounds, and UpdateRig pulls the rig back toward it.
            mCameraLookAtPosition = mCameraBounds.ClosestPoint(mCameraLookAtPosition + direction);
        }

        // NOTE: This method must be called regardless of if the game is actively simming.  Otherwise, we won't update the screen matrix
        public void UpdateRig()
        {
            if (VirtualCamera != null)
            {
                // The velocity persists across calls, as SmoothDamp needs, and is updated each
                // call. With damping 0.25, the rig reaches the target in roughly a quarter second.
                var position = Vector3.SmoothDamp(PanRig.position, mCameraLookAtPosition, ref mCameraTranslationVelocity,
                    m_CameraTranslationDamping);

                // HACK - Screen matrix doesn't 100% work when the confiner is off.  Therefore, at gameplay speed, focus on shot targets of the camera confiner / bounds to hack this away.
                if (UnityEngine.Application.isPlaying)
                {
                    VirtualCamera.LookAt = null;
                    VirtualCamera.Follow = null;
                    // Call SetBounds first. Default Bounds is a point at the origin, which would
                    // pin the rig there.
                    PanRig.position = mCameraBounds.ClosestPoint(position);
                }

            }
        }

    }
}
