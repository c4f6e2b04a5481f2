/*
 * Checks the input service's handler stacks and mouse state by setting keys, buttons, scroll and
 * mouse position on Device and running 0.1 s frames. Handlers are added per key or per action
 * list. The tests cover lock flags, handled and removed handlers, dead zones and the resting
 * timer.
 */
using UnityEngine;
using Xunit;
using Device = UnityEngine.Input;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class InputTests : PresentationTest
    {
        /// <summary>
        /// The key is held for one frame and released for one, so a key down and a key up each
        /// reach their stacks.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Device.SetKey(key, true);
            RunFrame();
            Device.SetKey(key, false);
            RunFrame();
        }

        [Fact]
        public void KeysClicksAndScrollingReachTheirStacks()
        {
            KeyCode pressed = KeyCode.None;
            Input.GetKeyDownHandlerStack(KeyCode.Backslash).AddToTop((KeyCode key, ref bool isHandled, ref bool removeHandler) => pressed = key);
            Vector2 clickedAt = Vector2.zero;
            Input.LeftClickDownActionList.AddToTop((Vector2 position, ref bool isHandled, ref bool removeHandler) => clickedAt = position);
            var scrolled = 0f;
            Input.MouseScrollActionList.AddToTop((float value, ref bool isHandled, ref bool removeHandler) => scrolled = value);

            Press(KeyCode.Backslash);
            Device.SetMousePosition(new Vector3(100f, 200f, 0f));
            Device.SetMouseButton(0, true);
            RunFrame();
            Device.SetScroll(0.5f);
            RunFrame();

            Assert.Equal(KeyCode.Backslash, pressed);
            Assert.Equal(new Vector2(100f, 200f), clickedAt);
            Assert.Equal(0.5f, scrolled);
        }

        [Fact]
        public void TheKeyboardLockSkipsLockableHandlersOnly()
        {
            var lockable = 0;
            var unlockable = 0;
            var stack = Input.GetKeyUpHandlerStack(KeyCode.LeftArrow);
            stack.AddToTop((KeyCode key, ref bool isHandled, ref bool removeHandler) => ++lockable);
            // The false argument marks this handler as not lockable, so it still runs while the
            // keyboard is locked: lockable counts only the unlocked press, while unlockable counts
            // both.
            stack.AddToBottom((KeyCode key, ref bool isHandled, ref bool removeHandler) => ++unlockable, false);

            Input.LockKeyboard(true, this);
            Press(KeyCode.LeftArrow);
            Input.LockKeyboard(false, this);
            Press(KeyCode.LeftArrow);

            Assert.Equal(1, lockable);
            Assert.Equal(2, unlockable);
        }

        [Fact]
        public void AHandledInputStopsTheHandlersBelowAndARemovedHandlerGetsNoMore()
        {
            var calls = "";
            var stack = Input.GetKeyDownHandlerStack(KeyCode.UpArrow);
            stack.AddToBottom((KeyCode key, ref bool isHandled, ref bool removeHandler) => calls += "b");
            // The top handler runs first, marks the key handled so the bottom one is skipped, and
            // asks to be removed; the second press reaches only the bottom one, giving "tb".
            stack.AddToTop((KeyCode key, ref bool isHandled, ref bool removeHandler) => { calls += "t"; isHandled = true; removeHandler = true; });

            Press(KeyCode.UpArrow);
            Press(KeyCode.UpArrow);

            Assert.Equal("tb", calls);
        }

        [Fact]
        public void ClicksAreDroppedWhileLockedOutOrInADeadZone()
        {
            var clicks = 0;
            Input.LeftClickUpActionList.AddToTop((Vector2 position, ref bool isHandled, ref bool removeHandler) => ++clicks);
            Device.SetMousePosition(new Vector3(10f, Screen.height - 10f, 0f));

            Input.SetLockoutControls(true, this);
            Click(false);
            Input.SetLockoutControls(false, this);
            // Of three clicks, the locked-out one and the one in a dead zone are dropped, leaving
            // one.
            Click(true);
            Click(false);

            Assert.Equal(1, clicks);
        }

        // Dead zones hold for the next frame only, as the UI adds them each frame.
        private void Click(bool inDeadZone)
        {
            foreach (var held in new[] { true, false })
            {
                // The zone is added before both the press frame and the release frame, so the up
                // event this handler listens for also falls in it.
                if (inDeadZone)
                    Input.AddDeadMouseZone(new Rect(0f, 0f, 50f, 50f));
                Device.SetMouseButton(0, held);
                RunFrame();
            }
        }

        [Fact]
        public void TheMouseRestsOnceStillForTheTimeoutAndStopsRestingWhenMoved()
        {
            var restedAt = Vector3.zero;
            var stops = 0;
            Input.MouseRestingStart += position => restedAt = position;
            Input.MouseRestingStop += () => ++stops;
            Device.SetMousePosition(new Vector3(30f, 40f, 0f));

            RunFrame();
            // Five frames of 0.1 s make 0.5 s, which is not yet resting; two more, 0.7 s in all,
            // are.
            RunFrames(4);
            Assert.False(Input.MouseResting);

            RunFrames(2);
            Assert.True(Input.MouseResting);
            Assert.Equal(new Vector3(30f, 40f, 0f), restedAt);

            // A one-pixel move ends resting and fires the stop event once.
            Device.SetMousePosition(new Vector3(31f, 40f, 0f));
            RunFrame();
            Assert.False(Input.MouseResting);
            Assert.Equal(1, stops);
        }
    }
}
