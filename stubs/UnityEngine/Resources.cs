// Stand-in for the Unity engine (UnityEngine): Resources, answering with what the host registered.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) => assets[path] = asset;
        internal static void Clear() => assets.Clear();
        public static Object Load(string path) => assets.TryGetValue(path, out var o) && o ? o : null;
        public static T Load<T>(string path) where T : Object
        {
            var o = Load(path);
            if (o is T t) return t;
            if (o is GameObject g) return g.GetComponent<T>();
            if (o is Component c && typeof(T) == typeof(GameObject)) return c.gameObject as T;
            return null;
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
