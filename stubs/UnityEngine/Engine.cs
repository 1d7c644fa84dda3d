// Stand-in for the Unity engine (UnityEngine): the player loop, scene load, lifecycle messages and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances the clock by this fixed amount. Unity's frame time follows real
        /// elapsed time.
        /// </summary>
        public static float Step = 1f / 60f;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; private set; }
        public static TextWriter Log { get; set; } = Console.Out;

        static bool loading;
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static void Register(GameObject go) => objects.Add(go);

        public static void Reset()
        {
            loading = false;
            for (int i = 0; i < 3 && objects.Count > 0; i++)
                foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent is null) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); doomed.Clear();
            Resources.Clear(); Time.Reset();
            FrameCount = 0; QuitRequested = false;
            Input.Reset();
        }

        public static void BeginSceneLoad() => loading = true;
        public static void EndSceneLoad()
        {
            loading = false;
            foreach (var go in objects.ToArray()) Refresh(go, false);
        }

        public static GameObject CreatePrefab(string name) => new GameObject(name) { assetRoot = true };

        /// <summary>
        /// No FixedUpdate is sent, unlike Unity's player loop. Apart from Start, only Update and
        /// LateUpdate reach components each frame, and the only physics work is the trigger check.
        /// </summary>
        public static void Frame()
        {
            FrameCount++;
            Time.Advance(Step);
            for (bool again = true; again;)
            {
                again = false;
                foreach (var c in Live()) if (c.onEnabled && !c.started) { c.started = again = true; Send(c, "Start"); }
            }
            foreach (var c in Live()) if (c.started && c.onEnabled) Send(c, "Update");
            foreach (var co in coroutines.ToArray()) if (!co.done && co.startFrame != FrameCount && co.Ready) co.Step();
            coroutines.RemoveAll(co => co.done);
            foreach (var c in Live()) if (c.started && c.onEnabled) Send(c, "LateUpdate");
            // Destroyed objects are gone before the physics step, as in Unity (triggers run before the next Update).
            var dead = doomed.ToArray();
            doomed.Clear();
            foreach (var d in dead) DestroyNow(d);
            Physics.CheckTriggers();
            Input.EndFrame();
        }

        public static void RunFor(float seconds)
        {
            double end = Time.Unscaled + seconds - 1e-6;
            while (Time.Unscaled < end) Frame();
        }

        public static void Pause(bool paused) { foreach (var c in Live()) if (c.awoken) Send(c, "OnApplicationPause", paused, true); }

        public static void Quit()
        {
            foreach (var c in Live()) if (c.awoken) Send(c, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        static List<Component> Live()
        {
            var l = new List<Component>();
            foreach (var go in objects.ToArray()) if (IsLive(go)) foreach (var c in go.components) if (!(c is Transform)) l.Add(c);
            return l;
        }

        internal static IEnumerable<Object> FindAll(Type t)
        {
            foreach (var go in objects.ToArray())
            {
                if (!InScene(go)) continue;
                if (t.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray()) if (!c.destroyed && t.IsInstanceOfType(c)) yield return c;
            }
        }

        static bool InScene(GameObject go) => !go.destroyed && go.activeInHierarchy && !go.IsAsset;
        static bool IsLive(GameObject go) => !loading && !go.dying && InScene(go);

        internal static void Refresh(GameObject go, bool deep)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) Sync(c);
            if (deep) foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject, true);
        }

        internal static void Sync(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (!c.awoken && !c.dying && IsLive(c.go)) { c.awoken = true; Send(c, "Awake"); }
            bool live = IsLive(c.go) && !c.dying && !c.destroyed;
            bool on = live && c.awoken && c.EnabledFlag;
            if (on != c.onEnabled) { c.onEnabled = on; Send(c, on ? "OnEnable" : "OnDisable"); }
            if (!live && c is MonoBehaviour m) m.StopAllCoroutines();
        }

        internal static void ScheduleDestroy(Object obj) => doomed.Add(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Transform>(true);
                foreach (var t in all) t.go.dying = true;
                Refresh(go, true);
                foreach (var t in all) foreach (var c in t.go.components.ToArray()) if (c.awoken) Send(c, "OnDestroy");
                go.transform.SetParentRaw(null, false);
                foreach (var t in all)
                {
                    t.go.destroyed = true;
                    foreach (var c in t.go.components) c.destroyed = true;
                    objects.Remove(t.go);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.dying = true;
                Sync(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Transform)) obj.destroyed = true;
        }

        internal static bool Send(Object target, string name, object arg = null, bool hasArg = false)
        {
            var m = FindMethod(target.GetType(), name, hasArg);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // and LateUpdate included. Unity accepts a coroutine only for Start and certain
                // event messages and reports an error for Update.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException, target, name); }
            catch (ArgumentException e) { LogException(e, target, name); }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name, bool hasArg)
        {
            if (methods.TryGetValue((type, name, hasArg), out var found)) return found;
            MethodInfo exact = null, other = null;
            for (var t = type; exact == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == (hasArg ? 1 : 0)) { exact = m; break; }
                    if (n <= 1 && other == null) other = m;
                }
            return methods[(type, name, hasArg)] = exact ?? other;
        }

        internal static void LogException(Exception e, Object context, string where)
        {
            string at = e.StackTrace?.Split('\n')[0].Trim();
            Log.WriteLine($"{e.GetType().Name}: {e.Message} [{context?.GetType().Name}.{where} on '{context?.name}'] {at}");
        }
    }
}
