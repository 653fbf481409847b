using UnityEngine;

/// <summary>
/// One attribute bonus line of the chess board: attribute name and value.
/// </summary>
public class ChessAttrObject : MonoBehaviour
{
    public UILabel m_Attr;
    public UILabel m_Value;

    public void SettingUI(string attrText, float value)
    {
        m_Attr.text = attrText;
        m_Value.text = "+" + value;
    }
}
