/*
 * Draws one hero card in a list: icon, main attribute, name, a progress bar and, for the normal
 * type, equipment slots with plus markers. Init stores the hero id and display type and registers
 * the card with the new-guide button system. It then sets up the icon by type, wires the click
 * handler and calls Refresh. Refresh looks the hero up again by m_HeroID, so it can be called
 * later on its own to redraw the card.
 */
using UnityEngine;

public class UIHero : MonoBehaviour
{
    /// <summary>
    /// eNormal shows equipment and star-up progress, eNotHave and eSummon grey the icon and hide
    /// equipment, and eHide turns off every child except Name.
    /// </summary>
    public enum EType
    {
        eNormal,
        eNotHave,
        eSummon,
        eHide,
    }

    /// <summary>
    /// Kept as it was when Init gets a null hero; 0 makes Refresh return without drawing.
    /// </summary>
    public int m_HeroID;

    EType m_Type;

    public UILoadCommon m_uiLoadIcon;

    UIHeroIcon m_Icon;
    public UISprite m_AttrIcon;
    public UILabel m_NameText;
    public GameObject[] m_Equipments;

    public UISprite m_Bar;

    public UILabel m_BarValue;

    public CUIHint m_Hint;

    public void Init(Hero hero, EType type, System.Action OnClick)
    {
        if (hero != null)
        {
            m_HeroID = hero.m_iHeroID;
        }

        m_Type = type;

        // The guide key is built from m_HeroID, so the id must be set above first.
        NewGuideButton _NewGuideButton = NewGuideButton.AddNewGuideButton(
            gameObject, "Hero", "UIHeroList", m_HeroID.ToString(), null, true);

        _NewGuideButton.SetHint(m_Hint);

        // The handler runs only while the card's BoxCollider is enabled, so the card must carry
        // one; afterwards the guide step is skipped.
        System.Action click = () =>
        {
            if (gameObject.GetComponent<BoxCollider>().enabled)
            {
                if (OnClick != null)
                {
                    OnClick();
                }

                _NewGuideButton.Skip();
            }
        };

        m_Icon = m_uiLoadIcon.GetComponentInChildren<UIHeroIcon>();

        if (m_Type == EType.eNotHave)
        {    
            foreach (GameObject go in m_Equipments)
            {
                go.SetActiveSafe(false);
            }

            m_Icon.Init(hero, click, UIHeroIcon.Type.eGray);
        }
        else if (m_Type == EType.eSummon)
        {
          
            foreach (GameObject go in m_Equipments)
            {
                go.SetActiveSafe(false);
            }

            m_Icon.Init(hero, click, UIHeroIcon.Type.eGray);
        }
        else if (m_Type == EType.eNormal)
        {
            // A card shown before for another type gets its slots back.
            foreach (GameObject go in m_Equipments)
            {
                go.SetActiveSafe(true);
            }

            m_Icon.Init(hero, click, UIHeroIcon.Type.eNormal);
        }
        else if (m_Type == EType.eHide)
        {
            m_Icon.Init(hero, click, UIHeroIcon.Type.eHide);
            // eHide turns off every direct child except the one named Name.
            foreach (Transform t in transform)
            {

                if (t.name != "Name")
                {
                    t.gameObject.SetActiveSafe(false);
                }

            }
        }

        if (hero != null)
        {
            m_AttrIcon.spriteName = hero.MainAttrIconName;
        }

        // If a UIButton is present, the same wrapper is also added to its onClick.
        UIButton btn = gameObject.GetComponent<UIButton>();

        if (btn != null)
        {
            btn.onClick.Add(new EventDelegate(() =>
            {
                if (click != null)
                {
                    click();
                }
            }));
        }

        Refresh();
    }

    public void Refresh()
    {

        if (m_HeroID == 0)
        {
            return;
        }

        Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(m_HeroID);

        // For a hero the player doesn't have, a Hero is built from the id so the name, costs and
        // soul item can still be read.
        if (hero == null)
        {
            hero = new Hero(m_HeroID, 1, 1, 1);
        }


        m_Icon.ChangeHero(hero);
        m_NameText.text = hero.ColorName;

        int itemNum = 0;

        // The player's count of the hero's soul item fills the bar; without that item it is 0.
        Item temp = Singleton<MainPlayer>.Instance.GetItemByID(hero.m_HeroData.m_iSoulItemID);

        if (temp != null)
        {
            itemNum = temp.Amount;
        }

        if (m_Type == EType.eNormal)
        {   
            // For example, 30 soul items against a star-up cost of 50 give a fill of 0.6 and the
            // label 30/50.
            m_Bar.fillAmount = ((float)itemNum) / ((float)hero.StarUpCost);
            m_BarValue.text = itemNum.ToString() + "/" + hero.StarUpCost.ToString();

            // Each equipment object needs Icon, BK and Plus children, and m_iItemID needs an entry
            // for every slot index.
            for (int i = 0; i < m_Equipments.Length; i++)
            {              
                int equipItemID = hero.m_HeroEquipment.m_iItemID[i];

                UISprite icon = m_Equipments[i].transform.Find("Icon").GetComponent<UISprite>();
                UISprite bk = m_Equipments[i].transform.FindChild("BK").GetComponent<UISprite>();

                UISprite plus = m_Equipments[i].transform.FindChild("Plus").GetComponent<UISprite>();
                // A slot counts as equipped only when the hero's equipment list reaches index i
                // and that entry has m_bEquip set; then the item icon shows and the background and
                // plus are hidden.
                if (i < hero.m_listEquipment.Count && hero.m_listEquipment[i].m_bEquip)
                {   
                    icon.gameObject.SetActiveSafe(true);
                    bk.gameObject.SetActiveSafe(false);
                    plus.gameObject.SetActiveSafe(false);
                    Item item = new Item(equipItemID, 1);
                    
                    icon.spriteName = item.Icon;
                    
                }
                else
                {
                    icon.gameObject.SetActiveSafe(false);
                    bk.gameObject.SetActiveSafe(true);
                    icon.spriteName = string.Empty;


                    Item item = new Item(equipItemID, 1);

                    // The plus shows in green only when the hero meets the item's use level and
                    // the player either holds at least one of the item or IsItemCombine reports
                    // it.
                    if (hero.m_iLevel >= item.UseLevel)
                    {
                        Item temp2 = Singleton<MainPlayer>.Instance.GetItemByID(equipItemID);

                        if ((temp2 != null && temp2.Amount > 0) || Singleton<MainPlayer>.Instance.IsItemCombine(equipItemID.ToString()))
                        {
                            plus.gameObject.SetActiveSafe(true);
                            plus.color = new Color32(104, 255, 0, 255);
                        }
                        else
                        {
                            plus.gameObject.SetActiveSafe(false);
                        }
                    }
                    else if (Singleton<MainPlayer>.Instance.IsItemCombine(equipItemID.ToString()))
                    {
                        plus.gameObject.SetActiveSafe(false);

                        plus.color = new Color32(104, 255, 0, 255);
                    }
                    else
                    {
                        plus.gameObject.SetActiveSafe(false);
                    }
                }
             
            }
        }
        else if (m_Type == EType.eNotHave)
        {
            // eNotHave measures the soul items against CreateSoulItemValue.
            m_Bar.fillAmount = ((float)itemNum) / ((float)hero.CreateSoulItemValue);
            m_BarValue.text = itemNum.ToString() + "/" + hero.CreateSoulItemValue.ToString();            
        }
        else if (m_Type == EType.eSummon)
        {
            // eSummon shows a full bar with a localized label.
            m_Bar.fillAmount = 1.0f;
            m_BarValue.text = Localization.Get("UI80083");
        }
        
        // The hint is set now and registered for skill-point updates, and onRefresh repeats the
        // same IsHeroHint check.
        m_Hint.SetActiveType(Singleton<MainPlayer>.Instance.IsHeroHint(m_HeroID));

        m_Hint.Register(UpdateHintType.eSkillPoint);

        m_Hint.onRefresh = () =>
        {
            m_Hint.SetActiveType(Singleton<MainPlayer>.Instance.IsHeroHint(m_HeroID));
        };
    }

    /// <summary>
    /// Turns the click sound on when the card has a UIButtonSoundPlayer and does nothing otherwise.
    /// </summary>
    public void EnableSound()
    {
        var button = gameObject.GetComponent<UIButtonSoundPlayer>();

        if (button != null)
        {
            button.enabled = true;
        }
    }

    /// <summary>
    /// Turns the click sound off the same way.
    /// </summary>
    public void DisableSound()
    {
        var button = gameObject.GetComponent<UIButtonSoundPlayer>();

        if (button != null)
        {
            button.enabled = false;
        }
    }
}
