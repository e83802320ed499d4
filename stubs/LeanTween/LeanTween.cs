// Stands in for the LeanTween tweening package: linear move (world position) and scale (local
// scale) tweens advanced each frame by Time.deltaTime (scaled), with setLoopPingPong,
// setOnComplete and cancel by object or uniqueId. A hidden "~LeanTween" object runs them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal enum Kind
    {
        Move,
        Scale
    }

    internal readonly GameObject target;
    internal readonly Kind kind;
    internal readonly float time;
    internal Vector3 from;
    internal Vector3 to;
    internal float passed;
    internal bool pingPong;
    internal Action onComplete;

    internal LTDescr(int uniqueId, GameObject target, Kind kind, Vector3 from, Vector3 to, float time)
    {
        this.uniqueId = uniqueId;
        this.target = target;
        this.kind = kind;
        this.from = from;
        this.to = to;
        this.time = time;
    }

    public int uniqueId { get; private set; }

    /// <summary>Goes to the end value and back again, over and over, until cancelled.</summary>
    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        return this;
    }

    /// <summary>Called once when the tween reaches its end (never for a ping-pong loop or a cancelled tween).</summary>
    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    internal void Apply(Vector3 value)
    {
        if (kind == Kind.Move)
            target.transform.position = value;
        else
            target.transform.localScale = value;
    }
}

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int lastId;
    private static LeanTween runner;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Move, gameObject.transform.position, to, time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Scale, gameObject.transform.localScale, to, time);
    }

    /// <summary>Stops every tween of the object, without their onComplete.</summary>
    public static void cancel(GameObject gameObject)
    {
        for (int i = tweens.Count - 1; i >= 0; i--)
        {
            if (ReferenceEquals(tweens[i].target, gameObject))
                tweens.RemoveAt(i);
        }
    }

    /// <summary>Stops the tween with this uniqueId, without its onComplete.</summary>
    public static void cancel(int uniqueId)
    {
        for (int i = tweens.Count - 1; i >= 0; i--)
        {
            if (tweens[i].uniqueId == uniqueId)
                tweens.RemoveAt(i);
        }
    }

    private static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, Vector3 from, Vector3 to, float time)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTween>();
        }
        LTDescr tween = new LTDescr(++lastId, gameObject, kind, from, to, time);
        tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        // onComplete handlers may start or cancel tweens: work on a copy of the list.
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween))
                continue; // cancelled by an earlier onComplete this frame
            if (tween.target == null || !tween.target.activeInHierarchy)
            {
                // The object is gone or switched off: its tween stops.
                tweens.Remove(tween);
                continue;
            }

            tween.passed += dt;
            if (tween.passed < tween.time)
            {
                tween.Apply(Vector3.Lerp(tween.from, tween.to, tween.passed / tween.time));
                continue;
            }

            if (tween.pingPong && tween.time > 0f)
            {
                // Turn round at the end and carry the overshoot into the way back.
                tween.passed = Mathf.Min(tween.passed - tween.time, tween.time);
                Vector3 end = tween.to;
                tween.to = tween.from;
                tween.from = end;
                tween.Apply(Vector3.Lerp(tween.from, tween.to, tween.passed / tween.time));
                continue;
            }

            tween.Apply(tween.to);
            tweens.Remove(tween);
            if (tween.onComplete != null)
                tween.onComplete();
        }
    }
}
