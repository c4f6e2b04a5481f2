// Stand-in for UnityEngine.Input and KeyCode. The stand-in is the device: the host (the example or a test)
// presses keys and buttons, moves the mouse and scrolls through the Set* members; the project reads them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backslash,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
        RightShift,
        LeftShift,
        RightControl,
        LeftControl,
        RightAlt,
        LeftAlt
    }

    public static class Input
    {
        private const string kScrollWheelAxis = "Mouse ScrollWheel";
        private static readonly HashSet<KeyCode> sKeysHeld = new HashSet<KeyCode>();
        private static readonly bool[] sMouseButtonsHeld = new bool[3];
        private static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static Vector2 mouseScrollDelta
        {
            get { return new Vector2(0f, GetAxis(kScrollWheelAxis)); }
        }

        public static bool GetKey(KeyCode key)
        {
            return sKeysHeld.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return sMouseButtonsHeld[button];
        }

        public static float GetAxis(string axisName)
        {
            return sAxes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
                sKeysHeld.Add(key);
            else
                sKeysHeld.Remove(key);
        }

        public static void SetMouseButton(int button, bool held)
        {
            sMouseButtonsHeld[button] = held;
        }

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        // The wheel moves for one frame: the player loop clears it after the frame.
        public static void SetScroll(float delta)
        {
            sAxes[kScrollWheelAxis] = delta;
        }

        internal static void EndFrame()
        {
            sAxes.Remove(kScrollWheelAxis);
        }

        public static void Reset()
        {
            sKeysHeld.Clear();
            System.Array.Clear(sMouseButtonsHeld, 0, sMouseButtonsHeld.Length);
            sAxes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
