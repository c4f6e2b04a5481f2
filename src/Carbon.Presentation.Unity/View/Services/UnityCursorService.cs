/*
 * Applies cursor textures loaded from asset bundles, and confines the cursor to the window when
 * constructed to do so. SetCursorTexture remembers the last state so a resolution change can
 * re-apply it, and focus changes re-apply the lock mode. The asset bundle manager must be bound
 * before SetUp, because SetUp resets to the default cursor through it.
 */
using Carbon.Core.AppFlow.Events;
using Carbon.Core.Events;
using Carbon.Core.Rendering;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class UnityCursorService : ISetUp, IUse<IEventSystem>, IUse<IResolutionSettings>, IUse<AssetBundleManager>
    {
        private AssetBundleManager mBundleManager;
        private readonly bool mConfineCursor;
        private UnityCursorState mCursorState;
        private IResolutionSettings mResolutionSettings;

        public UnityCursorService(bool confineCursor)
        {
            mConfineCursor = confineCursor;
        }

        public bool CursorVisible => Cursor.visible;
        public UnityCursorState CursorState => mCursorState;

        void ISetUp.SetUp()
        {
            ResetCursor();
            ConfineCursor();
        }

        void ISetUp.TearDown()
        {
            // Releases any confinement when the service is torn down.
            Cursor.lockState = CursorLockMode.None;
        }

        public void SetCursorTexture(UnityCursorState cursorState)
        {
            // The state is stored before loading, so even a state whose texture fails to load is
            // the one re-applied on resolution changes.
            mCursorState = cursorState;

            var texture = mBundleManager.LoadAsset<Texture2D>(cursorState.Texture);

            if (texture == null)
            {
                // A missing texture falls back to the system cursor.
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                return;
            }

            // The hotspot is a fraction of texture size. For example, a 32x32 texture with (0.5,
            // 0.5) gives a hotspot of (16, 16).
            var hotspot = new Vector2(texture.width * cursorState.HotspotPercent.x,
                texture.height * cursorState.HotspotPercent.y);
            Cursor.SetCursor(texture, hotspot, CursorMode.Auto);
        }

        public void SetCursorVisible(bool visible)
        {
            Cursor.visible = visible;
        }

        public void ResetCursor()
        {
            SetCursorTexture(UnityCursorState.Default);
        }

        public void ConfineCursor()
        {
            // The confine flag is fixed at construction, so calling this only re-asserts the same
            // lock mode.
            Cursor.lockState = mConfineCursor ? CursorLockMode.Confined : CursorLockMode.None;
        }

        private void ApplicationFocusEventHandler(ApplicationFocusChangedEvent ev)
        {
            ConfineCursor();
        }

        private void ResolutionChanged()
        {
            SetCursorTexture(mCursorState);
        }

        void IUse<IEventSystem>.Bind(IEventSystem service)
        {
            service.AddHandler<ApplicationFocusChangedEvent, UnityCursorService>(ApplicationFocusEventHandler);
        }

        void IUse<IEventSystem>.Unbind(IEventSystem service)
        {
            service.RemoveHandler<ApplicationFocusChangedEvent>(ApplicationFocusEventHandler);
        }

        void IUse<IResolutionSettings>.Bind(IResolutionSettings service)
        {
            mResolutionSettings = service;
            mResolutionSettings.ResolutionChanged += ResolutionChanged;
        }

        void IUse<IResolutionSettings>.Unbind(IResolutionSettings service)
        {
            // Unsubscribes from the stored instance rather than the argument, so Bind must have
            // run first.
            mResolutionSettings.ResolutionChanged -= ResolutionChanged;
            mResolutionSettings = null;
        }

        void IUse<AssetBundleManager>.Bind(AssetBundleManager service)
        {
            mBundleManager = service;
        }

        void IUse<AssetBundleManager>.Unbind(AssetBundleManager service)
        {
            mBundleManager = null;
        }
    }
}
