// Stand-in for Unity's coroutines and yield instructions: resumed by Engine.Step after Update (null, WaitForSeconds,
// WaitForSecondsRealtime, Coroutine, nested IEnumerator, CustomYieldInstruction) or at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines run up to their first yield when started, and the frame loop resumes them from a
    /// shared list. Unlike Unity, every AsyncOperation here already reports isDone true and
    /// progress 1. WaitForSecondsRealtime is a plain YieldInstruction here, whereas in Unity it
    /// derives from CustomYieldInstruction, so a test for CustomYieldInstruction gives a different
    /// answer.
    /// </summary>
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal object wait;      // what it yielded last
        internal int frame;        // first frame at which it may resume
        internal double until;     // for WaitForSeconds(Realtime)
        internal Coroutine parent; // the routine waiting for this one
        internal Coroutine() { }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal readonly float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public class AsyncOperation : YieldInstruction { public bool isDone => true; public float progress => 1; }
    // Checked once per frame after Update, starting the frame after it is yielded.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public static partial class Engine
    {
        internal static readonly List<Coroutine> routines = new List<Coroutine>();

        internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator e, string method)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b, routine = e, method = method };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try { more = c.routine.MoveNext(); } catch (Exception e) { Fail(e); more = false; }
                if (c.done) return;   // stopped from inside
                if (!more) { Finish(c); return; }
                var y = c.routine.Current;
                if (y is IEnumerator ie && !(y is CustomYieldInstruction)) y = StartRoutine(c.owner, ie, null);
                if (y is Coroutine k) { if (k.done) continue; k.parent ??= c; }
                c.wait = y;
                c.frame = Time.frameCount + (y is WaitForEndOfFrame && inFrame && !inEof ? 0 : 1);
                c.until = y is WaitForSeconds s ? Time.t + s.seconds : y is WaitForSecondsRealtime r ? Time.ut + r.seconds : 0;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
            var p = c.parent;
            if (p != null && !p.done && p.wait == c) Advance(p);   // the waiting routine goes on at once
        }

        static void Resume(bool eof)
        {
            foreach (var c in routines.ToArray())
                if (!c.done && Time.frameCount >= c.frame && (c.wait is WaitForEndOfFrame) == eof && c.wait switch
                {
                    WaitForSeconds _ => Time.t + 1e-6 >= c.until,
                    WaitForSecondsRealtime _ => Time.ut + 1e-6 >= c.until,
                    Coroutine k => k.done,
                    CustomYieldInstruction y => !y.keepWaiting,
                    _ => true
                }) Advance(c);
        }

        internal static void Stop(Predicate<Coroutine> p)
        {
            foreach (var c in routines) if (p(c)) c.done = true;
            routines.RemoveAll(c => c.done);
        }

        static void StopRoutines(MonoBehaviour b) => Stop(c => ReferenceEquals(c.owner, b));
    }
}
