// Stand-in for NGUI's UIInput: a text field keeping its value, shown on its label, firing onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    // The input whose onChange callbacks are running; null outside them.
    public static UIInput current;

    public UILabel label;
    // At most this many characters are kept; 0 means no limit.
    public int characterLimit = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue = "";
    [SerializeField] protected string mDefaultText = "";

    // Shown on the label while the value is empty.
    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            mDefaultText = value;
            UpdateLabel();
        }
    }

    public string value
    {
        get { return mValue; }
        set
        {
            string val = value != null ? value : "";
            if (characterLimit > 0 && val.Length > characterLimit)
            {
                val = val.Substring(0, characterLimit);
            }
            if (mValue == val)
            {
                return;
            }
            mValue = val;
            UpdateLabel();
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

    private void UpdateLabel()
    {
        if (label != null)
        {
            label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
        }
    }
}
