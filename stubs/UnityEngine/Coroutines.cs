// Part of the Unity engine stand-in: coroutines and what they can wait for (a frame, scaled
// seconds, another coroutine or IEnumerator, an AsyncOperation, a CustomYieldInstruction such as WWW).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>Resumes the coroutine once that many seconds of scaled time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A yield instruction that holds the coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>An operation that finishes while frames run (a scene load, a download).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone { get { return done; } }
        public virtual float progress { get { return done ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int waitFrame;
        internal float waitUntil = float.NegativeInfinity;
        internal Func<bool> waitFor;
        /// <summary>The coroutine waiting for this one: it resumes as soon as this one ends.</summary>
        internal Coroutine waiting;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running)
                if (c.owner == (object)owner && which(c)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    if (c.waiting != null && !c.waiting.done) Step(c.waiting);
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Engine.Log(e);
                return;
            }
            object current = c.routine.Current;
            c.waitFrame = Time.frameCount;
            c.waitUntil = float.NegativeInfinity;
            c.waitFor = null;
            switch (current)
            {
                case WaitForSeconds w:
                    c.waitUntil = Time.time + w.seconds;
                    break;
                case Coroutine other:
                    c.waitFor = () => other.done;
                    other.waiting = c;
                    break;
                case AsyncOperation op:
                    c.waitFor = () => op.isDone;
                    break;
                case CustomYieldInstruction y:
                    c.waitFor = () => !y.keepWaiting;
                    break;
                case IEnumerator nested:
                    Coroutine inner = Start(c.owner, nested, null);
                    c.waitFor = () => inner.done;
                    if (!inner.done) inner.waiting = c;
                    break;
            }
        }

        /// <summary>Resumes each coroutine whose wait is over; those of destroyed or inactive objects end.</summary>
        internal static void Pass()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.waitFrame >= Time.frameCount) continue;
                if (Time.time < c.waitUntil) continue;
                if (c.waitFor != null && !c.waitFor()) continue;
                Step(c);
            }
            running.RemoveAll(c => c.done);
        }
    }
}
