// Stand-in for the Unity engine's input (UnityEngine.Input): state set by the host frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Backspace, Return, Escape, Space, Home, End }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], wasHeld = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), oldKeys = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static int touchCount => touchList.Length;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => held[button] && !wasHeld[button];
        public static bool GetMouseButtonUp(int button) => !held[button] && wasHeld[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !oldKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keys.Contains(key) && oldKeys.Contains(key);

        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetMouseButton(int button, bool isHeld) => held[button] = isHeld;
        public static void SetKey(KeyCode key, bool isHeld) { if (isHeld) keys.Add(key); else keys.Remove(key); }
        public static void SetTouches(params Touch[] list) => touchList = list ?? new Touch[0];

        internal static void EndFrame()
        {
            held.CopyTo(wasHeld, 0);
            oldKeys.Clear();
            oldKeys.UnionWith(keys);
            var next = new List<Touch>();
            foreach (var t in touchList)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                var n = t;
                n.phase = TouchPhase.Stationary;
                next.Add(n);
            }
            touchList = next.ToArray();
        }

        internal static void Reset()
        {
            System.Array.Clear(held); System.Array.Clear(wasHeld);
            keys.Clear(); oldKeys.Clear();
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
