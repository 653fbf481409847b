using UnityEngine;

/// <summary>
/// A counter of fixed width: as many digit places as its largest value has, each digitWidth
/// wide, so the text around it does not move while the value grows.
/// </summary>
public class NumberSequence : MonoBehaviour
{
    private UILabel m_Label = null;
    private int m_iDigits = 1;
    private int m_iDigitWidth = 0;

    /// <summary>
    /// Width of the whole sequence in UI units.
    /// </summary>
    public int SequenceLength
    {
        get { return m_iDigits * m_iDigitWidth; }
    }

    public static NumberSequence Show(GameObject parent, Vector3 localPosition)
    {
        GameObject go = NGUITools.AddChild(parent);
        go.transform.localPosition = localPosition;
        return go.AddComponent<NumberSequence>();
    }

    /// <summary>
    /// With showMax the sequence shows maxValue at once.
    /// </summary>
    public void Init(int maxValue, int digitWidth, int depth, bool showMax = false)
    {
        m_iDigits = maxValue.ToString().Length;
        m_iDigitWidth = digitWidth;
        m_Label = gameObject.AddComponent<UILabel>();
        m_Label.depth = depth;
        m_Label.width = SequenceLength;
        if (showMax)
        {
            SetupValue(maxValue);
        }
    }

    public void SetupValue(int value)
    {
        m_Label.text = value.ToString().PadLeft(m_iDigits);
    }
}
