using UnityEngine;

/// <summary>
/// Hero icon (UILocal/Common/HeroIcon): portrait, level, star and rank of a hero, in one of the
/// looks of Type. m_Button calls the click action given to Init.
/// </summary>
public class UIHeroIcon : MonoBehaviour
{
    public enum Type
    {
        eNormal,
        eSelect,
        eGray,
        eHide,
        eBlock,
    }

    public int m_iHeroID = 0;
    public Type m_Type = Type.eNormal;

    public UIButton m_Button;
    public CUIHint m_Hint;
    public UILabel m_LV;
    public UISprite m_LVB;
    public UISprite m_Star;
    public UILabel m_SelectText;

    public void Init(Hero hero, System.Action onClick = null, Type type = Type.eNormal)
    {
        throw new System.NotImplementedException();
    }

    public void Init(int heroID, int rank, int level, int star, int skin, System.Action onClick, Type type)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Shows another hero in the icon, keeping its click action and look.
    /// </summary>
    public void ChangeHero(Hero hero)
    {
        throw new System.NotImplementedException();
    }

    public void SetType(Type type)
    {
        throw new System.NotImplementedException();
    }

    public void ClearEvent()
    {
        m_Button.onClick.Clear();
    }

    public void SetSelectText(string text)
    {
        m_SelectText.text = text;
    }

    /// <summary>
    /// Marks the icon as a guild mercenary.
    /// </summary>
    public void SetMercenary(bool mercenary)
    {
        throw new System.NotImplementedException();
    }

    public void PlayLevelUp(bool play)
    {
        throw new System.NotImplementedException();
    }
}
