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
    public UITexture m_Icon;
    public UILabel m_LV;
    public UISprite m_LVB;
    public UISprite m_Star;
    public GameObject m_Select;
    public GameObject m_Mercenary;
    public UILabel m_SelectText;
    public GameObject m_LevelUp;

    public void Init(Hero hero, System.Action onClick = null, Type type = Type.eNormal)
    {
        ChangeHero(hero);
        _SetClick(onClick);
        SetType(type);
    }

    /// <summary>
    /// A hero given by its numbers; a skin of 0 shows the hero's own portrait, and a level or star
    /// of 0 is not shown.
    /// </summary>
    public void Init(int heroID, int rank, int level, int star, int skin, System.Action onClick, Type type)
    {
        _Show(heroID, skin != 0 ? skin : heroID, level, star);
        _SetClick(onClick);
        SetType(type);
    }

    /// <summary>
    /// Shows another hero in the icon, keeping its click action and look.
    /// </summary>
    public void ChangeHero(Hero hero)
    {
        _Show(hero.m_iHeroID, hero.SkinID, hero.m_iLevel, hero.m_iStar);
    }

    /// <summary>
    /// eHide hides the icon, eGray greys it, eSelect marks it chosen and eBlock shows it without
    /// taking taps.
    /// </summary>
    public void SetType(Type type)
    {
        m_Type = type;
        gameObject.SetActiveSafe(type != Type.eHide);
        m_Icon.color = type == Type.eGray ? Color.gray : Color.white;
        if (m_Select != null)
        {
            m_Select.SetActiveSafe(type == Type.eSelect);
        }
        m_Button.isEnabled = type != Type.eBlock;
    }

    void _Show(int heroID, int skinID, int level, int star)
    {
        m_iHeroID = heroID;
        string iconName = CommonData.Instance.mHeroTable.GetValue<string>(skinID, "HeroDataCardIconName");
        m_Icon.mainTexture = Resources.Load("Texture/Icon/" + iconName, typeof(Texture)) as Texture;
        m_LV.gameObject.SetActiveSafe(level > 0);
        m_LVB.gameObject.SetActiveSafe(level > 0);
        m_LV.text = level.ToString();
        m_Star.gameObject.SetActiveSafe(star > 0);
        if (star > 0)
        {
            m_Star.spriteName = Hero.GetHeroStarSpriteName(star);
        }
    }

    void _SetClick(System.Action onClick)
    {
        ClearEvent();
        if (onClick != null)
        {
            m_Button.onClick.Add(new EventDelegate(() => onClick()));
        }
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
        m_Mercenary.SetActiveSafe(mercenary);
    }

    /// <summary>
    /// Shows the level-up effect over the icon from its start; it stays when loop is set, else it
    /// goes after a second.
    /// </summary>
    public void PlayLevelUp(bool loop)
    {
        CancelInvoke("_HideLevelUp");
        m_LevelUp.SetActiveSafe(false);
        m_LevelUp.SetActiveSafe(true);
        if (!loop)
        {
            Invoke("_HideLevelUp", 1f);
        }
    }

    void _HideLevelUp()
    {
        m_LevelUp.SetActiveSafe(false);
    }
}
