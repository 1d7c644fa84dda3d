// Stand-in for the Tapjoy SDK (TapjoyUnity): connects locally, the offerwall shows and closes, the balance grows only by AdNetwork.Credit.
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public abstract class TapjoyRuntimeCallbacks : MonoBehaviour
    {
        public abstract string GetFyberUserId();
    }

    /// <summary>Connection and the currency balance kept by the network; cleared by Engine.Reset.</summary>
    public class Tapjoy
    {
        public static event Action OnConnectSuccess;
        public static event Action<string, int> OnEarnedCurrency;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;

        const string currency = "Coins";
        static bool connected, connecting;
        static int balance;

        static Tapjoy() => ServiceRunner.SessionReset += () => { connected = connecting = false; balance = 0; };

        public static bool IsConnected
        {
            get { ServiceRunner.Touch(); return connected; }
        }

        /// <summary>Connects on the next frame, then raises OnConnectSuccess.</summary>
        public static void Connect(string sdkKey)
        {
            ServiceRunner.Touch();
            if (connected || connecting) return;
            connecting = true;
            ServiceRunner.Steps(() =>
            {
                connected = true;
                ServiceRunner.Log("Tapjoy: connected");
                ServiceRunner.Live(ref OnConnectSuccess)?.Invoke();
            });
        }

        /// <summary>Reports the balance at once; nothing while not connected.</summary>
        public static void GetCurrencyBalance()
        {
            if (IsConnected) ServiceRunner.Live(ref OnGetCurrencyBalanceResponse)?.Invoke(currency, balance);
        }

        internal static void Credit(int amount)
        {
            ServiceRunner.Touch();
            balance += amount;
            ServiceRunner.Log($"Tapjoy: credited {amount}, balance {balance}");
            if (connected) ServiceRunner.Live(ref OnEarnedCurrency)?.Invoke(currency, amount);
        }
    }

    /// <summary>Content is ready once requested while connected; showing raises show, then dismiss, on the next frames.</summary>
    public class TJPlacement
    {
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;

        readonly string name;
        bool ready;

        TJPlacement(string name) => this.name = name;

        public static TJPlacement CreatePlacement(string placementName) => new TJPlacement(placementName);

        public void RequestContent() => ready = Tapjoy.IsConnected;

        public bool IsContentReady() => ready;

        public void ShowContent()
        {
            if (!ready) return;
            ready = false;
            ServiceRunner.Log("Tapjoy: shows " + name);
            ServiceRunner.Steps(
                () => ServiceRunner.Live(ref OnContentShow)?.Invoke(this),
                () => ServiceRunner.Live(ref OnContentDismiss)?.Invoke(this));
        }
    }
}

namespace TapjoyUnity.Internal
{
    public sealed class ApiBindingAndroid
    {
        public static void Install() { }
    }

    /// <summary>Scene hooks the SDK's initializer fills in; the stand-in has no native side to tell.</summary>
    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<UnityCompat.SceneCompat> GetActiveScene;
        public static Func<int, UnityCompat.SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        public static void OnActiveSceneChanged(UnityCompat.SceneCompat oldScene, UnityCompat.SceneCompat newScene) { }

        public static void OnSceneLoaded(UnityCompat.SceneCompat scene, int loadMode) { }

        public static void OnSceneUnloaded(UnityCompat.SceneCompat scene) { }
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    /// <summary>The SDK's copy of a scene; the stand-in has no native side that reads it.</summary>
    public struct SceneCompat
    {
        public SceneCompat(object scene, bool valid, int buildIndex, string name, string path) { }
    }
}
