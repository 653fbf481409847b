// Stand-in for NGUI's UIToggle: an on/off switch keeping its state, starting as 'startsActive'.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public bool startsActive = false;

    private bool mIsActive = true;
    private bool mStarted = false;

    // Before Start the value is the starting state; after it, the current state.
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted)
            {
                startsActive = value;
            }
            else
            {
                mIsActive = value;
            }
        }
    }

    protected void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            mIsActive = startsActive;
        }
    }

    // A tap flips the state.
    protected void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }
}
