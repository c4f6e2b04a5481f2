/*
 * Drives the gameplay camera from player input and keeps a world-to-screen matrix current. Each
 * Update records an edge-pan direction from the mouse, pans the rig with the arrow keys, and eases
 * the free-look Y axis toward a desired value that the scroll wheel and reset key change. The
 * matrix is rebuilt whenever a camera is about to render and whenever Cinemachine updates the
 * gameplay virtual camera, and PostCameraMove subscribers hear about each pre-render. Lockers
 * registered through SetLockoutCameraControls block arrow-key panning. SetUp must run before
 * Update, because it fetches the brain and free-look camera.
 */
using System;
using System.Collections.Generic;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Data;
using Carbon.Core.ScriptingInterface;
using Carbon.Core.Services;
using Carbon.Levels;
using Carbon.Levels.Spatial;
using Carbon.Simulation;
using Cinemachine;
using UnityEngine;
using Carbon.Core.AppFlow;
using Carbon.Core.Events;
using Carbon.Presentation.AppFlow;
using KeyCode = UnityEngine.KeyCode;

namespace Carbon.Presentation.Unity
{
    public sealed class CameraService : IUse<InputService>, ISetUp
    {
        private static ConfigFloatVar sDefaultFreeLookTicksDelta = new ConfigFloatVar(0.5f);
        /// <summary>
        /// Default smoothing time, in seconds, for easing the free-look Y axis in Update.
        /// </summary>
        private static ConfigFloatVar sDefaultScrollWheelEasingTimeSec = new ConfigFloatVar(0.1f);
        /// <summary>
        /// Turning this off stops scroll input from changing the desired Y value, but easing toward
        /// the last target still continues.
        /// </summary>
        private static ConfigBoolVar sMouseZoomEnabled = new ConfigBoolVar(true);
        
        public CameraServiceSettings Settings => mSettings;

        public RTSCameraRig GameplayCameraRig => mSettings.GameplayCamera;
        public Camera ActiveCamera => mCinemachineBrain.OutputCamera;
        public Camera DecoratorCamera => mSettings.DecoratorCamera;

        const float kDefaultCameraZoom = 1.0f;
        const KeyCode kResetCameraZoomKey = KeyCode.Backslash;

        public VirtualCameraSettings VirtualCameras => mSettings.VirtualCameras;

        public Matrix4x4 WorldToScreenMatrix
        {
            get => mWorldToScreenMatrix;
            private set
            {
                if (mWorldToScreenMatrix == value)
                {
                    return;
                }

                mWorldToScreenMatrix = value;
            }
        }
        
        public Vector2 MousePanInputDirection => mLastMousePanInput;
        public event Action<Camera> PostCameraMove
        {
            add => mPostCameraMove += value;
            remove => mPostCameraMove -= value;
        }

        /// <summary>
        /// Controls stay locked while any locker object remains registered.
        /// </summary>
        public bool IsCameraControlsLocked => !mCameraControlLock.IsEmpty;

        public float ZoomFraction => 0f;

        private readonly CameraServiceSettings mSettings;
        /// <summary>
        /// Objects that have asked to lock camera controls. A caller must pass the same object
        /// again to unlock.
        /// </summary>
        private readonly Collection<object> mCameraControlLock;

        private InputService mInputService;

        private Matrix4x4 mWorldToScreenMatrix;
        private Action<Camera> mPostCameraMove;
        private CinemachineBrain mCinemachineBrain;
        private CinemachineFreeLook mFreeLookCam;
        /// <summary>
        /// Target for the free-look Y axis. It starts at 0, Update eases toward it, and the scroll
        /// wheel and reset key move it.
        /// </summary>
        private float mDesiredFreeLookYValue;

        // Scroll wheel easing control fields.
        float mScrollWheelEasingTimeSec = sDefaultScrollWheelEasingTimeSec;
        float mCurrentScrollDampVelocity;
        Vector2 mLastMousePanInput;

        /// <summary>
        /// Reused by IsInFrustum so that computing the planes does not allocate a new array on
        /// every call.
        /// </summary>
        readonly Plane[] mCameraFrustumPlanes;

        public CameraService(CameraServiceSettings settings)
        {
            mSettings = settings;
            mCameraControlLock = new Collection<object>();
            mCameraFrustumPlanes = new Plane[6];
        }

        /// <summary>
        /// Camera.onPreRender is a static event raised for every camera, so TearDown must
        /// unsubscribe or the handler outlives the service.
        /// </summary>
        void ISetUp.SetUp()
        {
            mCinemachineBrain = mSettings.CinemachineBrain;
            mFreeLookCam = mSettings.GameplayCamera.VirtualCamera;
            Camera.onPreRender += OnCamPreRender;
            mCinemachineBrain.CameraUpdated += OnPostCinemachineCameraMove;

            GameManager.SetUp(this);
        }

        void ISetUp.TearDown()
        {
            Camera.onPreRender -= OnCamPreRender;
            mCinemachineBrain.CameraUpdated -= OnPostCinemachineCameraMove;
            GameManager.TearDown();
        }

        public void LookAt(Vector3 positionInWorld)
        {
            GameplayCameraRig.LookAt(positionInWorld);
        }

        public void SetGameplayRigBounds(Bounds bounds)
        {
            GameplayCameraRig.SetBounds(bounds);
        }
        
        public void SetGameplayCameraLensType(CameraLensType lensType)
        {
            GameplayCameraRig.ActiveLensType = lensType;
        }

        public void SetLockoutCameraControls(bool isLockedOut, object locker)
        {
            if (isLockedOut)
            {
                mCameraControlLock.Add(locker);
            }
            else
            {
                mCameraControlLock.Remove(locker);
            }
        }

        /// <summary>
        /// Each frame runs mouse pan direction, then arrow-key pan, then Y-axis easing, then scroll
        /// input. A scroll therefore changes the target only for the next frame's easing.
        /// </summary>
        public void Update()
        {
            UpdateMousePan();
            UpdateKeyPan();
            // SmoothDamp carries mCurrentScrollDampVelocity across frames and uses the easing time
            // as its smooth time.
            mFreeLookCam.m_YAxis.Value = Mathf.SmoothDamp(mFreeLookCam.m_YAxis.Value, mDesiredFreeLookYValue, ref mCurrentScrollDampVelocity, mScrollWheelEasingTimeSec);

            if (!sMouseZoomEnabled)
            {
                return;
            }

            var mouseWheel = Input.GetAxis("Mouse ScrollWheel");

            if (Mathf.Approximately(mouseWheel, 0f))
                return;

            // The desired value is floored at 0 but has no upper bound here. For example, 0.3 plus
            // a wheel delta of -0.5 gives 0.
            mDesiredFreeLookYValue = Mathf.Max(0f, mDesiredFreeLookYValue + mouseWheel);
        }

        /// <summary>
        /// Tests the bounds against the six frustum planes of the brain's output camera.
        /// </summary>
        public bool IsInFrustum(Bounds bounds)
        {
            var camera = mSettings.CinemachineBrain.OutputCamera;
            GeometryUtility.CalculateFrustumPlanes(camera, mCameraFrustumPlanes);
            return GeometryUtility.TestPlanesAABB(mCameraFrustumPlanes, bounds);
        }

        /// <summary>
        /// Returns the centre of the pan rig's collider bounds, halfway between min and max, with
        /// identity rotation. The pan rig needs a Collider.
        /// </summary>
        public Transform3 GetRTSPositionDescriptor()
        {
            var bounds = mSettings.GameplayCamera.PanRig.GetComponent<Collider>().bounds;

            return new Transform3(Vector3.Lerp(bounds.min, bounds.max, 0.5f), Quaternion.identity);
        }

        /// <summary>
        /// Moves the pan rig straight to the descriptor's position and refreshes the matrix at once
        /// rather than waiting for the next render.
        /// </summary>
        public void RTSSetPositionFromDescriptor(Transform3 descriptor)
        {
            mSettings.GameplayCamera.PanRig.position = descriptor.Position.ToVector3();
            UpdateScreenMatrix();
        }
        
        /// <summary>
        /// The else-if chain pans in at most one direction per frame, with priority left, right,
        /// up, down. Holding Left and Up pans only left.
        /// </summary>
        private void UpdateKeyPan()
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                MoveCameraByDirection(Vector2.left, Settings.KeyPanAmplitute);
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                MoveCameraByDirection(Vector2.right, Settings.KeyPanAmplitute);
            }
            else if (Input.GetKey(KeyCode.UpArrow))
            {
                MoveCameraByDirection(Vector2.up, Settings.KeyPanAmplitute);
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                MoveCameraByDirection(Vector2.down, Settings.KeyPanAmplitute);
            }
        }
        
        /// <summary>
        /// Runs for every camera, so the matrix is rebuilt and listeners are invoked once per
        /// camera rendered.
        /// </summary>
        private void OnCamPreRender(Camera camera)
        {
            UpdateScreenMatrix();
            mPostCameraMove?.Invoke(camera);
        }
        
        private void UpdateScreenMatrix()
        {
            // No matrix is computed until the brain has an output camera.
            if (ActiveCamera == null)
                return;

            // NOTE: This is an AMAZING util function that does exactly
            // what we need converting a world space 3d position to a screen
            // pixel position.  But, the zoom levels we need to test are
            // 1x, 1.5x, 2x, 2.5x, 3x.  The current version of the camera does
            // not have a concrete zoom amount. Instead, it has a varying number
            // of mouse scrolls.  At this time, all we care about is the
            // zoom at minimum or otherwise, and the FoV is all that's available.
            var projectionMatrix = Matrix4x4.Perspective(GameplayCameraRig.VirtualCamera.m_Lens.FieldOfView,
                ScreenResolution.AspectRatio,
                ActiveCamera.nearClipPlane, ActiveCamera.farClipPlane);

            // The projection uses the gameplay virtual camera's field of view, the current screen
            // aspect ratio and the active camera's clip planes. GetGPUProjectionMatrix with false
            // adapts it to the graphics API's conventions, and multiplying by worldToCameraMatrix
            // makes one matrix that takes world positions straight to projected space.
            WorldToScreenMatrix =
                GL.GetGPUProjectionMatrix(projectionMatrix, false) * ActiveCamera.worldToCameraMatrix;
        }

        /// <summary>
        /// Cursor visibility is updated first, then one of two direction modes fills
        /// mLastMousePanInput. This method does not move the rig.
        /// </summary>
        private void UpdateMousePan()
        {
            CheckEdgePan(Input.mousePosition);
            
            if (mSettings.Use360EdgePan)
            {
                // 360 mode gives a unit vector pointing from the screen centre toward the mouse.
                mLastMousePanInput = Get360Direction(Input.mousePosition, new Vector3(Screen.width / 2f, Screen.height / 2f));
            }
            else
            {
                mLastMousePanInput = GetFixedDirection(Input.mousePosition,
                    new Rect(0, 0, Screen.width, Screen.height), mSettings.LeftOffset, mSettings.TopOffset);
            }
        }
     
        // Move the camera to the next position according to the passed-in direction [and speed]
        private void MoveCameraByDirection(Vector2 direction, float amplitute)
        {
            // Both the local lock and the global input focus lock block panning.
            if (IsCameraControlsLocked || InputFocusService.IsFocusLocked)
                return;
            
            // Screen direction maps to world XZ. For example, Vector2.up with speed 2 and
            // amplitude 0.5 moves the rig by (0, 0, 1) per call, and RTSCameraRig shifts its
            // look-at point by the same amount, clamped to its bounds.
            mSettings.GameplayCamera.PanInDirection(new Vector3(direction.x, 0, direction.y) * mSettings.CameraSpeed * amplitute);
        }
        
        // Check if the mouse is on the screen edge or not
        private void CheckEdgePan(Vector3 mousePosition)
        {
            // The cursor hides within one pixel of any edge. On a 1920-wide screen, an x at or
            // above 1919, or at or below 1, counts as out.
            var isOutX = mousePosition.x >= Screen.width - 1 || mousePosition.x - 1 <= 0;
            var isOutY = mousePosition.y >= Screen.height - 1 || mousePosition.y - 1 <= 0;
            Cursor.visible = !(isOutX || isOutY);
        }
        
        /// <summary>
        /// Each axis reduces to -1, 0 or 1 from the sign of the border vector. A component is 0
        /// only when the mouse sits exactly on the screen centre along that axis.
        /// </summary>
        private Vector2 GetFixedDirection(Vector3 mousePosition, Rect cameraBounds, float offsetX, float offsetY)
        {
            var border = GetBorderVector(mousePosition, cameraBounds, offsetX, offsetY);
            return new Vector2((border.x == 0 ? 0 : border.x > 0 ? 1 : -1),
                (border.y == 0 ? 0 : border.y > 0 ? 1 : -1));
        }

        /// <summary>
        /// Example: with centre (960, 540) and mouse (1920, 540), the result is (1, 0). A mouse
        /// exactly at the centre gives the zero vector.
        /// </summary>
        private Vector2 Get360Direction(Vector3 mousePosition, Vector3 screenCenter)
        {
            mousePosition = -(screenCenter - mousePosition);
            return new Vector2(mousePosition.x, mousePosition.y).normalized;
        }
        
        private Vector3 GetBorderVector(Vector3 mousePosition, Rect cameraBounds, float offsetX, float offsetY)
        {
            // The offsets widen the rect by offset times width or height on each side without
            // moving its centre. So border is the mouse's offset from the screen centre, clamped
            // to half the widened size. Example: 1920x1080 with offsetX 0.1 gives a rect starting
            // at x -192 and spanning 2304, centred on 960, so a mouse at x 100 yields -860.
            var widthOffset = -offsetX * cameraBounds.width;
            var heightOffset = -offsetY * cameraBounds.height;
            var bounds = new Rect(cameraBounds.x + widthOffset, cameraBounds.y + heightOffset,
                cameraBounds.width - widthOffset * 2, cameraBounds.height - heightOffset * 2);

            var border = new Vector3(mousePosition.x - bounds.xMin - bounds.width / 2,
                mousePosition.y - bounds.yMin - bounds.height / 2, 0);

            border.x = Mathf.Clamp(border.x, -bounds.width / 2, bounds.width / 2);
            border.y = Mathf.Clamp(border.y, -bounds.height / 2, bounds.height / 2);

            return border;
        }

        private void OnPostCinemachineCameraMove(ICinemachineCamera activeCamera, Camera activeUnityCamera)
        {
            // Kind of cheating, we definitely need to generalize this
            if (activeCamera.VirtualCameraGameObject != mSettings.GameplayCamera.VirtualCamera.gameObject)
            {
                // Updates from any other virtual camera leave the matrix alone.
                return;
            }

            UpdateScreenMatrix();
        }

        #region IUse<InputService>

        /// <summary>
        /// Handlers go on top of the scroll stack and the backslash key-down stack. Unbind removes
        /// the same method-group delegates, which compare equal by target and method.
        /// </summary>
        void IUse<InputService>.Bind(InputService service)
        {
            mInputService = service;
            mInputService.MouseScrollActionList.AddToTop(OnMouseScroll);
            mInputService.GetKeyDownHandlerStack(kResetCameraZoomKey).AddToTop(OnBackslashPressed);
        }

        void IUse<InputService>.Unbind(InputService service)
        {
            mInputService.MouseScrollActionList.Remove(OnMouseScroll);
            mInputService.GetKeyDownHandlerStack(kResetCameraZoomKey).Remove(OnBackslashPressed);
            mInputService = null;
        }

        #endregion
        
        public void SetMousePan(bool isOn)
        {
            // Turning mouse pan on turns Y-axis recentering off, and GetMousePanEnabled reads back
            // the inverse.
            mSettings.GameplayCamera.VirtualCamera.m_YAxisRecentering.m_enabled = !isOn;
        }

        public bool GetMousePanEnabled()
        {
            return !mSettings.GameplayCamera.VirtualCamera.m_YAxisRecentering.m_enabled;
        }

        private void OnBackslashPressed(KeyCode keyCode, ref bool isHandled, ref bool removeHandler)
        {
            // Ignored while the console is open. Otherwise the desired Y returns to
            // kDefaultCameraZoom and Update eases the axis there.
            if (!Carbon.Presentation.Unity.ConsoleController.IsShown)
            {
                if (keyCode != kResetCameraZoomKey)
                    return;

                mDesiredFreeLookYValue = kDefaultCameraZoom;
            }
        }

        private void OnMouseScroll(float value, ref bool isHandled, ref bool removeHandler)
        {
            if (IsCameraControlsLocked)
            {
                return;
            }
        }
    }
}
