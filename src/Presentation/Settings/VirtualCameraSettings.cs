/*
 * Stores the tactical map's virtual camera object and post-processing profile, and looks up the
 * camera's CinemachineVirtualCamera component only when it is first needed.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.PostProcessing;

using Cinemachine;

namespace Carbon.Presentation.Unity
{
    [Serializable]
    public sealed class VirtualCameraSettings
    {
        [SerializeField]
        private GameObject mTacticalMapCamera;

        [SerializeField]
        private PostProcessingProfile mTacticalMapPostProcessingProfile;

        private CinemachineVirtualCamera mTacticalMapCameraCache;

        public CinemachineVirtualCamera TacticalMapCamera
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Unity's null comparison also treats a destroyed component as null, so the lookup
                // runs again then. It also runs on every get while the object has no such
                // component.
                if(mTacticalMapCameraCache == null)
                {
                    mTacticalMapCameraCache = mTacticalMapCamera.GetComponent<CinemachineVirtualCamera>();
                }

                return mTacticalMapCameraCache;
            }
        }

        public PostProcessingProfile TacticalMapPostProcessingProfile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mTacticalMapPostProcessingProfile;
            }
        }
    }
}
