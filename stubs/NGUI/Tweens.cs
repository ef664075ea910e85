// Stands in for NGUI's EventDelegate and tweens: UITweener, TweenPosition, TweenScale, TweenAlpha, TweenColor.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    // The only constructor: a second delegate-typed one would make `delegate {...}` ambiguous.
    public EventDelegate(Callback call) { mCallback = call; }

    // Runs a copy of the list, so handlers may change the list (or destroy its owner) meanwhile.
    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
            if (d != null && d.mCallback != null) d.mCallback();
    }
}

// Plays once from `from` to `to` on unscaled time; starts when enabled (or newly added) after `delay`,
// then disables itself and fires onFinished.
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, BounceIn }

    public Method method = Method.Linear;
    public AnimationCurve animationCurve;   // null: no reshaping
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;        // 0 at `from`, 1 at `to`
    int mDir = 1;         // 1 forward, -1 reverse
    bool mStarted;
    float mWait;

    protected virtual void OnEnable() { mStarted = false; }

    protected virtual void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (!mStarted) { mStarted = true; mWait = delay; }
        if (mWait > 0f)
        {
            mWait -= dt;
            if (mWait > 0f) return;
            dt = -mWait;
            mWait = 0f;
        }
        mFactor = duration > 0f ? mFactor + mDir * dt / duration : (mDir > 0 ? 1f : 0f);
        bool done = mDir > 0 ? mFactor >= 0.9999f : mFactor <= 0.0001f;
        if (done) mFactor = mDir > 0 ? 1f : 0f;
        Sample(mFactor);
        if (done)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    void Sample(float factor)
    {
        float v = Mathf.Clamp01(factor);
        if (method == Method.BounceIn) v = 1f - BounceOut(1f - v);
        if (animationCurve != null) v = animationCurve.Evaluate(v);
        OnUpdate(v);
    }

    // The usual bounce easing (four parabolic arcs rising to 1).
    static float BounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }

    protected abstract void OnUpdate(float factor);

    // Rewinds to the start of the current direction and shows that state; the delay applies again.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDir > 0 ? 0f : 1f;
        Sample(mFactor);
    }

    public void PlayForward() { mDir = 1; enabled = true; }
    public void PlayReverse() { mDir = -1; enabled = true; }

    public void SetOnFinished(EventDelegate del) { onFinished.Clear(); onFinished.Add(del); }
    public void SetOnFinished(EventDelegate.Callback del) { SetOnFinished(new EventDelegate(del)); }
    public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }
    public void AddOnFinished(EventDelegate.Callback del) { AddOnFinished(new EventDelegate(del)); }

    protected static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }
    protected static float Lerp(float a, float b, float f) { return a + (b - a) * f; }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    protected override void OnUpdate(float f) { transform.localPosition = Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    protected override void OnUpdate(float f) { transform.localScale = Lerp(from, to, f); }
}

// Drives the alpha of the widget on its object, else of the panel there.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float f)
    {
        float a = Lerp(from, to, f);
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) { w.alpha = a; return; }
        UIPanel[] p = GetComponents<UIPanel>();   // looks without adding one
        if (p.Length > 0) p[0].alpha = a;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
            w.color = new Color(Lerp(from.r, to.r, f), Lerp(from.g, to.g, f), Lerp(from.b, to.b, f), Lerp(from.a, to.a, f));
    }
}
