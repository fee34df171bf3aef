// Stand-in for the LeanTween plugin (LTDescr, LeanTweenType): one running tween, its settings
// and the easing curves the game names. LeanTween.cs steps it each frame.
using System;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeOutQuart,
    easeOutQuint,
    easeOutSine,
    easeInExpo,
    easeOutExpo,
    easeOutCirc,
    easeInOutCirc,
    easeOutBounce,
    easeOutBack,
    easeInOutBack,
    easeOutElastic
}

public class LTDescr
{
    /// <summary>Seconds of the current play that have run (delay excluded).</summary>
    public float passed;
    /// <summary>The ease; read on every step, so setting it directly works like setEase.</summary>
    public LeanTweenType tweenType = LeanTweenType.linear;

    readonly int uniqueId;
    internal readonly GameObject target;
    internal readonly float time;
    internal float delay;
    internal bool alive = true;
    internal bool started;
    internal bool paused;
    internal bool unscaled;
    internal bool loopClamp;
    internal bool completeOnRepeat;
    internal bool orientToPath;
    internal float overshoot = 1f;
    /// <summary>Captures the start values when the tween starts (after its delay).</summary>
    internal Action init;
    /// <summary>Applies an eased ratio to the target; returns what onUpdate receives.</summary>
    internal Func<float, float> apply;
    /// <summary>For path tweens: the point at a ratio (world or local) and whether it is local.</summary>
    internal Func<float, Vector3> pathPoint;
    internal bool pathLocal;
    internal Action<float> onUpdate;
    internal Action onComplete;
    internal Action onStart;

    internal LTDescr(int uniqueId, GameObject target, float time)
    {
        this.uniqueId = uniqueId;
        this.target = target;
        this.time = Math.Max(0f, time);
    }

    /// <summary>Unique for the life of the program, so a stale id never names a newer tween.</summary>
    public int id
    {
        get { return uniqueId; }
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        tweenType = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        this.onStart = onStart;
        return this;
    }

    /// <summary>Plays again from the start, forever, each time the end is reached.</summary>
    public LTDescr setLoopClamp()
    {
        loopClamp = true;
        return this;
    }

    /// <summary>With a loop: call onComplete at the end of every play.</summary>
    public LTDescr setOnCompleteOnRepeat(bool isOn)
    {
        completeOnRepeat = isOn;
        return this;
    }

    /// <summary>Path tweens turn the object to face along the path.</summary>
    public LTDescr setOrientToPath(bool doesOrient)
    {
        orientToPath = doesOrient;
        return this;
    }

    /// <summary>Scales how far the back and elastic eases overshoot (1 is the usual amount).</summary>
    public LTDescr setOvershoot(float overshoot)
    {
        this.overshoot = overshoot;
        return this;
    }

    /// <summary>Advance by unscaled time, so the tween runs while Time.timeScale is 0.</summary>
    public LTDescr setUseEstimatedTime(bool useEstimatedTime)
    {
        unscaled = useEstimatedTime;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        unscaled = useUnScaledTime;
        return this;
    }

    public LTDescr pause()
    {
        paused = true;
        return this;
    }

    public LTDescr resume()
    {
        paused = false;
        return this;
    }

    /// <summary>Eased value of a ratio 0..1 (back, elastic and bounce may leave 0..1 on the way).</summary>
    internal static float Ease(LeanTweenType type, float t, float overshoot)
    {
        float u = 1f - t;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - u * u;
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - u * u * u;
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
            case LeanTweenType.easeOutQuart: return 1f - u * u * u * u;
            case LeanTweenType.easeOutQuint: return 1f - u * u * u * u * u;
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeOutCirc: return Mathf.Sqrt(1f - u * u);
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (1f + Mathf.Sqrt(1f - 4f * u * u)) / 2f;
            case LeanTweenType.easeOutBounce: return BounceOut(t);
            case LeanTweenType.easeOutBack:
            {
                float s = 1.70158f * overshoot;
                return 1f - u * u * ((s + 1f) * u - s);
            }
            case LeanTweenType.easeInOutBack:
            {
                float s = 1.70158f * 1.525f * overshoot;
                if (t < 0.5f)
                {
                    float a = 2f * t;
                    return a * a * ((s + 1f) * a - s) / 2f;
                }
                float b = 2f * u;
                return 1f - b * b * ((s + 1f) * b - s) / 2f;
            }
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return 1f + overshoot * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f);
            default: return t;
        }
    }

    static float BounceOut(float t)
    {
        const float k = 7.5625f;
        if (t < 1f / 2.75f) return k * t * t;
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return k * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return k * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return k * t * t + 0.984375f;
    }
}
