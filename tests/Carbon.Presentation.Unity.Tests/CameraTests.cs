/*
 * Checks the camera service by feeding simulated input through Device, which aliases
 * UnityEngine.Input, for arrow keys, scroll and backslash. Each test advances the harness with
 * RunFrame or RunFrames and then reads the scene's pan rig, free-look axis or main camera. Input
 * is released after the frames it should act on, so it does not leak into later frames.
 */
using Carbon.Core.Data;
using UnityEngine;
using Xunit;
using Device = UnityEngine.Input;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class CameraTests : PresentationTest
    {
        private CameraService Camera
        {
            get { return Get<CameraService>(); }
        }

        [Fact]
        public void ArrowKeysPanAlongTheGroundAndTheRigMovesToItsLookAtWithinItsBounds()
        {
            // Bounds centred on the origin with size 100 on x and z have extents of 50. A look-at
            // at (30, 0, 80) is therefore expected to keep x 30 and settle at z 50.
            Camera.SetGameplayRigBounds(new Bounds(Vector3.zero, new Vector3(100f, 0f, 100f)));
            // The key is held for one frame only. The pan must move the rig forward along z while
            // its height stays 0.
            Device.SetKey(KeyCode.UpArrow, true);
            RunFrame();
            Device.SetKey(KeyCode.UpArrow, false);

            var panned = mScene.PanRig.transform.position;
            Assert.True(panned.z > 0f);
            Assert.Equal(0f, panned.y);

            Camera.LookAt(new Vector3(30f, 0f, 80f));
            // Forty frames give the rig time to reach its look-at, and the checks allow one
            // decimal place.
            RunFrames(40);

            var position = mScene.PanRig.transform.position;
            Assert.Equal(30f, position.x, 1);
            Assert.Equal(50f, position.z, 1);
        }

        [Fact]
        public void APanMovesWhereTheRigSettlesWithinTheMap()
        {
            // No bounds are set here. Three held frames and thirty idle ones are expected to leave
            // the rig at z 3.
            Device.SetKey(KeyCode.UpArrow, true);
            RunFrames(3);
            Device.SetKey(KeyCode.UpArrow, false);
            RunFrames(30);
            Assert.Equal(3f, mScene.PanRig.transform.position.z, 3);

            // A look-at at z 300 ends at exactly z 100, so without explicit bounds the map limits
            // the rig.
            Camera.LookAt(new Vector3(30f, 0f, 300f));
            RunFrames(40);
            Assert.Equal(new Vector3(30f, 0f, 100f), mScene.PanRig.transform.position);
        }

        [Fact]
        public void TheScrollWheelMovesTheFreeLookBetweenItsOrbitsAndBackslashResetsIt()
        {
            var freeLook = Camera.GameplayCameraRig.VirtualCamera;
            // A scroll of 0.5 is expected to put the free-look Y axis at 0.5 and the camera at
            // height 45. Backslash then restores the axis to 1 and the height to 60.
            Device.SetScroll(0.5f);
            RunFrames(10);
            Assert.Equal(0.5f, freeLook.m_YAxis.Value, 3);
            Assert.Equal(45f, mScene.MainCamera.transform.position.y, 3);

            Device.SetKey(KeyCode.Backslash, true);
            RunFrame();
            Device.SetKey(KeyCode.Backslash, false);
            RunFrames(10);
            Assert.Equal(1f, freeLook.m_YAxis.Value, 3);
            Assert.Equal(60f, mScene.MainCamera.transform.position.y, 3);
        }

        [Fact]
        public void TheLensTypeSelectsTheLensKitsCamera()
        {
            Camera.SetGameplayCameraLensType(CameraLensType.Wide);

            Assert.Equal(CameraLensType.Wide, mScene.LensKit.SelectedLensType);
            // Wide is expected to select the camera at index 1 of the scene's lens cameras.
            Assert.Same(mScene.LensCameras[1], mScene.LensKit.SelectedCameraObject);
        }

        [Fact]
        public void TheFrustumTestAndTheScreenMatrixFollowTheRenderedCamera()
        {
            // One frame is rendered first so the frustum and matrix come from a camera already in
            // place.
            RunFrame();

            Assert.True(Camera.IsInFrustum(new Bounds(Vector3.zero, Vector3.one)));
            Assert.False(Camera.IsInFrustum(new Bounds(new Vector3(0f, 0f, -80f), Vector3.one)));
            // The origin maps to (0, 0) through the world-to-screen matrix, so the matrix output
            // is centred on the view.
            var centre = Camera.WorldToScreenMatrix.MultiplyPoint(Vector3.zero);
            Assert.Equal(0f, centre.x, 3);
            Assert.Equal(0f, centre.y, 3);
            Assert.Same(mScene.MainCamera, Camera.ActiveCamera);
        }
    }
}
