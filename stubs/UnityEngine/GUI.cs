// Stand-in for the Unity engine's immediate-mode GUI. Controls are drawn nowhere: each returns its
// value, or what the host set for it. A control is named by its own text or, for sliders and text
// fields, by the label drawn just before it (rich-text tags left out). Not Unity.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, these controls read no mouse or keyboard input; a value given to GUI.Set
    /// goes to the first control whose tag-stripped name contains its caption, once, and is then
    /// removed.
    /// </summary>
    public class GUIStyle
    {
        public int fontSize;
        public bool richText;
        public FontStyle fontStyle;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; richText = other.richText; fontStyle = other.fontStyle; }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle(), toggle = new GUIStyle(), textField = new GUIStyle(), button = new GUIStyle();
    }

    public class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        private static readonly Dictionary<string, object> s_pending = new Dictionary<string, object>();
        private static string s_lastLabel = "";
        public static Color backgroundColor { get; set; }
        public static Color contentColor { get; set; }
        public static GUISkin skin { get; } = new GUISkin();

        /// <summary>Host input: the next control whose name contains the caption returns the value (true clicks a button).</summary>
        public static void Set(string caption, object value) => s_pending[caption] = value;

        internal static void BeginFrame() => s_lastLabel = "";
        internal static void Label(string text) => s_lastLabel = Plain(text);
        private static string Plain(string text) => Regex.Replace(text ?? "", "<.*?>", "");

        internal static T Control<T>(string name, T value)
        {
            string key = s_pending.Keys.FirstOrDefault(k => Plain(name).Contains(k));
            if (key == null) return value;
            value = (T)s_pending[key];
            s_pending.Remove(key);
            return value;
        }

        internal static string LastLabel => s_lastLabel;
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func(id); return clientRect; }
        public static void FocusWindow(int windowID) { }
        public static bool Button(Rect position, string text) => Control(text, false);
    }

    public static class GUILayout
    {
        /// <summary>
        /// Width and Height ignore their argument and return an empty option, whereas Unity's
        /// options carry the size.
        /// </summary>
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Label(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(text);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) =>
            GUI.Control(GUI.LastLabel, value);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Control(text, value);
        public static string TextField(string text, params GUILayoutOption[] options) => GUI.Control(GUI.LastLabel, text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Control(text, false);
    }
}
