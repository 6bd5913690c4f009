// Stand-in for Unity's coroutines and Invoke: yield instructions and their scheduling in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>There is no physics step: waits for the next frame.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Waits while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>A scene load: done at the start of the frame after the request.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Here progress jumps from 0 straight to 1 when Finish runs, and isDone from false to
        /// true. Unity reports intermediate progress while the scene loads.
        /// </summary>
        public bool isDone { get; private set; }
        public float progress { get; private set; }

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }

    /// <summary>A running routine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Time, EndOfFrame, Routine, Condition }

        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal int waitFrame;
        internal double waitTime;
        internal object waitObject;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running)
                if (ReferenceEquals(co.owner, owner)) co.Stop();
        }

        internal static void Clear()
        {
            foreach (var co in running) co.Stop();
            running.Clear();
        }

        /// <summary>Advances the routine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Stop();
                    break;
                }
                if (co.done) break;
                if (!more) { co.stack.Pop(); continue; }
                if (SetWait(co, top.Current)) return;
            }
            running.Remove(co);
            // Routines waiting for this one go on at once, as in Unity.
            foreach (var waiter in running.ToArray())
                if (!waiter.done && !waiter.owner.destroyed && waiter.wait == Coroutine.Wait.Routine && ReferenceEquals(waiter.waitObject, co)) Step(waiter);
        }

        // Returns false when the routine goes on at once (a nested enumerator, or a finished coroutine).
        private static bool SetWait(Coroutine co, object yielded)
        {
            co.waitFrame = Engine.frame;
            co.waitObject = yielded;
            switch (yielded)
            {
                case WaitForSeconds w:
                    co.wait = Coroutine.Wait.Time;
                    co.waitTime = Engine.clock + w.seconds;
                    return true;
                case WaitForEndOfFrame _:
                    co.wait = Coroutine.Wait.EndOfFrame;
                    // Inside a frame before its end: this frame's end; otherwise the next one's.
                    if (Engine.InFrame && Engine.phase < Phase.EndOfFrame) co.waitFrame--;
                    return true;
                case Coroutine other:
                    if (other.done) return false;
                    co.wait = Coroutine.Wait.Routine;
                    return true;
                case CustomYieldInstruction _:
                case AsyncOperation _:
                    co.wait = Coroutine.Wait.Condition;
                    return true;
                case null:
                    co.wait = Coroutine.Wait.NextFrame;
                    return true;
            }
            // Any other object with a public bool isDone or keepWaiting is polled every frame
            // here, even if it is also an IEnumerator. Unity polls only its own yield types, and
            // waits a single frame for other objects.
            if (DoneMember(yielded.GetType()) != null || KeepWaitingMember(yielded.GetType()) != null)
            {
                co.wait = Coroutine.Wait.Condition;
                return true;
            }
            if (yielded is IEnumerator nested)
            {
                co.stack.Push(nested);
                return false;
            }
            co.wait = Coroutine.Wait.NextFrame;
            return true;
        }

        // A public bool isDone / keepWaiting (property or field) of any other yielded object, e.g. the WWW stand-in.
        private static MemberInfo DoneMember(Type t) => BoolMember(t, "isDone");
        private static MemberInfo KeepWaitingMember(Type t) => BoolMember(t, "keepWaiting");

        private static MemberInfo BoolMember(Type t, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            var p = t.GetProperty(name, flags);
            if (p != null && p.PropertyType == typeof(bool)) return p;
            var f = t.GetField(name, flags);
            return f != null && f.FieldType == typeof(bool) ? f : null;
        }

        private static bool Read(MemberInfo m, object o) => (bool)(m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o));

        private static bool ConditionMet(object o)
        {
            switch (o)
            {
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
            }
            var done = DoneMember(o.GetType());
            if (done != null) return Read(done, o);
            return !Read(KeepWaitingMember(o.GetType()), o);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (endOfFrame) return co.wait == Coroutine.Wait.EndOfFrame && Engine.frame > co.waitFrame;
            switch (co.wait)
            {
                case Coroutine.Wait.Routine: return ((Coroutine)co.waitObject).done;
                case Coroutine.Wait.EndOfFrame: return false;
            }
            if (Engine.frame <= co.waitFrame) return false;
            switch (co.wait)
            {
                case Coroutine.Wait.Time: return Engine.clock + 1e-5 >= co.waitTime;
                case Coroutine.Wait.Condition:
                    try { return ConditionMet(co.waitObject); }
                    catch (Exception e) { Debug.LogException(e); co.Stop(); return false; }
                default: return true;
            }
        }

        /// <summary>Resumes the routines whose wait is over: after Update, or at the end of the frame.</summary>
        internal static void RunPhase(bool endOfFrame)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done || co.owner.destroyed) { co.Stop(); running.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            running.RemoveAll(co => co.done);
        }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat) =>
            entries.Add(new Entry { owner = owner, method = method, due = Engine.clock + delay, repeat = repeat });

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in entries)
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static void Clear() => entries.Clear();

        internal static void RunPhase()
        {
            foreach (var e in entries.ToArray())
            {
                if (e.cancelled || e.owner.destroyed) { e.cancelled = true; continue; }
                if (Engine.clock + 1e-5 < e.due) continue;
                if (e.repeat > 0f) e.due += e.repeat;
                else e.cancelled = true;
                var m = Messages.FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Engine.Call(e.owner, m);
            }
            entries.RemoveAll(e => e.cancelled);
        }
    }
}
