using UnityEngine;

/// <summary>
/// A number shown on a label of its own, with a fixed width per digit so that labels beside it
/// can be laid out by SequenceLength.
/// </summary>
public class NumberSequence : MonoBehaviour
{
    private UILabel m_Label;
    private int m_iDigits;
    private int m_iDigitWidth;

    /// <summary>
    /// The width of the widest number, in pixels.
    /// </summary>
    public int SequenceLength
    {
        get { return m_iDigits * m_iDigitWidth; }
    }

    /// <summary>
    /// A new sequence under parent, at localPosition.
    /// </summary>
    public static NumberSequence Show(GameObject parent, Vector3 localPosition)
    {
        GameObject go = NGUITools.AddChild(parent);
        go.name = "NumberSequence";
        go.transform.localPosition = localPosition;
        NumberSequence sequence = go.AddComponent<NumberSequence>();
        sequence.m_Label = go.AddComponent<UILabel>();
        return sequence;
    }

    /// <param name="maxValue">The widest number it shows.</param>
    /// <param name="showMax">Shows maxValue at once.</param>
    public void Init(int maxValue, int digitWidth, int depth, bool showMax = false)
    {
        m_iDigits = maxValue.ToString().Length;
        m_iDigitWidth = digitWidth;
        m_Label.depth = depth;
        m_Label.width = SequenceLength;
        if (showMax)
        {
            SetupValue(maxValue);
        }
    }

    public void SetupValue(int value)
    {
        m_Label.text = value.ToString();
    }
}
