// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle). Nothing is drawn: each OnGUI pass records its
// controls in order (see GUIPass), and input queued for the next pass reaches the control with that number.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            // Copies only these four settings, while Unity's copy constructor copies every setting
            // of the style.
            alignment = other.alignment;
            padding = new RectOffset { left = other.padding.left, right = other.padding.right, top = other.padding.top, bottom = other.padding.bottom };
            normal = new GUIStyleState { background = other.normal.background };
            fixedWidth = other.fixedWidth;
        }

        public TextAnchor alignment { get; set; }

        public RectOffset padding { get; set; } = new RectOffset();

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public float fixedWidth { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string kind, float value)
        {
            Kind = kind;
            Value = value;
        }

        public string Kind { get; private set; }

        public float Value { get; private set; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }

        public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption("MinWidth", width); }

        public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption("MaxWidth", width); }

        public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption("MinHeight", height); }

        public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption("MaxHeight", height); }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUIPass.Record("Label", text, null);
        }

        /// <summary>
        /// The style and layout options are ignored here, while in Unity they shape how the label
        /// is laid out and drawn.
        /// </summary>
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIPass.Record("Label", text, null);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUIPass.Record("Button", text, null) != null;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return GUIPass.Record("TextField", null, text) ?? text;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return GUIPass.Record("TextArea", null, text) ?? text;
        }

        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
        {
            string caption = String.Join(" | ", texts.Select((text, i) => i == selected ? "*" + text : text));
            string input = GUIPass.Record("Toolbar", caption, selected.ToString());
            return input != null && Int32.TryParse(input, out int chosen) && chosen >= 0 && chosen < texts.Length ? chosen : selected;
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            GUIPass.BeginRow();
        }

        public static void EndHorizontal()
        {
            GUIPass.EndRow();
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // Returns the given position unchanged, while Unity returns the position after the
            // user scrolls.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, and 1280 by 720 unless set, while in Unity Screen.width and height are
        /// read-only and report the real window size.
        /// </summary>
        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;
    }
}
