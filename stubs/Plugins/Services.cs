// Stand-in plumbing shared by the service SDK stand-ins: a hidden frame runner, session reset, ad-network credits.
using System;
using System.Collections;
using UnityEngine;

/// <summary>Stand-in only: the ad network's server reports credits here (host `credit N`, tests).</summary>
public static class AdNetwork
{
    public static void Credit(int amount) => TapjoyUnity.Tapjoy.Credit(amount);
}

/// <summary>
/// Hidden DontDestroyOnLoad runner. Engine.Reset destroys it; the next Touch then raises SessionReset so
/// every service forgets its state (connections, paid marks, balance, login) like a fresh device
/// (on the first Touch that state is still the initial one).
/// </summary>
internal sealed class ServiceRunner : MonoBehaviour
{
    static ServiceRunner runner;
    internal static event Action SessionReset;

    internal static ServiceRunner Touch()
    {
        if (runner == null)
        {
            SessionReset?.Invoke();
            var go = new GameObject("[Services]");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<ServiceRunner>();
        }
        return runner;
    }

    /// <summary>Runs each step on its own later frame, one per frame.</summary>
    internal static void Steps(params Action[] steps) => Touch().StartCoroutine(Run(steps));

    static IEnumerator Run(Action[] steps)
    {
        foreach (var step in steps)
        {
            yield return null;
            step();
        }
    }

    /// <summary>Drops handlers whose target object was destroyed, then returns what is left.</summary>
    internal static T Live<T>(ref T handlers) where T : Delegate
    {
        if (handlers != null)
            foreach (var d in handlers.GetInvocationList())
                if (d.Target is UnityEngine.Object o && o == null) handlers = (T)Delegate.Remove(handlers, d);
        return handlers;
    }

    internal static void Log(string line) => Engine.Log.WriteLine(line);
}
