/*
 * Lists the player's active heroes in a two-column scrolling grid, lets the player pick one hero
 * and one of its equipped slots, shows that item's current and next enhancement values, and opens
 * the enhancement-material window for it. Initialize builds and orders the hero list, sizes the
 * wrap content, wires the row callback, buttons and show/close handlers, then selects the first
 * hero. Selection lives in m_iSelectIndex, each entry's m_bSelect flag and EquipmentSlot:
 * SelectHeroIcon sets the first two and resets the slot to -1, and a slot click sets the slot.
 * Each time the window is shown, Refresh re-reads hints and equipment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIEnchance : CUIWindow
{
    /// <summary>
    /// Index into m_HeroList of the selected hero, or -1 for none; SelectHero returns null for any
    /// value outside the list.
    /// </summary>
    private int m_iSelectIndex = -1;
    /// <summary>
    /// Pairs a hero with its selected flag so the flag stays with the hero when grid icons are
    /// reused. CompareTo defers to Hero's own comparison, which sets the order used by
    /// m_HeroList.Sort.
    /// </summary>
    private class HeroIconData : System.IComparable
    {
        public Hero m_Hero;
        public bool m_bSelect = false;

        public int CompareTo(object obj)
        {
            return this.m_Hero.CompareTo(((HeroIconData)obj).m_Hero);
        }
    }
    private List<HeroIconData> m_HeroList = new List<HeroIconData>();
    /// <summary>
    /// Heroes per grid row; GetHeroIconByIndex and the minIndex formula also assume two per row.
    /// </summary>
    private const int column = 2;
    [SerializeField] public UISprite m_TalkSprite;
    [SerializeField] public UILabel m_TalkContent;
    [SerializeField] public UIScrollView m_Scroll;
    [SerializeField] public UIWrapContent m_Wrap;
    [SerializeField] public UIButton CloseButton;
    [SerializeField] public UIButton SelectMaterial;
    [SerializeField] public UILoadCommon[] EquipmentParent;
    [SerializeField] public CUIHint[] EquipmentHints;
    [SerializeField] public UILabel HeroName;
    [SerializeField] public UILabel EquipmentName;
    [SerializeField] public UILabel EquipmentPlus;
    [SerializeField] public UILabel EquipmentRate;
    [SerializeField] public UILabel EquipmentAttr;
    [SerializeField] public GameObject ItemInformation;
    [SerializeField] public UILabel NoSelectLabel;
    Hero SelectHero
    {
        get
        {
            if (m_iSelectIndex >= 0 && m_iSelectIndex < this.m_HeroList.Count)
            {
                return m_HeroList[m_iSelectIndex].m_Hero;
            }
            return null;
        }
    }
    /// <summary>
    /// Non-null only when a hero is selected and EquipmentSlot is a valid index into that hero's
    /// m_listParts, so it stays null until a slot has been clicked.
    /// </summary>
    Item SelectItem
    {
        get
        {
            Hero cHero = this.SelectHero;
            if (cHero != null && this.EquipmentSlot >= 0 && this.EquipmentSlot < cHero.m_listParts.Count)
            {
                return cHero.GetPart(this.EquipmentSlot);
            }
            return null;
        }
    }

    //强化选中的英雄装备
    List<UIEquipment> Equipments = new List<UIEquipment>();
    int EquipmentSlot = -1;//选择强化的装备槽，当前只能选择一个英雄，所以就不区分了
    /// <summary>
    /// Mirrors whether SelectMaterial's collider is enabled. Initialize seeds it from the collider
    /// so that the change check in ActiveSelectButton starts in step with the button.
    /// </summary>
    bool ActiveButton = true;
    public override void Initialize()
    {

        ActiveButton = SelectMaterial.GetComponent<BoxCollider>().enabled;
        ItemInformation.SetActiveSafe(false);
        NoSelectLabel.gameObject.SetActiveSafe(true);

        //填充英雄数据
        foreach (var it in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
        {
            HeroIconData tmpData = new HeroIconData();
            tmpData.m_Hero = it;
            tmpData.m_bSelect = false;
            m_HeroList.Add(tmpData);
        }
        this.m_HeroList.Sort();

        // The guide returns hero IDs as strings, so they are matched against m_iHeroID.ToString().
        List<string> ss = Singleton<NewGuide>.Instance.GetTypeTargetValue("Hero", "UIEnchance");

        if (ss.Count > 0)
        {
            // Gathers guide heroes in the guide's order; IDs with no matching hero are skipped.
            List<HeroIconData> int_HeroList = new List<HeroIconData>();
            for (int i = 0, length = ss.Count; i < length; i++)
            {
                for (int j = 0, length1 = this.m_HeroList.Count; j < length1; j++)
                {
                    if (this.m_HeroList[j].m_Hero.m_iHeroID.ToString() == ss[i])
                    {
                        int_HeroList.Add(this.m_HeroList[j]);
                        break;
                    }
                }
            }
            // Walking backwards and inserting at 0 keeps the guide order at the front. For ss =
            // ["7","3"]: gathered [h7,h3]; h3 goes to 0, then h7 goes to 0, giving [h7,h3,...]. A
            // repeated ID is removed and reinserted, so it still appears once.
            for (int i = int_HeroList.Count - 1; i >= 0; i--)
            {
                if (this.m_HeroList.Remove(int_HeroList[i]))
                {
                    this.m_HeroList.Insert(0, int_HeroList[i]);
                }
            }
        }

        m_Wrap.maxIndex = 0;
        // Rows take indices 0 down to a negative bound, and the row count is the hero count
        // divided by two, rounded up. With 5 heroes that is 2+1-1 = 2, so minIndex is -2 and the
        // rows are 0, -1 and -2.
        m_Wrap.minIndex = -(m_HeroList.Count / 2 + (m_HeroList.Count % 2 > 0 ? 1 : 0) - 1);
        //重置滚动中心位置
        m_Scroll.ResetPosition();
        //滑动到刚好可以显示的范围时关闭滚动
        m_Scroll.enabled = m_HeroList.Count > (m_Wrap.transform.childCount - 2) * 2;
        // index is the row's non-positive data index, and each row has children named "0" and "1".
        // The list position is |index|*2 + column; row -3, column 1 gives 7. Positions past the
        // end of the list are hidden.
        m_Wrap.onInitializeItem = (grid, wrapindex, index) =>
        {
            for (int i = 0; i < column; ++i)
            {
                Transform trans = grid.transform.Find(i.ToString());
                if (trans != null)
                {
                    UIHeroIcon icon = trans.GetComponentInChildren<UIHeroIcon>();
                    icon.ClearEvent();
                    if (icon != null)
                    {
                        int tmp = Mathf.Abs(index) * 2 + i;
                        if (tmp < this.m_HeroList.Count)
                        {
                            this.SetHeroIcon(tmp, icon);
                        }
                        else
                        {
                            icon.SetType(UIHeroIcon.Type.eHide);
                        }
                    }
                }
            }
        };
        // The callback must already be set here so that Init fills the first visible rows.
        m_Wrap.Init();

        for (int i = 0; i < EquipmentParent.Length; i++)
        {
            // Equipments[i] must line up with slot i of a hero's m_listParts; every slot loop
            // relies on this and on each hero having at least this many parts.
            Equipments.Add(EquipmentParent[i].GetComponentInChildren<UIEquipment>());
        }

        CloseButton.onClick.Add(new EventDelegate(OnClose));
        // Acts only while the button is active and the selected slot holds an item. This window
        // hides before UIEnchanceAdd opens, which receives the hero and slot.
        SelectMaterial.onClick.Add(new EventDelegate(() =>
        {
            if (ActiveButton)
            {
                Item tempItem = this.SelectItem;
                if (tempItem != null)
                {
                    Hide();
                    UIEnchanceAdd add = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIEnchanceAdd", ShowWindowParam.AddToBack, null).GetComponent<UIEnchanceAdd>();
                    if (add != null)
                    {
                        add.Init(SelectHero, EquipmentSlot);
                    }
                }
            }
        }));
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            // Gives the scroll panel a depth one higher than this window's panel.
            m_Scroll.GetComponent<UIPanel>().depth = panel.depth + 1;
        }
        // No icon is passed, so it is looked up by path; if none is found, for example with an
        // empty list, nothing is selected.
        SelectHeroIcon(0);
        Talk("UI42001");//选中强化对象
        // Runs on every show, so hint markers and equipment values are re-read from current player
        // data.
        onShow.Add(() =>
        {
            Refresh();
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eEnchance);
        });

        //当界面关闭时清除选中的数据
        onClose.Add(() =>
        {
            CommonData.Instance.mEnchance.Clear();
        });
    }

    /// <summary>
    /// Restarts both fade tweens from their start and sets the text from a localization key, so
    /// each call replays the fade-in.
    /// </summary>
    private void Talk(string content)
    {
        //播放动画
        TweenAlpha talk1Alpha = m_TalkSprite.gameObject.GetComponent<TweenAlpha>();
        talk1Alpha.enabled = true;
        talk1Alpha.ResetToBeginning();
        talk1Alpha.PlayForward();
        //赋值内容
        m_TalkContent.text = Localization.Get(content);

        TweenAlpha talk2Alpha = m_TalkContent.gameObject.GetComponent<TweenAlpha>();
        talk2Alpha.enabled = true;
        talk2Alpha.ResetToBeginning();
        talk2Alpha.PlayForward();
    }

    UIHeroIcon GetHeroIconByIndex(int index)
    {
        // Builds the child path "row/column", with the row named by the negated row number. Hero 5
        // gives "-2/1". The result is null when no child has that path.
        Transform trans = this.m_Wrap.transform.Find((-(index / 2)).ToString() + "/" + (index % 2).ToString());
        if (trans != null)
        {
            return trans.GetComponentInChildren<UIHeroIcon>();//拿到的iconUI
        }
        return null;
    }

    /// <summary>
    /// Updates the hint of every icon now under the grid, using the main card ID looked up from
    /// each icon's hero ID, then refreshes the equipment panel.
    /// </summary>
    public void Refresh()
    {
        var Icons = this.m_Wrap.transform.GetComponentsInChildren<UIHeroIcon>();
        foreach (var icon in Icons)
        {
            if (icon.m_Hint != null)
            {
                int cardMainId = CommonData.Instance.mHeroTable.GetValue<int>(icon.m_iHeroID, "HeroDataMainID", 0);
                icon.m_Hint.SetActiveType(Singleton<MainPlayer>.Instance.IsEnchanceHint(cardMainId));
            }
        }
        //刷新装备
        RefreshEquipment();
    }

    /// <summary>
    /// Binds list entry index to a reused icon: hint state, guide button registration, and a click
    /// callback. The icon type comes from m_bSelect, so the selected look follows the hero across
    /// reuse.
    /// </summary>
    private void SetHeroIcon(int index, UIHeroIcon hero_icon)
    {
        //推送
        if (hero_icon.m_Hint != null)
        {
            int cardMainId = CommonData.Instance.mHeroTable.GetValue<int>(m_HeroList[index].m_Hero.m_iHeroID, "HeroDataMainID", 0);
            hero_icon.m_Hint.SetActiveType(Singleton<MainPlayer>.Instance.IsEnchanceHint(cardMainId));
        }
        Hero hero = this.m_HeroList[index].m_Hero;
        NewGuideButton.AddNewGuideButton(hero_icon.m_Button.gameObject, "Hero", "UIEnchance", hero.m_iHeroID.ToString());

        hero_icon.Init(hero, () =>
        {
            // Only icons in the normal state react, so clicking the already selected hero does
            // nothing.
            if (hero_icon.m_Type == UIHeroIcon.Type.eNormal)
            {
                this.SelectHeroIcon(index, hero_icon);

                Talk("UI42002");//选中装备//
            }
        }, this.m_HeroList[index].m_bSelect ? UIHeroIcon.Type.eSelect : UIHeroIcon.Type.eNormal);
    }

    //选择英雄头像
    private void SelectHeroIcon(int index, UIHeroIcon hero_icon = null)
    {
        if (hero_icon == null)
        {
            hero_icon = GetHeroIconByIndex(index);
        }
        if (hero_icon != null)
        {
            // The previous icon may no longer be found by its path, but its flag is cleared anyway
            // so the list holds at most one selected entry.
            if (m_iSelectIndex != -1)
            {
                UIHeroIcon prev_hero_icon = GetHeroIconByIndex(m_iSelectIndex);
                if (prev_hero_icon != null)
                {
                    if (prev_hero_icon.m_Type == UIHeroIcon.Type.eSelect)
                        prev_hero_icon.SetType(UIHeroIcon.Type.eNormal);
                }
                m_HeroList[m_iSelectIndex].m_bSelect = false;
            }
            // Switching to a different hero disables the material button and hides the item
            // details. The first call, from -1 to 0, also takes this branch.
            if (m_iSelectIndex != index)
            {
                ActiveSelectButton(false);
                ItemInformation.SetActiveSafe(false);
                NoSelectLabel.gameObject.SetActiveSafe(true);
            }
            m_HeroList[index].m_bSelect = true;
            m_iSelectIndex = index;
            hero_icon.SetType(UIHeroIcon.Type.eSelect);
            for (int i = 0; i < Equipments.Count; i++)
            {
                SetEquipmentIcon(i, m_HeroList[index].m_Hero);
            }
            // Clearing the slot makes SelectItem null until a slot on the new hero is clicked.
            EquipmentSlot = -1;
            //更新英雄名字
            HeroName.text = m_HeroList[index].m_Hero.ColorName;
        }
    }



    //展示选中的装备状态
    private void ShowSelectEquipment(int index)
    {
        // Marks the chosen slot as selected, other equipped slots as normal and empty slots as
        // empty. It assumes a hero is selected.
        var SeleHero = SelectHero;
        for (int i = 0; i < Equipments.Count; i++)
        {
            if (SeleHero.m_listParts[i].IsEquiped())
            {
                if (i == index)
                {
                    Equipments[i].SetType(UIEquipment.EType.eSelect);
                }
                else
                {
                    Equipments[i].SetType(UIEquipment.EType.eNormal);
                }
            }
            else
            {
                Equipments[i].SetType(UIEquipment.EType.eEmpty);
            }
        }
    }


    private void SetEquipmentIcon(int index, Hero hero)
    {
        bool isEquiped = hero.m_listParts[index].IsEquiped();
        Item item = hero.m_listParts[index].GetItem();
        NewGuideButton.AddNewGuideButton(Equipments[index].gameObject, "Equipment", "UIEnchance", index.ToString());
        // The handler checks IsEquiped at click time and shows the item read from the player's
        // hero with this ID. The max-level message uses the item captured when this slot was
        // bound.
        Equipments[index].SetEquipment(item, hero.m_iLevel, new EventDelegate(() =>
        {
            string talk = "";
            if (hero.m_listParts[index].IsEquiped())
            {
                EquipmentSlot = index;
                ShowSelectEquipment(EquipmentSlot);
                ShowEquipment(Singleton<MainPlayer>.Instance.GetHeroByID(hero.m_iHeroID).m_listParts[index].GetItem());//拿到的当前状态

                if (item.IsMaxEnchanceLevel())
                {
                    talk = "UI42004";//这个装备达到最强化等级
                }
                else
                {
                    talk = "UI42003";//要强化这件装备？
                }
            }
            else
            {
                talk = "UI42005";//请选择要强化的装备//

            }
            Talk(talk);
        }));
        EquipmentHint(index, hero);
        if (isEquiped)
        {
            Equipments[index].SetType(UIEquipment.EType.eNormal);
        }
        else
        {
            Equipments[index].SetType(UIEquipment.EType.eEmpty);
        }
    }

    private void RefreshEquipment()
    {
        if (SelectHero != null)
        {
            // The hero is fetched by ID from the player, so slot items come from that object's
            // current parts rather than from the list entry.
            Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(SelectHero.m_iHeroID);
            for (int i = 0; i < Equipments.Count; i++)
            {
                Equipments[i].RefreshEquipment(hero.m_listParts[i].GetItem());
                EquipmentHint(i, hero);

                // Only the selected slot's details are redrawn; with EquipmentSlot at -1 no slot
                // matches and the details panel is left as it is.
                if (i == EquipmentSlot)
                {
                    ShowEquipment(hero.m_listParts[EquipmentSlot].GetItem());//选择了当前的装备以后
                }
            }
        }
    }

    private void EquipmentHint(int index, Hero hero)
    {
        EquipmentHints[index].SetActiveType(Singleton<MainPlayer>.Instance.IsEnchanceHint(hero, index));
    }

    /// <summary>
    /// Shows the current enhancement plus, followed by "→" and the next level's plus below max. It
    /// shows full attributes at max and plus attributes otherwise. The rate reads the "attr" column
    /// of mEnchance for the current level and, below max, for the next, for example level 3 shows
    /// "+attr(3)%→+attr(4)%".
    /// </summary>
    private void ShowEquipment(Item item)
    {

        ItemInformation.SetActiveSafe(true);
        NoSelectLabel.gameObject.SetActiveSafe(false);
        EquipmentName.text = item.ColorName;
        EquipmentPlus.text = item.GetEnchancePlusString(false);

        if (!item.IsMaxEnchanceLevel())
        {
            EquipmentPlus.text += "→" + item.GetEnchancePlusString(item.EnchanceLevel + 1, false);
        }
        if (item.IsMaxEnchanceLevel())
        {
            EquipmentAttr.text = item.AttrString("[ffdfad]", "[ff8328]", "[5DFF00]", true);
        }
        else
        {
            EquipmentAttr.text = item.PlusAttrString("[ffdfad]", "[ff8328]", "[5DFF00]", true);
        }

        string rateStr = item.GetEnchanceColor() + "+" + CommonData.Instance.mEnchance.GetValue<string>(item.EnchanceLevel, "attr", "0") + "%";
        if (!item.IsMaxEnchanceLevel())
        {
            rateStr += "→";
            rateStr += "+" + CommonData.Instance.mEnchance.GetValue<string>(item.EnchanceLevel + 1, "attr", null) + "%";
        }
        EquipmentRate.text = rateStr;
        // The material button is enabled only while the item can still be enhanced.
        if (item.EnchanceLevel < item.MaxEnchanceLevel())
        {
            ActiveSelectButton(true);
        }
        else
        {
            ActiveSelectButton(false);
        }
    }

    /// <summary>
    /// Does nothing unless the state changes; otherwise it swaps the sprite, toggles the collider
    /// and resets the button color state to Normal.
    /// </summary>
    private void ActiveSelectButton(bool active)
    {
        if (ActiveButton != active)
        {
            ActiveButton = active;
            SelectMaterial.normalSprite = ActiveButton ? "ID_button_p01" : "ID_button_p03a";
            SelectMaterial.GetComponent<BoxCollider>().enabled = ActiveButton;
            SelectMaterial.state = UIButtonColor.State.Normal;
        }
    }


    public override string GetPath()
    {
        return "UILocal/Prefabs/UIEnchance";
    }

    /// <summary>
    /// Undo closes the window and returns true.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
