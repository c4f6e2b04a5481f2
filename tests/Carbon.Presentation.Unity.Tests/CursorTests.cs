/*
 * Checks the cursor service against Unity's global Cursor state. Textures are looked up by asset
 * path in the asset bundle manager. The hotspot is given as a fraction of the texture size, and a
 * resolution change reloads the texture. Lock mode is confined on focus and released to None when
 * the bootstrap object is destroyed.
 */
using Carbon.Attributes;
using Carbon.Core.AppFlow.Events;
using Carbon.Core.Rendering;
using Carbon.Core.Unity;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class CursorTests : PresentationTest
    {
        [Fact]
        public void TheCursorTakesItsTextureAndHotspotAndStaysConfinedWhileFocusChanges()
        {
            var cursors = Get<UnityCursorService>();
            var assets = Get<AssetBundleManager>();
            var pointer = new Texture2D(32, 32);
            assets.AddAsset("cursors/pointer", pointer);
            // The cursor is confined as soon as the service exists, before any texture is set.
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);

            cursors.SetCursorTexture(new UnityCursorState(new StreamableAssetDescriptor("cursors/pointer"), new Vector2(0.5f, 0.25f)));
            Assert.Same(pointer, Cursor.texture);
            // A hotspot of (0.5, 0.25) on a 32 by 32 texture gives pixels (16, 8).
            Assert.Equal(new Vector2(16f, 8f), Cursor.hotspot);

            var larger = new Texture2D(64, 64);
            assets.AddAsset("cursors/pointer", larger);
            // The asset is replaced under the same path before the resolution change. The reload
            // then picks up the 64-pixel texture, so the same fractions give (32, 16).
            Get<ResolutionSettings>().SetResolution(2560, 1440);
            Assert.Same(larger, Cursor.texture);
            Assert.Equal(new Vector2(32f, 16f), Cursor.hotspot);

            cursors.SetCursorVisible(false);
            Assert.False(cursors.CursorVisible);

            // Lock is cleared by hand so the focus event has something to restore.
            Cursor.lockState = CursorLockMode.None;
            Bootstrap.PresEventSystem.Broadcast(ApplicationFocusChangedEvent.GetEvent(true));
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);

            Object.Destroy(Bootstrap.gameObject);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
        }

        [Fact]
        public void AMissingTextureFallsBackToTheSystemCursor()
        {
            var cursors = Get<UnityCursorService>();
            cursors.SetCursorTexture(new UnityCursorState(new StreamableAssetDescriptor("cursors/missing"), Vector2.zero));

            // An asset path with nothing behind it leaves Cursor.texture null, which is Unity's
            // system cursor.
            Assert.Null(Cursor.texture);
        }
    }
}
