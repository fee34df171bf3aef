// Stand-in for the LeanTween plugin (the LeanTween class): real tweens stepped once a frame after
// LateUpdate by the engine stand-in's loop, with easing, delay, callbacks, loops and cancel.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    /// <summary>A tween that has run this close to its time counts as finished (float sums of frame times).</summary>
    const float Epsilon = 1e-4f;
    /// <summary>
    /// The list grows without limit; the real plugin has a fixed number of tween slots (400 by
    /// default) and reports an error when they run out.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    static LeanTween()
    {
        Engine.AfterUpdate += Update;
        Engine.ResetEvent += Clear;
    }

    static void Clear()
    {
        foreach (var t in tweens) t.alive = false;
        tweens.Clear();
    }

    static LTDescr Add(GameObject target, float time)
    {
        var t = new LTDescr(++lastId, target, time);
        tweens.Add(t);
        return t;
    }

    static void Remove(LTDescr t)
    {
        t.alive = false;
        tweens.Remove(t);
    }

    static void Update()
    {
        foreach (var t in tweens.ToArray())
        {
            if (!t.alive) continue;
            if (!t.target)
            {
                Remove(t);
                continue;
            }
            try
            {
                Step(t);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    static void Step(LTDescr t)
    {
        if (t.paused) return;
        float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (t.delay > 0f)
        {
            t.delay -= dt;
            if (t.delay > Epsilon) return;
            dt = Math.Max(0f, -t.delay);
            t.delay = 0f;
        }
        if (!t.started)
        {
            t.started = true;
            if (t.init != null) t.init();
            if (t.onStart != null) t.onStart();
            if (!t.alive) return;
        }
        t.passed += dt;
        bool end = t.passed >= t.time - Epsilon;
        float ratio = end ? 1f : Mathf.Clamp01(t.passed / t.time);
        float eased = LTDescr.Ease(t.tweenType, ratio, t.overshoot);
        float reported = t.apply != null ? t.apply(eased) : eased;
        if (t.orientToPath && t.pathPoint != null) Orient(t, eased);
        if (t.onUpdate != null) t.onUpdate(reported);
        if (!t.alive || !end) return;
        if (t.loopClamp)
        {
            t.passed = 0f;
            if (t.completeOnRepeat && t.onComplete != null) t.onComplete();
            return;
        }
        Remove(t);
        if (t.onComplete != null) t.onComplete();
    }

    static void Orient(LTDescr t, float ratio)
    {
        Vector3 dir = t.pathPoint(Mathf.Clamp01(ratio + 0.001f)) - t.pathPoint(Mathf.Clamp01(ratio - 0.001f));
        if (dir.sqrMagnitude < 1e-12f) return;
        if (t.pathLocal) t.target.transform.localRotation = Quaternion.LookRotation(dir);
        else t.target.transform.rotation = Quaternion.LookRotation(dir);
    }

    static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float r)
    {
        return a + (b - a) * r;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var t = Add(gameObject, time);
        t.apply = r => from + (to - from) * r;
        return t;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    /// <summary>Tweens a Vector3 read from and written to the target's transform.</summary>
    static LTDescr Vector(GameObject gameObject, float time, Func<Transform, Vector3> get, Action<Transform, Vector3> set, Func<Vector3, Vector3> target)
    {
        var t = Add(gameObject, time);
        var trans = gameObject.transform;
        Vector3 from = Vector3.zero, to = Vector3.zero;
        t.init = () =>
        {
            from = get(trans);
            to = target(from);
        };
        t.apply = r =>
        {
            set(trans, LerpUnclamped(from, to, r));
            return r;
        };
        return t;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, tr => tr.position, (tr, v) => tr.position = v, from => to);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        return Vector(gameObject, time, tr => tr.position, (tr, v) => tr.position = v, from => new Vector3(from.x, to, from.z));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, tr => tr.localPosition, (tr, v) => tr.localPosition = v, from => to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return Vector(gameObject, time, tr => tr.localPosition, (tr, v) => tr.localPosition = v, from => new Vector3(from.x, to, from.z));
    }

    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
    {
        return Vector(gameObject, time, tr => tr.localPosition, (tr, v) => tr.localPosition = v, from => new Vector3(from.x, from.y, to));
    }

    /// <summary>Moves along the bezier path (world space) at even speed.</summary>
    public static LTDescr move(GameObject gameObject, LTBezierPath to, float time)
    {
        var t = Add(gameObject, time);
        var trans = gameObject.transform;
        t.pathPoint = to.point;
        t.apply = r =>
        {
            trans.position = to.point(r);
            return r;
        };
        return t;
    }

    /// <summary>Moves in local space along a Catmull-Rom spline through path[1]..path[n-2] (the ends only steer).</summary>
    public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
    {
        var t = Add(gameObject, time);
        var trans = gameObject.transform;
        var spline = new LTSpline(to);
        t.pathPoint = spline.point;
        t.pathLocal = true;
        t.apply = r =>
        {
            trans.localPosition = spline.point(r);
            return r;
        };
        return t;
    }

    /// <summary>Euler angles tween, each axis the short way round.</summary>
    static LTDescr Rotation(GameObject gameObject, Vector3 to, float time, bool local)
    {
        var t = Add(gameObject, time);
        var trans = gameObject.transform;
        Vector3 from = Vector3.zero, end = Vector3.zero;
        t.init = () =>
        {
            from = local ? trans.localEulerAngles : trans.eulerAngles;
            end = from + new Vector3(Mathf.DeltaAngle(from.x, to.x), Mathf.DeltaAngle(from.y, to.y), Mathf.DeltaAngle(from.z, to.z));
        };
        t.apply = r =>
        {
            var e = LerpUnclamped(from, end, r);
            if (local) trans.localEulerAngles = e;
            else trans.eulerAngles = e;
            return r;
        };
        return t;
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        return Rotation(gameObject, to, time, false);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Rotation(gameObject, to, time, true);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, tr => tr.localScale, (tr, v) => tr.localScale = v, from => to);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        return Vector(gameObject, time, tr => tr.localScale, (tr, v) => tr.localScale = v, from => new Vector3(from.x, to, from.z));
    }

    /// <summary>Calls back after delayTime seconds; tied to the object (cancelled with it, dropped if it is destroyed).</summary>
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(gameObject, delayTime).setOnComplete(callback);
    }

    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    /// <summary>Stops every tween on the object; with callOnComplete their onComplete runs (values stay where they are).</summary>
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        foreach (var t in tweens.FindAll(t => ReferenceEquals(t.target, gameObject)))
        {
            Cancel(t, callOnComplete);
        }
    }

    public static void cancel(int uniqueId)
    {
        cancel(uniqueId, false);
    }

    public static void cancel(int uniqueId, bool callOnComplete)
    {
        var found = tweens.Find(t => t.id == uniqueId);
        if (found != null) Cancel(found, callOnComplete);
    }

    static void Cancel(LTDescr t, bool callOnComplete)
    {
        if (!t.alive) return;
        Remove(t);
        if (callOnComplete && t.onComplete != null) t.onComplete();
    }

    /// <summary>True while a tween or delayed call on the object is pending (delayed, paused or running).</summary>
    public static bool isTweening(GameObject gameObject)
    {
        return gameObject && tweens.Exists(t => t.alive && ReferenceEquals(t.target, gameObject));
    }
}
