using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hero detail window: the hero card (HeroCardUI) and its gem and equipment pages. Connecting
/// is set while a request of the window is open.
/// </summary>
public class UIHeroData : CUIWindow
{
    public UIHeroDataCard HeroCardUI;
    public UIHeroDataDetail DetailUI;
    public UIHeroDataGem GemUI;
    public UIHeroDataFetter FetterUI;
    public UIButton DetailButton;
    public UIButton GemButton;
    public UIButton FetterButton;
    public UIButton StarUpButton;
    public UILabel StarUpLabel;
    public UISprite StarUpBar;

    [HideInInspector]
    public bool Connecting;

    private Hero m_Hero;
    private System.Action m_onClose;
    private bool m_bReadOnly;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroData";
    }

    /// <summary>
    /// The pages' tabs: one page shown at a time, the gems' first.
    /// </summary>
    public override void Initialize()
    {
        DetailButton.onClick.Add(new EventDelegate(() => _ShowPage(DetailUI.gameObject)));
        GemButton.onClick.Add(new EventDelegate(() => _ShowPage(GemUI.gameObject)));
        FetterButton.onClick.Add(new EventDelegate(() => _ShowPage(FetterUI.gameObject)));
        StarUpButton.onClick.Add(new EventDelegate(_StarUp));
    }

    public override bool OnUndo()
    {
        if (Connecting)
        {
            return true;
        }
        OnClose();
        if (m_onClose != null)
        {
            m_onClose();
        }
        return true;
    }

    /// <summary>
    /// Shows the hero: its card (tapping its equipment opens the part list), gems, detail and
    /// fetters. readOnly and demo show a hero not the player's (another player's, a mercenary):
    /// no star up and no equipping.
    /// </summary>
    public void Init(Hero hero, System.Action onClose = null, bool readOnly = false, bool demo = false, bool noteampower = false)
    {
        m_Hero = hero;
        m_onClose = onClose;
        m_bReadOnly = readOnly || demo;
        HeroCardUI.Init(Depth + 1, null, () => ShowPartList(0), m_bReadOnly, noteampower);
        GemUI.Init(this, hero, m_bReadOnly);
        DetailUI.Init(Localization.Get(hero.m_HeroData.m_iInfoID), _AbilityText(hero), _AttrText(hero), Depth + 1);
        FetterUI.RefreshUIHeroData = Refresh;
        FetterUI.Init(hero.m_iHeroID);
        StarUpButton.gameObject.SetActiveSafe(!m_bReadOnly);
        _ShowPage(GemUI.gameObject);
        Refresh();
    }

    /// <summary>
    /// Shows the hero's numbers again: the player's own hero as it is now.
    /// </summary>
    public void Refresh()
    {
        Hero own = Singleton<MainPlayer>.Instance.GetHeroByID(m_Hero.m_iHeroID);
        if (!m_bReadOnly && own != null)
        {
            m_Hero = own;
        }
        if (!m_bReadOnly)
        {
            m_Hero.GetOtherAddAttrbute(false);
        }
        HeroCardUI.Refresh(m_Hero);
        GemUI.RefreshGem(m_Hero);
        GemUI.RefreshRankUpButton();
        Dictionary<ItemAttribute, int> attr = Hero.GetFixedAttrForPower(m_Hero.m_HeroData.m_eMainAttr, m_Hero.GetAttrbuteDict(false));
        GemUI.RefreshPower((int)CommonData.Instance.GetPowerByKey("ATK", attr, m_Hero.MainItemAttr()),
            (int)CommonData.Instance.GetPowerByKey("DEF", attr, m_Hero.MainItemAttr()),
            (int)CommonData.Instance.GetPowerByKey("HEAL", attr, m_Hero.MainItemAttr()));
        DetailUI.SetAttr(_AttrText(m_Hero));
        int souls = Singleton<MainPlayer>.Instance.GetSoulItemAmount(m_Hero.m_iHeroID);
        StarUpLabel.text = m_Hero.StarUpCost > 0 ? souls + "/" + m_Hero.StarUpCost : Localization.Get("UI80039");
        StarUpBar.fillAmount = m_Hero.StarUpCost > 0 ? Mathf.Min(1f, (float)souls / m_Hero.StarUpCost) : 1f;
    }

    private void _ShowPage(GameObject page)
    {
        DetailUI.gameObject.SetActiveSafe(page == DetailUI.gameObject);
        GemUI.gameObject.SetActiveSafe(page == GemUI.gameObject);
        FetterUI.gameObject.SetActiveSafe(page == FetterUI.gameObject);
    }

    /// <summary>
    /// The part list of one of the hero's parts (HeroParts' keys, 0 the head): the card's
    /// equipment button opens the head's, the prefab's part buttons each their own. A hero not the
    /// player's opens none, as the card's button.
    /// </summary>
    public void ShowPartList(int part)
    {
        GameObject go = m_bReadOnly ? null : Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroPartList", ShowWindowParam.eMask);
        if (go != null)
        {
            go.GetComponent<UIHeroPartList>().Init(m_Hero, part, Refresh);
        }
    }

    /// <summary>
    /// One star more for the soul items the star costs (hero/starup); too few soul items, or the
    /// top star, give the alert instead.
    /// </summary>
    private void _StarUp()
    {
        if (Connecting)
        {
            return;
        }
        int cost = m_Hero.StarUpCost;
        if (cost <= 0 || Singleton<MainPlayer>.Instance.GetSoulItemAmount(m_Hero.m_iHeroID) < cost)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get(cost <= 0 ? "UI80039" : "UI80040"));
            return;
        }
        Connecting = true;
        Dictionary<string, object> post = new Dictionary<string, object> { { "id", m_Hero.m_iHeroID }, { "star", m_Hero.m_iStar + 1 } };
        CUIWebService.RequestWithConnectUI("hero/starup", MiniJSON.Json.Serialize(post), true, true, result =>
        {
            Connecting = false;
            Singleton<MainPlayer>.Instance.DeleteItem(m_Hero.m_HeroData.m_iSoulItemID, cost, true);
            m_Hero.StarUp(m_Hero.m_iStar + 1);
            Refresh();
            // The star-up window shows the numbers before and after, and the power change.
            GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroStarUp", ShowWindowParam.eMask);
            if (go != null)
            {
                go.GetComponent<UIHeroStarUp>().Init(m_Hero, Refresh);
            }
        });
    }

    private static string _AbilityText(Hero hero)
    {
        string text = string.Empty;
        for (int i = 1; CommonData.Instance.mHeroAbilityTable.HasLabel("HeroAB" + i); ++i)
        {
            string key = CommonData.Instance.mHeroAbilityTable.GetValue<string>(hero.m_iHeroID, "HeroAB" + i);
            if (!string.IsNullOrEmpty(key))
            {
                text += Localization.Get(key) + "  ";
            }
        }
        return text;
    }

    // The hero's attributes with what STR, AGI, INT and VIT add, and the bonuses of team level,
    // chess board, relics and fetters.
    private static string _AttrText(Hero hero)
    {
        Dictionary<ItemAttribute, int> attr = new Dictionary<ItemAttribute, int>();
        foreach (ItemAttribute type in new[] { ItemAttribute.Str, ItemAttribute.Dex, ItemAttribute.Int, ItemAttribute.Vit, ItemAttribute.HP,
            ItemAttribute.MP, ItemAttribute.AD, ItemAttribute.AP, ItemAttribute.AR, ItemAttribute.MR, ItemAttribute.Crit, ItemAttribute.AS })
        {
            attr.Add(type, Mathf.RoundToInt(hero.GetOneTypeHeroAttrbute(type) * 100));
        }
        return Singleton<MainPlayer>.Instance.relicRecord.getAttrString(attr);
    }
}
