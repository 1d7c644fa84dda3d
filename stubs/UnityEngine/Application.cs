// Stand-in for Unity's application services (Application, Debug, RemoteSettings, Analytics, SceneManagement,
// Events, UI.Button, Rendering.SplashScreen): state and printed lines, no platform behind them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class AsyncOperation { }

    public static class Application
    {
        /// <summary>
        /// The identifier and version are fixed here. Unity takes them from the player settings.
        /// </summary>
        public static string identifier => "com.example.arcade";
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => Engine.Quit();
        /// <summary>
        /// This only prints the address to Engine.Log. Unity hands it to the platform to open.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log.WriteLine(message ?? "Null");
        public static void LogError(object message) => Engine.Log.WriteLine("Error: " + (message ?? "Null"));
        public static void LogException(Exception exception) => Engine.Log.WriteLine("Exception: " + exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    /// <summary>No remote configuration is ever fetched, so every key answers its default.</summary>
    public static class RemoteSettings
    {
        public static int GetInt(string key, int defaultValue = 0) => defaultValue;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>Stand-in only: every event sent, in order.</summary>
        public static List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Events.Add((customEventName, eventData));
            Engine.Log.WriteLine("Analytics " + customEventName);
            return AnalyticsResult.Ok;
        }

        /// <summary>
        /// Only the product id, amount and currency are kept, as a custom event named Transaction;
        /// the receipt, signature and usingIAPService are ignored. Unity reports a transaction to
        /// its analytics service.
        /// </summary>
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature, bool usingIAPService)
            => CustomEvent("Transaction", new Dictionary<string, object> { ["productId"] = productId, ["amount"] = amount, ["currency"] = currency });
    }
}

namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        /// <summary>
        /// This is always true here. In Unity it stays false while the splash screen is still
        /// showing.
        /// </summary>
        public static bool isFinished => true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Nothing in the game adds a listener, so an invoke has no one to call.</summary>
    public class UnityEvent
    {
        public void Invoke() { }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public bool IsInteractable() => interactable;
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; set; }
        public string path { get; set; }
        public int buildIndex { get; set; }
        public bool IsValid() => path != null;
    }

    /// <summary>One scene, built by the host; the load events are never raised because no scene is ever switched.</summary>
    public static class SceneManager
    {
        static readonly Scene main = new Scene { name = "Main", path = "Assets/Scenes/Main.unity", buildIndex = 0 };
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => main;
        public static Scene GetSceneAt(int index) => index == 0 ? main : throw new ArgumentException("Invalid scene index");
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
    }
}
