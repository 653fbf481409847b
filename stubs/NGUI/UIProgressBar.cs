// Stand-in for NGUI's UIProgressBar: a 0..1 value shown by the foreground widget, firing onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    // The bar whose onChange callbacks are running; null outside them.
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val)
            {
                return;
            }
            mValue = val;
            ForceUpdate();
            if (current == null)
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }

    // Shows the value: the fill of a filled foreground sprite, else the foreground's share of the background's width.
    private void ForceUpdate()
    {
        if (foregroundWidget == null)
        {
            return;
        }
        UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
        if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
        {
            sprite.fillAmount = mValue;
        }
        else if (backgroundWidget != null)
        {
            foregroundWidget.width = Mathf.RoundToInt(backgroundWidget.width * mValue);
        }
    }
}
