// Stand-in for NGUI's UITweener: moves a value from 'from' to 'to' over 'duration' in the frame loop and fires onFinished.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Advances mFactor each frame by a step based on duration, after the delay, then wraps or finishes
/// it by style and passes the eased value to the subclass's OnUpdate.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    // The tween whose onFinished callbacks are running; null outside them.
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    // Squares the easing once more for a sharper curve.
    public bool steeperCurves = false;
    public float delay = 0f;
    public float duration = 1f;

    public List<EventDelegate> onFinished = new List<EventDelegate>();
    // Called after every step of the tween.
    public EventDelegate.Callback onUpdate;

    protected bool mStarted = false;
    protected float mDelayLeft = 0f;
    protected float mFactor = 0f;
    protected float mAmountPerDelta = 1000f;

    private float amountPerDelta
    {
        get
        {
            float amount = duration > 0f ? 1f / duration : 1000f;
            if (mAmountPerDelta != amount)
            {
                mAmountPerDelta = mAmountPerDelta < 0f ? -amount : amount;
            }
            return mAmountPerDelta;
        }
    }


    protected void Update()
    {
        // This always uses scaled game time, while NGUI's tweens by default ignore time scale and
        // use real time.
        float delta = Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
            {
                return;
            }
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }

        float step = amountPerDelta;
        mFactor += duration > 0f ? step * delta : (step > 0f ? 1f : -1f);

        if (style == Style.Loop)
        {
            if (mFactor > 1f)
            {
                mFactor -= Mathf.Floor(mFactor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            // Here a tween that finishes inside another tween's onFinished skips its own
            // callbacks, while NGUI saves and restores current so both run.
            if (current == null)
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onFinished);
                }
                finally
                {
                    current = null;
                }
            }
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    protected void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            // These curves are quadratic, while NGUI's easing is sine-based, so the values between
            // the ends differ.
            case Method.EaseIn:
                val = val * val;
                if (steeperCurves)
                {
                    val *= val;
                }
                break;
            case Method.EaseOut:
                val = 1f - (1f - val) * (1f - val);
                if (steeperCurves)
                {
                    val = 1f - (1f - val) * (1f - val);
                }
                break;
            case Method.EaseInOut:
                val = val < 0.5f ? 2f * val * val : 1f - 2f * (1f - val) * (1f - val);
                if (steeperCurves)
                {
                    val = val < 0.5f ? 2f * val * val : 1f - 2f * (1f - val) * (1f - val);
                }
                break;
            case Method.BounceIn:
                val = 1f - Bounce(1f - val);
                break;
            case Method.BounceOut:
                val = Bounce(val);
                break;
        }
        OnUpdate(val, isFinished);
        if (onUpdate != null)
        {
            onUpdate();
        }
    }

    // A ball dropped at 0 landing at 1 and bouncing three times, each bounce a quarter of the last.
    private static float Bounce(float val)
    {
        const float a = 7.5625f;
        if (val < 1f / 2.75f)
        {
            return a * val * val;
        }
        if (val < 2f / 2.75f)
        {
            val -= 1.5f / 2.75f;
            return a * val * val + 0.75f;
        }
        if (val < 2.5f / 2.75f)
        {
            val -= 2.25f / 2.75f;
            return a * val * val + 0.9375f;
        }
        val -= 2.625f / 2.75f;
        return a * val * val + 0.984375f;
    }

    public void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward)
        {
            mAmountPerDelta = -mAmountPerDelta;
        }
        // NGUI also restarts the delay and takes a step at once when it enables a disabled tween,
        // while this waits for the next frame.
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    // Back to the start of the current direction, delay included.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void AddOnFinished(EventDelegate del)
    {
        EventDelegate.Add(onFinished, del);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Gets or adds the tween on the object and starts it afresh from its beginning.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}
