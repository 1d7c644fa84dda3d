// Stand-in for the Unity engine (UnityEngine): Resources, answering with what the host registered.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) => assets[path] = asset;
        internal static void Clear() => assets.Clear();
        public static T Load<T>(string path) where T : Object
        {
            // Finds only paths given to Register; Unity loads assets from Resources folders.
            if (!assets.TryGetValue(path, out var o) || !o) return null;
            return o as T ?? (o as GameObject)?.GetComponent<T>();
        }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
