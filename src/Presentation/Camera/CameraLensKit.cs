/*
 * Drives Cinemachine virtual cameras for a rig that works like a double buffer. CameraLensKit maps
 * each CameraLensType to one serialized camera object, and it caches that object and its
 * CinemachineVirtualCameraBase whenever the lens is set. BackBufferIntelCameraRig holds two Shot
 * objects, and each has its own lens kit and look-at proxy. Callers stage a lens and a target on
 * the back shot with the Prepare methods. SwapBuffer then makes that shot active and, if the rig
 * is enabled, switches which camera object is active. UpdateRig moves the active shot's look-at
 * proxy to its target's pose.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;
using Cinemachine;

using Carbon.Core.Data;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    [Serializable]
    public class CameraLensKit
    {
        /// <summary>
        /// Indexed by the integer value of CameraLensType, so the array needs one entry per lens
        /// value, in enum order.
        /// </summary>
        [SerializeField]
        [NamedArrayAttribute(typeof(CameraLensType))]
        private GameObject[] m_VirtualCameras = null;

        /// <summary>
        /// Both caches stay null until SelectedLensType is first assigned, so SelectedCameraObject
        /// and SelectedVirtualCamera return null before that.
        /// </summary>
        private CinemachineVirtualCameraBase mSelectedVirtualCamera;
        private CameraLensType mSelectedLensType;
        private GameObject mSelectedCameraObjectCache;

        public CameraLensType SelectedLensType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mSelectedLensType;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mSelectedLensType = value;
                UpdateCameraCaches();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCameraCaches()
        {
            // A lens value whose integer is not below the array length throws
            // IndexOutOfRangeException here.
            mSelectedCameraObjectCache = m_VirtualCameras[(int)mSelectedLensType];
            mSelectedVirtualCamera = mSelectedCameraObjectCache.GetComponent<CinemachineVirtualCameraBase>();
        }

        public GameObject SelectedCameraObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mSelectedCameraObjectCache;
            }
        }

        public CinemachineVirtualCameraBase SelectedVirtualCamera
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mSelectedVirtualCamera;
            }
        }
    }

    [Serializable]
    public class BackBufferIntelCameraRig
    {
        [SerializeField]
        private Shot ActiveShot;

        [SerializeField]
        private Shot BackBufferShot;

        private bool mEnabled;

        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mEnabled;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only the active shot's camera object is switched; the back buffer shot keeps its
                // state.
                ActiveShot.SetEnabled( value);
                mEnabled = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrepareCameraLens(CameraLensType lensType)
        {
            // Setting the lens refreshes the back shot's camera caches at once, but nothing shows
            // until SwapBuffer makes that shot active.
            BackBufferShot.ActiveLensType = lensType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCameraLens(CameraLensType lensType)
        {
            PrepareCameraLens(lensType);
            SwapBuffer();
            UpdateRig();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrepareCameraTarget(Target<Pres> lookAt)
        {
            BackBufferShot.LookAtTarget = lookAt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapBuffer()
        {
            var swapShot = ActiveShot;
            ActiveShot = BackBufferShot;
            BackBufferShot = swapShot;

            // While the rig is disabled, a swap changes no camera activity; the new active shot's
            // camera is only turned on by a later Enabled = true.
            if (mEnabled)
            {
                // The outgoing shot is deactivated before the incoming one is activated, so if
                // both shots resolve to the same camera object, that object ends up active.
                BackBufferShot.SetEnabled(false);
                ActiveShot.SetEnabled(true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateRig()
        {
            // The look-at proxy only tracks the target when this is called, so its pose lags the
            // target until the next call.
            ActiveShot.Update();
        }

        [Serializable]
        private class Shot
        {
            [SerializeField]
            private GameObject m_LookAt = null;

            [SerializeField]
            private CameraLensKit m_CameraLensKit = null;
            
            [NonSerialized]
            public Target<Pres> LookAtTarget;

            public CameraLensType ActiveLensType
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return m_CameraLensKit.SelectedLensType;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    m_CameraLensKit.SelectedLensType = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Update()
            {
                if (LookAtTarget == null || LookAtTarget.Illegal) return;

                m_LookAt.transform.SetPositionAndRotation(LookAtTarget.Position, LookAtTarget.Rotation);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetEnabled(bool isEnabled)
            {
                // Needs the lens kit's SelectedLensType to have been set, since
                // SelectedVirtualCamera is null until then. Follow uses the target's own
                // transform, while LookAt always points at the m_LookAt proxy that Update
                // positions; a missing or Illegal target clears Follow.
                m_CameraLensKit.SelectedVirtualCamera.Follow = LookAtTarget == null || LookAtTarget.Illegal ? null : LookAtTarget.Transform;
                m_CameraLensKit.SelectedVirtualCamera.LookAt = m_LookAt.transform;

                // Only the camera for the currently selected lens is switched; the kit's other
                // camera objects keep their active state.
                m_CameraLensKit.SelectedCameraObject.SetActive(isEnabled);
            }
        }
    }
}
