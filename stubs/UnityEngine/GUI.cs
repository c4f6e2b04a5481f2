// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle). The player loop runs the OnGUI pass each frame
// after rendering; each pass records the labels, buttons and textures drawn. The host clicks a button by its text
// with Click, and the button returns true the next time it is drawn (a toggle flips). Text fields keep their text.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        public static List<KeyValuePair<Rect, Texture>> DrawnTextures { get; } = new List<KeyValuePair<Rect, Texture>>();

        public static void DrawTexture(Rect position, Texture image)
        {
            DrawnTextures.Add(new KeyValuePair<Rect, Texture>(position, image));
        }

        internal static void BeginPass()
        {
            DrawnTextures.Clear();
            GUILayout.Drawn.Clear();
        }
    }

    public static class GUILayout
    {
        private static readonly HashSet<string> sClicks = new HashSet<string>();

        public static List<string> Drawn { get; } = new List<string>();

        public static void Click(string buttonText)
        {
            sClicks.Add(buttonText);
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Drawn.Add(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            Drawn.Add(text);
            return sClicks.Remove(text) ? !value : value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Drawn.Add(text);
            return sClicks.Remove(text);
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return Mathf.Clamp(value, leftValue, rightValue);
        }
    }
}
