/*
 * Checks pointer hits on the scene's canvas and the geometry of its deformable sprite and map
 * frustum drawer. Each test sets up graphics or corner points and runs a frame so the canvas
 * rebuilds. It then reads the input module's hit or the canvas renderer's mesh.
 */
using Carbon.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Device = UnityEngine.Input;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class UITests : PresentationTest
    {
        [Fact]
        public void ThePointerIsOverTheTopmostGraphicUnderIt()
        {
            var module = EventSystem.current.GetComponent<OrcaStandaloneInputModule>();
            GameObject topPanel = null;
            // Fifteen identical panels overlap at (400,400); the last one made is topmost, and it
            // is the one the pointer reports.
            for (var i = 0; i < 15; ++i)
            {
                topPanel = new GameObject("Panel", typeof(RectTransform), typeof(CanvasRenderer));
                topPanel.transform.SetParent(mScene.FrustumIndicator.transform.parent.parent);
                topPanel.AddComponent<Image>();
                topPanel.transform.position = new Vector3(400f, 400f, 0f);
                ((RectTransform)topPanel.transform).sizeDelta = new Vector2(100f, 100f);
            }
            RunFrame(); // the canvas draws its graphics before the pointer can hit them

            Device.SetMousePosition(new Vector3(400f, 400f, 0f));
            RunFrame();
            Assert.Same(topPanel, module.GetGameObjectUnderPointer());

            // (1700,160) hits the frustum indicator, (1600,100) an object named TacticalMap, and
            // (100,100) nothing at all, so the keyboard and mouse cursor is over no object.
            Device.SetMousePosition(new Vector3(1700f, 160f, 0f));
            RunFrame();
            Assert.Same(mScene.FrustumIndicator.gameObject, module.GetGameObjectUnderPointer());

            Device.SetMousePosition(new Vector3(1600f, 100f, 0f));
            RunFrame();
            Assert.Equal("TacticalMap", module.GetGameObjectUnderPointer().name);

            Device.SetMousePosition(new Vector3(100f, 100f, 0f));
            RunFrame();
            Assert.Null(module.GetGameObjectUnderPointer());
            Assert.False(EventSystem.current.IsPointerOverGameObject(InputService.kKeyboardMouseCursorID));
        }

        [Fact]
        public void WithReversedGraphicsIgnoredTheOverlayPointerHitsAGraphicWhereItLies()
        {
            var module = EventSystem.current.GetComponent<OrcaStandaloneInputModule>();
            // With reversed graphics ignored, the hit at (1700,160) still lands on the frustum
            // indicator, with a world position equal to the screen point and a distance of 0.
            mScene.FrustumIndicator.GetComponentInParent<OrcaGraphicRaycaster>().ignoreReversedGraphics = true;
            RunFrame();

            Device.SetMousePosition(new Vector3(1700f, 160f, 0f));
            RunFrame();
            var hit = module.GetLastPointerEventData(InputService.kKeyboardMouseCursorID).pointerCurrentRaycast;
            Assert.Same(mScene.FrustumIndicator.gameObject, hit.gameObject);
            Assert.Equal(new Vector3(1700f, 160f, 0f), hit.worldPosition);
            Assert.Equal(0f, hit.distance);
        }

        [Fact]
        public void TheDeformableSpriteDrawsTheCornersItIsGivenWhenApplied()
        {
            var sprite = mScene.FrustumIndicator;
            RunFrame();
            // In WorldPosition mode the vertices are the four points in the order bottom left, top
            // left, top right, bottom right, joined as the triangles 0-1-2 and 0-2-3.
            sprite.CornerPositionType = UIDeformableSprite.CornerPositions.WorldPosition;
            sprite.BottomLeftPoint = new Vector3(-40f, -30f, 0f);
            sprite.TopLeftPoint = new Vector3(-30f, 30f, 0f);
            sprite.TopRightPoint = new Vector3(50f, 35f, 0f);
            sprite.BottomRightPoint = new Vector3(40f, -30f, 0f);
            sprite.ApplyVertices();
            RunFrame();

            Assert.Equal(new[] { sprite.BottomLeftPoint, sprite.TopLeftPoint, sprite.TopRightPoint, sprite.BottomRightPoint }, sprite.canvasRenderer.mesh.vertices);
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, sprite.canvasRenderer.mesh.triangles);
        }

        [Fact]
        public void TheDeformableSpriteMovesOrScalesItsRectsCornersAndDrawsNothingWithoutASprite()
        {
            var sprite = mScene.FrustumIndicator;
            RunFrame();
            // Offset mode adds each point to its rect corner; the rect spans (-40,-30) to (40,30),
            // so the top-right offset (10,5) gives (50,35), and the unset points leave their
            // corners.
            sprite.CornerPositionType = UIDeformableSprite.CornerPositions.Offset;
            sprite.TopRightPoint = new Vector3(10f, 5f, 0f);
            sprite.ApplyVertices();
            RunFrame();
            Assert.Equal(new[] { new Vector3(-40f, -30f, 0f), new Vector3(-40f, 30f, 0f), new Vector3(50f, 35f, 0f), new Vector3(40f, -30f, 0f) }, sprite.canvasRenderer.mesh.vertices);

            // Multiplier mode scales each corner: (40,30) times (2,1) gives (80,30), and the
            // others, multiplied by one, stay put.
            sprite.CornerPositionType = UIDeformableSprite.CornerPositions.Multiplier;
            sprite.BottomLeftPoint = sprite.TopLeftPoint = sprite.BottomRightPoint = Vector3.one;
            sprite.TopRightPoint = new Vector3(2f, 1f, 0f);
            sprite.ApplyVertices();
            RunFrame();
            Assert.Equal(new[] { new Vector3(-40f, -30f, 0f), new Vector3(-40f, 30f, 0f), new Vector3(80f, 30f, 0f), new Vector3(40f, -30f, 0f) }, sprite.canvasRenderer.mesh.vertices);

            // Without a sprite, applying the vertices yields an empty mesh.
            sprite.sprite = null;
            sprite.ApplyVertices();
            RunFrame();
            Assert.Empty(sprite.canvasRenderer.mesh.vertices);
        }

        [Fact]
        public void TheFrustumDrawerRedrawsTheMapFrustumEachFrame()
        {
            var drawer = mScene.FrustumDrawer;
            // The drawer rebuilds from UIFrustumVerts each frame: the third corner (960,540) maps
            // to (1700,160), and doubling it to (1920,1080) moves the drawn vertex by (160,120) to
            // (1860,280).
            UILevelAssetPreviewRenderer.UIFrustumVerts = new[] { new Vector3(0f, 0f), new Vector3(0f, 540f), new Vector3(960f, 540f), new Vector3(960f, 0f) };
            RunFrame();
            Assert.Equal(new Vector3(1700f, 160f, 0f), drawer.canvasRenderer.mesh.vertices[2]);

            UILevelAssetPreviewRenderer.UIFrustumVerts = new[] { new Vector3(0f, 0f), new Vector3(0f, 0f), new Vector3(1920f, 1080f), new Vector3(0f, 0f) };
            RunFrame();
            Assert.Equal(new Vector3(1860f, 280f, 0f), drawer.canvasRenderer.mesh.vertices[2]);
        }
    }
}
