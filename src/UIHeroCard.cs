using UnityEngine;

/// <summary>
/// Hero card of the hero list: an owned hero, one that can be summoned, or one not owned yet.
/// </summary>
public class UIHeroCard : MonoBehaviour
{
    public enum EType
    {
        eNormal,
        eNotHave,
        eSummon,
    }

    public CUIHint m_Hint;
    public UITexture m_Icon;
    public UILabel m_Level;
    public UISprite m_Star;
    public UILabel m_Name;
    public UILabel m_Power;
    public UILabel m_Soul;
    public UISprite m_Frame;

    private Hero m_Hero;
    private EType m_eType;

    public void Init(Hero hero, EType type)
    {
        m_Hero = hero;
        m_eType = type;
        Refresh();
    }

    /// <summary>
    /// Shows the hero again as it is now: an owned hero with its level, star, rank colour and
    /// power; one not owned with its soul items held against what a summon costs, grey until it
    /// can be summoned.
    /// </summary>
    public void Refresh()
    {
        if (m_Hero == null)
        {
            return;
        }
        bool owned = m_eType == EType.eNormal;
        m_Icon.mainTexture = Resources.Load("Texture/Icon/" + new HeroData(m_Hero.SkinID).m_iIconName, typeof(Texture)) as Texture;
        m_Icon.color = m_eType == EType.eNotHave ? Color.gray : Color.white;
        m_Level.gameObject.SetActiveSafe(owned);
        m_Level.text = "Lv" + m_Hero.m_iLevel;
        m_Star.spriteName = Hero.GetHeroStarSpriteName(m_Hero.m_iStar);
        m_Name.text = owned ? m_Hero.ColorNamePlus() : m_Hero.Name;
        m_Frame.spriteName = Hero.GetHeroStarTextureName(owned ? m_Hero.m_iStar : 0);
        m_Power.gameObject.SetActiveSafe(owned);
        m_Power.text = owned ? m_Hero.Power.ToString() : string.Empty;
        m_Soul.gameObject.SetActiveSafe(!owned);
        m_Soul.text = owned ? string.Empty
            : Singleton<MainPlayer>.Instance.GetSoulItemAmount(m_Hero.m_iHeroID) + "/" + m_Hero.GetSummonCost();
        m_Hint.SetActiveType(owned ? Singleton<MainPlayer>.Instance.IsHeroHint(m_Hero.m_iHeroID) : m_eType == EType.eSummon);
    }

    public CUIHint GetHint()
    {
        return m_Hint;
    }
}
