/*
 * Debug overlay that outlines the camera service's inset region on screen in red. Binding
 * registers it with the debugger host, keeps the service and subscribes to post-move events, which
 * set its base enabled flag. DrawGUI reads LeftOffset from the bound service's settings, so Bind
 * must run before it.
 */
using Carbon.Core;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class CameraVisualizer : DebuggerServiceBase, IUse<CameraService>
    {
        private Texture2D kBorderTexture = Texture2D.whiteTexture;
        private CameraService mCameraService;

        public override string Name
        {
            get { return "CameraVisualizer"; }
        }

        /// <summary>
        /// LeftOffset is a fraction of screen size taken off every side; with 0.1 on 1920x1080 the
        /// rect starts at (192, 108) and is 1536x864. Zero draws nothing.
        /// </summary>
        public override void DrawGUI()
        {
            if (mCameraService.Settings.LeftOffset == 0)
            {
                return;
            }
            var buffer = mCameraService.Settings.LeftOffset;
            var rect = new Rect(Screen.width * buffer, Screen.height * buffer, Screen.width * (1 - buffer * 2), Screen.height * (1 - buffer * 2));
            DrawScreenRect(rect, Color.red);
        }

        /// <summary>
        /// Draws four one-pixel lines with the white texture tinted by GUI.color, which stays set
        /// to the given color afterwards.
        /// </summary>
        private void DrawScreenRect(Rect rect, Color guiColor)
        {
            GUI.color = guiColor;
            GUI.DrawTexture(new Rect(rect.xMin, rect.yMin, rect.width, 1), kBorderTexture);
            GUI.DrawTexture(new Rect(rect.xMin, rect.yMin, 1, rect.height), kBorderTexture);
            GUI.DrawTexture(new Rect(rect.xMax, rect.yMin, 1, rect.height), kBorderTexture);
            GUI.DrawTexture(new Rect(rect.xMin, rect.yMax, rect.width, 1), kBorderTexture);
        }

        void IUse<CameraService>.Bind(CameraService service)
        {
            DebuggerHost.Register(new DebuggerEntry(this));
            service.PostCameraMove += OnPostCameraMove;
            mCameraService = service;
        }

        void IUse<CameraService>.Unbind(CameraService service)
        {
            DebuggerHost.Unregister(new DebuggerEntry(this));
            service.PostCameraMove -= OnPostCameraMove;
        }

        private void OnPostCameraMove(Camera camera)
        {
            base.enabled = true;
        }
    }
}
