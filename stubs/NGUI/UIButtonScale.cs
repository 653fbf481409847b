// Stand-in for NGUI's UIButtonScale: scales its target up while hovered or pressed.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    /// <summary>
    /// This stub has no OnHover handler, unlike NGUI's, so this value is never applied.
    /// </summary>
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;

    private Vector3 mScale;
    private bool mStarted = false;

    protected void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            if (tweenTarget == null)
            {
                tweenTarget = transform;
            }
            mScale = tweenTarget.localScale;
        }
    }

    protected void OnPress(bool isPressed)
    {
        if (enabled)
        {
            Start();
            TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : mScale).method = UITweener.Method.EaseInOut;
        }
    }
}
