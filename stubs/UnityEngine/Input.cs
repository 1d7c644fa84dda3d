// Stand-in for the Unity engine's input (UnityEngine.Input): state set by the host frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only these four keys exist here, unlike Unity's full list of key codes.
    /// </summary>
    public enum KeyCode { None, Escape, Home, End }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase { get; }
    }

    /// <summary>The host drives a mouse, so the screen is never touched.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], wasHeld = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), oldKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && !wasHeld[button];
        public static bool GetMouseButtonUp(int button) => !held[button] && wasHeld[button];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !oldKeys.Contains(key);

        /// <summary>
        /// Unity offers no way to set input from code; here the host feeds every value through
        /// these calls.
        /// </summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetMouseButton(int button, bool isHeld) => held[button] = isHeld;
        public static void SetKey(KeyCode key, bool isHeld) { if (isHeld) keys.Add(key); else keys.Remove(key); }

        internal static void EndFrame()
        {
            held.CopyTo(wasHeld, 0);
            oldKeys.Clear();
            oldKeys.UnionWith(keys);
        }

        internal static void Reset()
        {
            System.Array.Clear(held); System.Array.Clear(wasHeld);
            keys.Clear(); oldKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
