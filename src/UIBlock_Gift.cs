using UnityEngine;

/// <summary>
/// One gift block of the limited gift window; UILimitGift fills its parts.
/// </summary>
public class UIBlock_Gift : MonoBehaviour
{
    public UIButton m_Button;
    public UITexture m_Texture;
    public UILabel m_Lb_Name;
    public UILabel m_Lb_Price;
    public UILabel m_originPrice;
    public UISprite m_redLine;
    public UILabel m_titleLabel;
    public UILabel m_Label_Time;
    public UILabel m_Label_Limit;
    public GameObject m_LockObject;
}
