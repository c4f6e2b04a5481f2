/*
 * Buffers input that the host tools push in and exposes it as per-frame state. The Set and Scroll
 * calls may come at any time and change only the live state. UpdateInputState, called once per
 * frame before any query, snapshots that state, and the Down and Up queries compare this snapshot
 * with the previous one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The input source used when the game runs inside the Graphite tools: the tools hand on the keys, buttons, pointer
    /// and wheel as they change, and each frame's state is taken from what they handed on.
    /// </summary>
    public class GraphiteInputSource : IInputSource
    {
        /// <summary>
        /// Live keys as last set by SetKey, read only when UpdateInputState snapshots them.
        /// </summary>
        private readonly HashSet<KeyCode> mKeysHeld = new HashSet<KeyCode>();
        private readonly HashSet<KeyCode> mPreviousKeysHeld = new HashSet<KeyCode>();
        private readonly HashSet<KeyCode> mCurrentKeysHeld = new HashSet<KeyCode>();
        /// <summary>
        /// Indexed by mouse button 0 to 2; any other index throws IndexOutOfRangeException in the
        /// setter and in the queries.
        /// </summary>
        private readonly bool[] mMouseButtonsHeld = new bool[3];
        private readonly bool[] mPreviousMouseButtonDown = new bool[3];
        private readonly bool[] mCurrentMouseButtonDown = new bool[3];
        /// <summary>
        /// Sums every Scroll call since the last update, so several wheel events in one frame add
        /// up.
        /// </summary>
        private float mPendingScrollDelta;

        public Vector3 MousePosition { get; private set; }
        public float MouseScrollDelta { get; private set; }

        public void SetKey(KeyCode key, bool held)
        {
            if (held)
                mKeysHeld.Add(key);
            else
                mKeysHeld.Remove(key);
        }

        public void SetMouseButton(int mouseButton, bool held)
        {
            mMouseButtonsHeld[mouseButton] = held;
        }

        public void SetMousePosition(Vector3 position)
        {
            MousePosition = position;
        }

        public void Scroll(float delta)
        {
            mPendingScrollDelta += delta;
        }

        public void UpdateInputState()
        {
            // The previous snapshot must be taken before the current one is overwritten. For
            // example, a key set held before frame N is in current but not in previous at N, so
            // GetKeyDown is true for that one frame. At N+1 it is in both, so only GetKey is true.
            mPreviousKeysHeld.Clear();
            mPreviousKeysHeld.UnionWith(mCurrentKeysHeld);
            mCurrentKeysHeld.Clear();
            mCurrentKeysHeld.UnionWith(mKeysHeld);
            System.Array.Copy(mCurrentMouseButtonDown, mPreviousMouseButtonDown, 3);
            System.Array.Copy(mMouseButtonsHeld, mCurrentMouseButtonDown, 3);
            // Publishes the frame's total scroll and starts the next sum at zero, so with no new
            // Scroll calls the next frame reads 0.
            MouseScrollDelta = mPendingScrollDelta;
            mPendingScrollDelta = 0f;
        }

        public bool GetKey(KeyCode key)
        {
            return mCurrentKeysHeld.Contains(key);
        }

        public bool GetKeyDown(KeyCode key)
        {
            return !mPreviousKeysHeld.Contains(key) && mCurrentKeysHeld.Contains(key);
        }

        public bool GetKeyUp(KeyCode key)
        {
            return mPreviousKeysHeld.Contains(key) && !mCurrentKeysHeld.Contains(key);
        }

        public bool GetMouseButton(int mouseButton)
        {
            return mCurrentMouseButtonDown[mouseButton];
        }

        public bool GetMouseButtonDown(int mouseButton)
        {
            return !mPreviousMouseButtonDown[mouseButton] && mCurrentMouseButtonDown[mouseButton];
        }

        public bool GetMouseButtonUp(int mouseButton)
        {
            return mPreviousMouseButtonDown[mouseButton] && !mCurrentMouseButtonDown[mouseButton];
        }
    }
}
