// Stand-in for NGUI's UIButtonColor: a button state (normal, hover, pressed, disabled) shown as the target widget's colour.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public GameObject tweenTarget;
    public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
    public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
    public Color disabledColor = Color.grey;

    protected Color mDefaultColor = Color.white;
    protected bool mInitDone = false;
    protected State mState = State.Normal;

    public State state
    {
        get { return mState; }
        set { SetState(value); }
    }

    public Color defaultColor
    {
        get
        {
            Init();
            return mDefaultColor;
        }
        set
        {
            Init();
            mDefaultColor = value;
            if (mState == State.Normal)
            {
                ApplyColor(value);
            }
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    protected void Init()
    {
        if (mInitDone)
        {
            return;
        }
        mInitDone = true;
        if (tweenTarget == null)
        {
            tweenTarget = gameObject;
        }
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        if (w != null)
        {
            mDefaultColor = w.color;
        }
    }

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void SetState(State newState)
    {
        Init();
        mState = newState;
        switch (newState)
        {
            case State.Hover: ApplyColor(hover); break;
            case State.Pressed: ApplyColor(pressed); break;
            case State.Disabled: ApplyColor(disabledColor); break;
            default: ApplyColor(mDefaultColor); break;
        }
    }

    /// <summary>
    /// Sets the colour at once, where NGUI's button fades to it with a TweenColor over a duration.
    /// </summary>
    private void ApplyColor(Color c)
    {
        UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            w.color = c;
        }
    }

    // NGUI's press message: pressed while held, back to normal on release.
    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled)
        {
            // On release, NGUI's button goes back to Hover when the pointer is still over it, not
            // always to Normal.
            SetState(isPressed ? State.Pressed : State.Normal);
        }
    }
}
