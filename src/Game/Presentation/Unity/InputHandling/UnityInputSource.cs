/*
 * Supplies input from Unity's Input class, computing press and release edges from two snapshots of
 * button and key state. UpdateInputState must run once per frame before edge queries. GetKey,
 * GetMouseButton, position and scroll read Unity directly.
 */
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class UnityInputSource : IInputSource
    {
        /// <summary>
        /// Snapshots for mouse buttons 0 to 2; edge queries for other buttons fall outside the
        /// arrays.
        /// </summary>
        private bool[] mPreviousMouseButtonDown = new bool[3];
        private bool[] mCurrentMouseButtonDown = new bool[3];
        /// <summary>
        /// Edge queries index the key arrays by key code value, so only codes below 320 can be
        /// asked for.
        /// </summary>
        private const int kNumKeys = 320;
        private bool[] mPreviousKeyDown = new bool[kNumKeys];
        private bool[] mCurrentKeyDown = new bool[kNumKeys];

        public void UpdateInputState()
        {
            UpdateMouseButtonDownState(mCurrentMouseButtonDown);
            UpdateKeyDownState(mCurrentKeyDown);
        }

        public bool GetKey(KeyCode key)
        {
            return Input.GetKey(key);
        }

        public bool GetKeyDown(KeyCode key)
        {
            return !WasKeyDown(key) && IsKeyDown(key);
        }

        public bool GetKeyUp(KeyCode key)
        {
            return WasKeyDown(key) && !IsKeyDown(key);
        }

        public bool GetMouseButton(int mouseButton)
        {
            return Input.GetMouseButton(mouseButton);
        }

        public bool GetMouseButtonDown(int mouseButton)
        {
            return !WasClickDown(mouseButton) && IsClickDown(mouseButton);
        }

        public bool GetMouseButtonUp(int mouseButton)
        {
            return WasClickDown(mouseButton) && !IsClickDown(mouseButton);
        }

        public Vector3 MousePosition
        {
            get { return Input.mousePosition; }
        }

        public float MouseScrollDelta
        {
            get { return Input.GetAxis("Mouse ScrollWheel"); }
        }

        /// <summary>
        /// Copying the current snapshot into the previous one before refilling is what produces
        /// edges: if frame N reads a button up and frame N+1 reads it held, previous false and
        /// current true give a down edge for exactly that update.
        /// </summary>
        private void UpdateMouseButtonDownState(bool[] currentMouseButtonDown)
        {
            System.Array.Copy(currentMouseButtonDown, mPreviousMouseButtonDown, 3);
            for (var i = 0; i < 3; ++i)
            {
                currentMouseButtonDown[i] = Input.GetMouseButton(i);
            }
        }

        private bool WasClickDown(int mouseButton)
        {
            return mPreviousMouseButtonDown[mouseButton];
        }

        private bool IsClickDown(int mouseButton)
        {
            return mCurrentMouseButtonDown[mouseButton];
        }

        /// <summary>
        /// Same copy-then-refill order as the mouse snapshot, reading every key code from 0 to 319.
        /// </summary>
        private void UpdateKeyDownState(bool[] currentKeyDown)
        {
            System.Array.Copy(currentKeyDown, mPreviousKeyDown, kNumKeys);
            for (var i = 0; i < kNumKeys; ++i)
            {
                currentKeyDown[i] = Input.GetKey((KeyCode)i);
            }
        }

        private bool WasKeyDown(KeyCode key)
        {
            return mPreviousKeyDown[(int)key];
        }

        private bool IsKeyDown(KeyCode key)
        {
            return mCurrentKeyDown[(int)key];
        }
    }
}
