// Stand-in for NGUI's UIButton: a clickable button; the OnClick/OnPress messages run its EventDelegate lists.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    // The button whose callbacks are running; null outside them.
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    // Run when the button is pressed down, and when the press is released.
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onPressOut = new List<EventDelegate>();

    [SerializeField] protected string mNormalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    // Enabled while the component and its collider (if any) are enabled.
    public override bool isEnabled
    {
        // A button without a Collider counts as enabled in this stub, while NGUI's also checks a
        // Collider2D and otherwise reports the button as disabled.
        get
        {
            if (!enabled)
            {
                return false;
            }
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    public string normalSprite
    {
        get
        {
            InitSprite();
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            if (mState == State.Normal)
            {
                SetSprite(value);
            }
        }
    }

    private void InitSprite()
    {
        if (mNormalSprite == null)
        {
            UISprite sprite = SpriteTarget();
            if (sprite != null)
            {
                mNormalSprite = sprite.spriteName;
            }
        }
    }

    private UISprite SpriteTarget()
    {
        Init();
        return tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
    }

    private void SetSprite(string sp)
    {
        UISprite sprite = SpriteTarget();
        if (sprite != null && !string.IsNullOrEmpty(sp))
        {
            sprite.spriteName = sp;
        }
    }

    protected override void SetState(State newState)
    {
        InitSprite();
        base.SetState(newState);
        switch (newState)
        {
            case State.Hover: SetSprite(hoverSprite); break;
            case State.Pressed: SetSprite(pressedSprite); break;
            case State.Disabled: SetSprite(disabledSprite); break;
            default: SetSprite(mNormalSprite); break;
        }
    }

    // NGUI's click message (sent by the input layer on a tap).
    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onClick);
            }
            finally
            {
                current = null;
            }
        }
    }

    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        if (current == null && isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(isPressed ? onPress : onPressOut);
            }
            finally
            {
                current = null;
            }
        }
    }
}
