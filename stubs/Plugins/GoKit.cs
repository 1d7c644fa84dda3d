// Stand-in for GoKit (tweening): property tweens and chains advanced every frame by a hidden runner object.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
    Linear, SineIn, SineOut, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut,
    ExpoIn, ExpoOut, ExpoInOut, CircIn, CircOut, CircInOut, BackIn, BackOut, BackInOut,
    BounceIn, BounceOut, BounceInOut, ElasticIn, ElasticOut, ElasticInOut
}

public enum GoLoopType { RestartFromBeginning, PingPong }

public enum GoTweenState { Paused, Running, Complete, Destroyed }

public class Go : MonoBehaviour
{
    static Go runner;
    static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var t = new GoTween(target, duration, config);
        t.play();
        return t;
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (var t in tweens) if (t.HasTarget(target)) t.destroy();
        tweens.RemoveAll(t => t.state == GoTweenState.Destroyed);
    }

    internal static void Add(AbstractGoTween t)
    {
        if (runner == null)
        {
            tweens.Clear();
            var go = new GameObject("GoKit");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<Go>();
        }
        if (!tweens.Contains(t)) tweens.Add(t);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (var t in tweens.ToArray())
            if (t.state == GoTweenState.Running) t.Tick(dt);
        tweens.RemoveAll(t => t.state == GoTweenState.Complete || t.state == GoTweenState.Destroyed);
    }

    internal static float Ease(GoEaseType type, float t)
    {
        if (type == GoEaseType.Linear) return t;
        int family = ((int)type - 1) / 3, mode = ((int)type - 1) % 3;
        if (mode == 0) return In(family, t);
        if (mode == 1) return 1f - In(family, 1f - t);
        return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
    }

    static float In(int family, float t)
    {
        switch (family)
        {
            case 0: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case 1: return t * t;
            case 2: return t * t * t;
            case 3: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case 4: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
            case 5: return t * t * (2.70158f * t - 1.70158f);
            case 6: return 1f - BounceOut(1f - t);
            default: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
        }
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
    }
}

public abstract class AbstractGoTween
{
    public GoTweenState state = GoTweenState.Paused;
    protected float elapsed;
    protected Action<AbstractGoTween> onCompleteHandler;

    internal abstract float TotalDuration { get; }
    /// <summary>Advances to the given time since start; true once finished (or dropped).</summary>
    internal abstract bool Advance(float time);
    internal abstract bool HasTarget(object target);

    internal void Tick(float dt)
    {
        elapsed += dt;
        if (Advance(elapsed) && state == GoTweenState.Running) complete();
    }

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) => onCompleteHandler = onComplete;

    public virtual void play()
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed) return;
        state = GoTweenState.Running;
        Go.Add(this);
    }

    public void destroy() => state = GoTweenState.Destroyed;

    public void complete()
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed) return;
        Advance(float.MaxValue);
        if (state == GoTweenState.Destroyed) return;
        state = GoTweenState.Complete;
        onCompleteHandler?.Invoke(this);
    }

    protected static bool Dead(object target) => target is UnityEngine.Object o && o == null;
}

public sealed class GoTween : AbstractGoTween
{
    readonly object target;
    readonly float duration;
    readonly GoTweenConfig config;
    bool started;

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        onCompleteHandler = onComplete ?? config.onCompleteHandler;
    }

    internal override float TotalDuration => config.delay + duration * Math.Max(1, config.iterations);
    internal override bool HasTarget(object t) => ReferenceEquals(target, t);

    internal override bool Advance(float time)
    {
        if (Dead(target)) { destroy(); return true; }
        time -= config.delay;
        if (time < 0f) return false;
        if (!started) { started = true; foreach (var p in config.props) p.Prepare(target); }
        int iterations = config.iterations;
        bool done = iterations >= 0 && time >= duration * iterations;
        int iter = duration <= 0f ? 0 : done ? Math.Max(iterations - 1, 0) : (int)(time / duration);
        float local = done || duration <= 0f ? 1f : (time - iter * duration) / duration;
        if (config.loopType == GoLoopType.PingPong && iter % 2 == 1) local = 1f - local;
        float eased = Go.Ease(config.easeType, local);
        foreach (var p in config.props) p.Apply(target, eased);
        return done;
    }
}

public class AbstractGoTweenCollection : AbstractGoTween
{
    protected readonly List<(AbstractGoTween tween, float start)> items = new List<(AbstractGoTween, float)>();
    protected float total;

    internal override float TotalDuration => total;
    internal override bool HasTarget(object target) => items.Exists(i => i.tween.HasTarget(target));

    internal override bool Advance(float time)
    {
        foreach (var (tween, start) in items)
        {
            if (time < start || tween.state == GoTweenState.Complete || tween.state == GoTweenState.Destroyed) continue;
            tween.state = GoTweenState.Running;
            if (tween.Advance(time - start)) tween.complete();
        }
        return time >= total;
    }
}

public sealed class GoTweenChain : AbstractGoTweenCollection
{
    public GoTweenChain append(AbstractGoTween tween)
    {
        items.Add((tween, total));
        total += tween.TotalDuration;
        return this;
    }

    public GoTweenChain appendDelay(float delay)
    {
        total += delay;
        return this;
    }
}

public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> props = new List<GoTweenProperty>();
    internal float delay;
    internal GoEaseType easeType = GoEaseType.Linear;
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal Action<AbstractGoTween> onCompleteHandler;

    GoTweenConfig Prop(string name, object endValue, bool isRelative)
    {
        props.Add(new GoTweenProperty(name, endValue, isRelative));
        return this;
    }

    public GoTweenConfig position(Vector3 endValue, bool useLocalSpace = false) => Prop(useLocalSpace ? "localPosition" : "position", endValue, false);
    public GoTweenConfig localPosition(Vector3 endValue, bool useLocalSpace = false) => Prop("localPosition", endValue, false);
    public GoTweenConfig scale(float endValue, bool isRelative = false) => Prop("localScale", new Vector3(endValue, endValue, endValue), isRelative);
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => Prop("localScale", endValue, isRelative);
    public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false) => Prop("eulerAngles", endValue, isRelative);
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) => Prop(propertyName, endValue, isRelative);
    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType) { this.iterations = iterations; this.loopType = loopType; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
}

/// <summary>One tweened property of the target, found by name; values handled as four floats.</summary>
internal class GoTweenProperty
{
    readonly string name;
    readonly object endValue;
    readonly bool relative;
    PropertyInfo info;
    float[] from, to;

    public GoTweenProperty(string name, object endValue, bool relative) { this.name = name; this.endValue = endValue; this.relative = relative; }

    internal void Prepare(object target)
    {
        info = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        from = Floats(info.GetValue(target));
        to = Floats(endValue);
        if (relative) for (int i = 0; i < 4; i++) to[i] += from[i];
    }

    internal void Apply(object target, float t)
    {
        var v = new float[4];
        for (int i = 0; i < 4; i++) v[i] = from[i] + (to[i] - from[i]) * t;
        var type = info.PropertyType;
        info.SetValue(target, type == typeof(Vector3) ? new Vector3(v[0], v[1], v[2])
            : type == typeof(Color) ? new Color(v[0], v[1], v[2], v[3])
            : type == typeof(Vector2) ? new Vector2(v[0], v[1])
            : type == typeof(int) ? (int)Math.Round(v[0]) : (object)v[0]);
    }

    static float[] Floats(object o) => o switch
    {
        Vector3 v => new[] { v.x, v.y, v.z, 0f },
        Color c => new[] { c.r, c.g, c.b, c.a },
        Vector2 v => new[] { v.x, v.y, 0f, 0f },
        _ => new[] { Convert.ToSingle(o), 0f, 0f, 0f },
    };
}
