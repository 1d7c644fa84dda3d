// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// Unlike Unity's, this WaitForSeconds is not a YieldInstruction. Coroutine.Ready recognizes it
    /// by its own type and compares against scaled time.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        double until = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.Unscaled + seconds;
                if (Time.Unscaled < until - 1e-6) return true;
                until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double resumeAt;
        internal int startFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            startFrame = Engine.FrameCount;
        }

        internal void Stop() { done = true; owner.routines.Remove(this); }

        internal bool Ready
        {
            get
            {
                try { return wait switch { WaitForSeconds _ => Time.Scaled >= resumeAt - 1e-6, CustomYieldInstruction c => !c.keepWaiting, Coroutine c => c.done, _ => true }; }
                catch (Exception e) { Engine.LogException(e, owner, "coroutine wait"); Stop(); return false; }
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e, owner, "coroutine " + stack.ToArray()[stack.Count - 1].GetType().Name); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                wait = y;
                if (y is CustomYieldInstruction) _ = Ready;
                if (y is WaitForSeconds w) resumeAt = Time.Scaled + w.seconds;
                return;
            }
        }
    }
}
