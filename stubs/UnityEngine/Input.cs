// Stand-in for the Unity engine's input, logging and screen: keys are fed by the stand-in host and
// last one frame when tapped. Not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Numbered from zero in order here, unlike Unity, whose key codes carry their own values
        /// (Backspace is 8), so integer casts give different numbers.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_tapped = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        /// <summary>Host input: the keys go down together and come up at the end of the next frame.</summary>
        public static void Tap(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys) { s_held.Add(key); s_down.Add(key); s_tapped.Add(key); }
            Event.current = new Event { type = EventType.KeyDown, keyCode = keys[0] };
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_held.ExceptWith(s_tapped);
            s_tapped.Clear();
            Event.current = new Event { type = EventType.Repaint };
        }
    }

    public enum EventType { Repaint, KeyDown, Used }

    public class Event
    {
        public static Event current { get; internal set; } = new Event { type = EventType.Repaint };
        public EventType type;
        public KeyCode keyCode;
        public void Use() => type = EventType.Used;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        /// <summary>
        /// Starts Locked with the cursor hidden, unlike Unity, where lockState starts as None and
        /// visible starts as true.
        /// </summary>
        public static CursorLockMode lockState { get; set; } = CursorLockMode.Locked;
        public static bool visible { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, while Unity reports the real window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        /// <summary>Every line logged, for the host to print.</summary>
        public static readonly List<string> Messages = new List<string>();
        public static void Log(object message) => Messages.Add("[Info   :Unity] " + message);
        public static void LogWarning(object message) => Messages.Add("[Warning:Unity] " + message);
        public static void LogError(object message) => Messages.Add("[Error  :Unity] " + message);
    }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var resource = (T)Activator.CreateInstance(typeof(T), true);
            resource.name = path;
            return resource;
        }
    }
}
