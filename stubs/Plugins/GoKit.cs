// Stand-in for GoKit (tweening): property tweens and chains advanced every frame by a hidden runner object.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>The eases the game names; (value - 1) / 3 is the curve family, (value - 1) % 3 in, out or in-out.</summary>
public enum GoEaseType { Linear, SineIn, QuadOut = 5, QuadInOut, ExpoIn, CircInOut = 12, BackIn, BackOut, BounceInOut = 18 }

/// <summary>
/// GoKit also has a RestartFromBeginning loop; here only PingPong exists, and every repeat plays in
/// reverse on odd iterations.
/// </summary>
public enum GoLoopType { PingPong }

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
        tweens.Add(t);
    }

    void Update()
    {
        // Tweens advance only on scaled Time.deltaTime in Update. GoKit can also run them in
        // LateUpdate, in FixedUpdate or on time that ignores the time scale.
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
            case 2: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case 3: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
            case 4: return t * t * (2.70158f * t - 1.70158f);
            default: return 1f - BounceOut(1f - t);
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
    float elapsed;
    protected Action<AbstractGoTween> onCompleteHandler;

    internal abstract float TotalDuration { get; }
    /// <summary>Advances to the given time since start; true once finished (or dropped).</summary>
    internal abstract bool Advance(float time);
    internal abstract bool HasTarget(object target);

    internal void Tick(float dt) => Step(elapsed += dt);

    /// <summary>Advance, then mark complete and call onComplete once finished.</summary>
    internal void Step(float time)
    {
        if (!Advance(time) || state != GoTweenState.Running) return;
        state = GoTweenState.Complete;
        onCompleteHandler?.Invoke(this);
    }

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) => onCompleteHandler = onComplete;

    public void play()
    {
        state = GoTweenState.Running;
        Go.Add(this);
    }

    public void destroy() => state = GoTweenState.Destroyed;
}

public sealed class GoTween : AbstractGoTween
{
    readonly object target;
    readonly float duration;
    readonly GoTweenConfig config;
    bool started;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        onCompleteHandler = config.onCompleteHandler;
    }

    internal override float TotalDuration => config.delay + duration * Math.Max(1, config.iterations);
    internal override bool HasTarget(object t) => ReferenceEquals(target, t);

    internal override bool Advance(float time)
    {
        if (target is UnityEngine.Object o && o == null) { destroy(); return true; }
        time -= config.delay;
        if (time < 0f) return false;
        if (!started) { started = true; foreach (var p in config.props) p.Prepare(target); }
        int iterations = config.iterations;
        bool done = iterations >= 0 && time >= duration * iterations;
        int iter = duration <= 0f ? 0 : done ? Math.Max(iterations - 1, 0) : (int)(time / duration);
        float local = done || duration <= 0f ? 1f : (time - iter * duration) / duration;
        if (iter % 2 == 1) local = 1f - local; // every loop is ping-pong
        float eased = Go.Ease(config.easeType, local);
        foreach (var p in config.props) p.Apply(target, eased);
        return done;
    }
}

public sealed class GoTweenChain : AbstractGoTween
{
    readonly List<(AbstractGoTween tween, float start)> items = new List<(AbstractGoTween, float)>();
    float total;

    internal override float TotalDuration => total;
    internal override bool HasTarget(object target) => items.Exists(i => i.tween.HasTarget(target));

    internal override bool Advance(float time)
    {
        foreach (var (tween, start) in items)
        {
            if (time < start || tween.state == GoTweenState.Complete || tween.state == GoTweenState.Destroyed) continue;
            tween.state = GoTweenState.Running;
            tween.Step(time - start);
        }
        return time >= total;
    }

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
    internal Action<AbstractGoTween> onCompleteHandler;

    GoTweenConfig Prop(string name, object endValue)
    {
        props.Add(new GoTweenProperty(name, endValue));
        return this;
    }

    // Every caller tweens to absolute values (isRelative false).
    public GoTweenConfig position(Vector3 endValue, bool useLocalSpace = false) => Prop(useLocalSpace ? "localPosition" : "position", endValue);
    public GoTweenConfig localPosition(Vector3 endValue, bool useLocalSpace = false) => Prop("localPosition", endValue);
    /// <summary>
    /// In this stub isRelative is ignored on all of these, so endValue is always the absolute
    /// target. In GoKit, true adds endValue to the start value.
    /// </summary>
    public GoTweenConfig scale(float endValue, bool isRelative = false) => Prop("localScale", new Vector3(endValue, endValue, endValue));
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => Prop("localScale", endValue);
    public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false) => Prop("eulerAngles", endValue);
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) => Prop(propertyName, endValue);
    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    /// <summary>
    /// loopType is ignored; Advance treats every repeat as ping-pong.
    /// </summary>
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType) { this.iterations = iterations; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
}

/// <summary>One tweened Vector3 or Color property of the target, found by name; values handled as four floats.</summary>
internal class GoTweenProperty
{
    readonly string name;
    readonly object endValue;
    PropertyInfo info;
    float[] from, to;

    public GoTweenProperty(string name, object endValue) { this.name = name; this.endValue = endValue; }

    internal void Prepare(object target)
    {
        // The property is found by reflection on the target's public properties the first time the
        // tween runs, after its delay. Only Vector3 and Color values work, because Floats casts
        // anything else to Vector3.
        info = target.GetType().GetProperty(name);
        from = Floats(info.GetValue(target));
        to = Floats(endValue);
    }

    internal void Apply(object target, float t)
    {
        var v = new float[4];
        for (int i = 0; i < 4; i++) v[i] = from[i] + (to[i] - from[i]) * t;
        info.SetValue(target, info.PropertyType == typeof(Color) ? new Color(v[0], v[1], v[2], v[3]) : (object)new Vector3(v[0], v[1], v[2]));
    }

    static float[] Floats(object o)
    {
        if (o is Color c) return new[] { c.r, c.g, c.b, c.a };
        var v = (Vector3)o;
        return new[] { v.x, v.y, v.z, 0f };
    }
}
