using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delayed callbacks in scaled game time, usable from any code. A hidden persistent runner, made
/// on first use, ticks them in Update; a callback never runs inside In, only on a later frame.
/// </summary>
public static class Timer
{
    public delegate void Callback();

    /// <summary>
    /// A pending callback; Cancel keeps it from running.
    /// </summary>
    public sealed class Handle
    {
        internal Callback callback;
        internal float timeLeft;
        internal int frame;

        public bool IsDone { get; internal set; }

        public void Cancel()
        {
            IsDone = true;
        }
    }

    private static readonly List<Handle> pending = new List<Handle>();
    private static Runner runner;

    /// <summary>
    /// Calls callback after delay seconds. A handle passed in is cancelled and replaced.
    /// </summary>
    public static Handle In(float delay, Callback callback, Handle handle = null)
    {
        if (handle != null)
        {
            handle.Cancel();
        }
        if (runner == null)
        {
            // The runner's world is gone (first use, or the engine was reset): drop its timers.
            pending.Clear();
            GameObject go = new GameObject("Timer");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        Handle added = new Handle { callback = callback, timeLeft = delay, frame = Time.frameCount };
        pending.Add(added);
        return added;
    }

    private static void Tick(float deltaTime)
    {
        foreach (Handle handle in pending.ToArray())
        {
            // Timers added during this frame wait for the next one.
            if (handle.IsDone || handle.frame == Time.frameCount)
            {
                continue;
            }
            handle.timeLeft -= deltaTime;
            if (handle.timeLeft > 0)
            {
                continue;
            }
            handle.IsDone = true;
            // Skips callbacks whose object has been destroyed.
            if (handle.callback.Target is UnityEngine.Object target && target == null)
            {
                continue;
            }
            try
            {
                handle.callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        pending.RemoveAll(h => h.IsDone);
    }

    private sealed class Runner : MonoBehaviour
    {
        private void Update()
        {
            Tick(Time.deltaTime);
        }
    }
}
