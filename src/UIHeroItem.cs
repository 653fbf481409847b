/*
 * Drives one row of a hero equipment list, showing a candidate item for one equipment part against
 * the hero's current item there. Init picks a layout from the row state. Recommend shows the
 * candidate's raw attack, defence and heal and opens an item detail window. Equiped shows an
 * equipped label. Normal shows differences from the current item and either binds equip or replace
 * or shows the required level. _SetPower and _SetAttr turn pairs of values into text, green or red
 * colour and an up or down arrow. Click delegates are kept in fields so a repeated Init on the
 * same row removes the previous ones before adding new ones.
 */
using UnityEngine;

public class UIHeroItem : MonoBehaviour
{
    public enum State
    {
        Normal,
        Recommend,
        Equiped,
    }
    State m_State;
    /// <summary>
    /// Enchant level applied to the displayed copy and, on replace, to both items before the
    /// confirm window opens.
    /// </summary>
    int EnchanceLevel;
    #region TheItem

    public GameObject ItemContent;
    public UILoadCommon ItemIconParent;
    UIEquipment ItemIcon;

    public UILabel ItemName;
    public UILabel ItemPower;
    public UISprite ItemPowerArrow;
    public UISprite ItemATKIcon;
    public UILabel ItemATK;
    public UISprite ItemATKArrow;
    public UISprite ItemDEFIcon;
    public UILabel ItemDEF;
    public UISprite ItemDEFArrow;
    public UISprite ItemHEALIcon;
    public UILabel ItemHEAL;
    public UISprite ItemHEALArrow;

    public UIButton EquipButton;
    public UILabel ButtonText;
    public UILabel Equiped;
    public UILabel[] EquipLevelLower;

    public UILabel RecommandLabel;

    public CUIHint Hint;

    /// <summary>
    /// Last delegates added to the equip and row buttons, kept so the next Init can remove them.
    /// </summary>
    EventDelegate OnEquip;
    EventDelegate OnRowClick;
    #endregion

    // 设置
    public void Init(Hero hero, Item now, Item item, int part, int level, State state, System.Action<Item> onClick, System.Action onFinished)
    {
        m_State = state;
        EnchanceLevel = level;
        // The icon is fetched before the null check, so it is set even when the row is then
        // hidden.
        ItemIcon = ItemIconParent.goUI.GetComponent<UIEquipment>();

        // A null item hides the content and returns before any button delegate is replaced.
        if (item == null)
        {
            ItemContent.SetActiveSafe(false);
            return;
        }

        // A one-count copy carries the enchant level, so SetEnchance here leaves the caller's item
        // untouched.
        Item thisItem = new Item(item.ID, 1);
        thisItem.SetEnchance(EnchanceLevel);

        ItemContent.SetActiveSafe(true);

        // One delegate serves both the icon click and the whole-row button click.
        EventDelegate click = new EventDelegate(() =>
        {
            if (onClick != null)
                onClick(thisItem);
        });

        ItemIcon.SetEquipment(thisItem, hero.m_iLevel, click);
        UIButton btn = GetComponent<UIButton>();
        if (OnRowClick != null)
            btn.onClick.Remove(OnRowClick);
        OnRowClick = click;
        btn.onClick.Add(click);
        // 物品名
        ItemName.text = thisItem.ColorName;

        if (m_State == State.Recommend)    // 推荐装备
        {
            // 计算攻防
            var map = thisItem.GetAttrMinorMax(0);
            // Each of ATK, DEF and HEAL is computed from the GetAttrMinorMax(0) map and the hero's
            // MainItemAttr, then truncated to int for display.
            float atk = Item.CalculatePowerByKey(map, hero.MainItemAttr(), "ATK");
            float def = Item.CalculatePowerByKey(map, hero.MainItemAttr(), "DEF");
            float heal = Item.CalculatePowerByKey(map, hero.MainItemAttr(), "HEAL");
            ItemATK.text = ((int)atk).ToString();
            ItemDEF.text = ((int)def).ToString();
            ItemHEAL.text = ((int)heal).ToString();
            ItemATK.color = Color.white;
            ItemDEF.color = Color.white;
            ItemHEAL.color = Color.white;

            // 物品威力
            _SetPower(now != null ? now.GetPowerValue(hero.MainItemAttr()) : 0, 0, (int)(atk + def + heal), 0);

            // 按钮文字
            EquipButton.normalSprite = "ID_button_p03b";
            ButtonText.text = Localization.Get("UI50010");

            // 刷新攻防图标
            ItemATKIcon.gameObject.SetActiveSafe(false);
            ItemDEFIcon.gameObject.SetActiveSafe(false);
            ItemHEALIcon.gameObject.SetActiveSafe(false);
        }
        else
        {
            if (now != null)
            {
                // The comparison passes enchant level 0 to both items, independent of
                // EnchanceLevel.
                int enLevel = 0;
                // 物品威力
                _SetPower(now.GetPowerValue(hero.MainItemAttr(), enLevel), now.GetEnchancePower(hero.MainItemAttr(), enLevel),
                    thisItem.GetPowerValue(hero.MainItemAttr(), enLevel), thisItem.GetEnchancePower(hero.MainItemAttr(), enLevel));
                // 刷新攻防图标
                _SetAttr(now.GetATKValue(hero.MainItemAttr(), enLevel), thisItem.GetATKValue(hero.MainItemAttr(), enLevel), ItemATKIcon, ItemATK, ItemATKArrow);
                _SetAttr(now.GetDEFValue(hero.MainItemAttr(), enLevel), thisItem.GetDEFValue(hero.MainItemAttr(), enLevel), ItemDEFIcon, ItemDEF, ItemDEFArrow);
                _SetAttr(now.GetHEALValue(hero.MainItemAttr(), enLevel), thisItem.GetHEALValue(hero.MainItemAttr(), enLevel), ItemHEALIcon, ItemHEAL, ItemHEALArrow);
            }
            else
            {
                // With an empty slot everything is compared against zero, so any positive stat
                // shows green with its full value as the difference.
                _SetPower(0, 0, thisItem.GetPowerValue(hero.MainItemAttr()), 0);
                _SetAttr(0, thisItem.GetATKValue(hero.MainItemAttr()), ItemATKIcon, ItemATK, ItemATKArrow);
                _SetAttr(0, thisItem.GetDEFValue(hero.MainItemAttr()), ItemDEFIcon, ItemDEF, ItemDEFArrow);
                _SetAttr(0, thisItem.GetHEALValue(hero.MainItemAttr()), ItemHEALIcon, ItemHEAL, ItemHEALArrow);
            }


            // 设置提醒
            int power = 0;
            if (now != null)
                power = now.GetPowerValue(hero.MainItemAttr());
            // The hint shows only when the hero meets the item's use level and the candidate's
            // power is strictly higher than the current item's, or than 0 if the slot is empty.
            Hint.SetActiveType(hero.m_iLevel >= thisItem.UseLevel && thisItem.GetPowerValue(hero.MainItemAttr()) > power);

            // 按钮文字
            EquipButton.normalSprite = "ID_button_p01";
            ButtonText.text = Localization.Get("UI50019");

            // 刷新攻防图标
            ItemATKIcon.gameObject.SetActiveSafe(true);
            ItemDEFIcon.gameObject.SetActiveSafe(true);
            ItemHEALIcon.gameObject.SetActiveSafe(true);
        }

        // Button layout: Recommend opens details, Equiped shows a label, an usable item gets
        // equip/replace, otherwise the required level is shown.
        if (state == State.Recommend)    // 推荐装备
        {
            EquipButton.gameObject.SetActiveSafe(true);
            Equiped.gameObject.SetActiveSafe(false);
            foreach (var label in EquipLevelLower)
                label.gameObject.SetActiveSafe(false);
            if (OnEquip != null)
                EquipButton.onClick.Remove(OnEquip);
            OnEquip = new EventDelegate(() =>
            {
                GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnDetail", true);
                if (window != null)
                {
                    UIItemOnDetail detail = window.GetComponent<UIItemOnDetail>();
                    detail.SetMainItem(thisItem);
                }
            });
            EquipButton.onClick.Add(OnEquip);
        }
        else if (state == State.Equiped)  // 已装备
        {
            EquipButton.gameObject.SetActiveSafe(false);
            Equiped.gameObject.SetActiveSafe(true);
            foreach (var label in EquipLevelLower)
                label.gameObject.SetActiveSafe(false);
        }
        else if (hero.m_iLevel >= thisItem.UseLevel)  // 未装备  绑定按钮事件
        {
            // Registers the equip button as a new-guide step keyed "HeroItem" and the item ID; it
            // shares the row hint and is skipped once a direct equip finishes.
            var newguide = NewGuideButton.AddNewGuideButton(EquipButton.gameObject, "HeroItem", "", thisItem.ID);
            newguide.SetHint(Hint);
            EquipButton.gameObject.SetActiveSafe(true);
            if (OnEquip != null)
                EquipButton.onClick.Remove(OnEquip);
            OnEquip = new EventDelegate(() =>
            {
                // An empty slot is equipped at once with the hero's power and star as extra
                // arguments. An occupied slot opens the comparison window instead.
                if (now == null)
                    Singleton<MainPlayer>.Instance.HeroEquipPart(hero.m_iHeroID, part, thisItem.ID, () =>
                    {
                        newguide.Skip();
                        if (onFinished != null)
                            onFinished();
                    }, hero.Power, hero.m_iStar);
                else // 替换 显示装备对比
                {
                    var window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroItemConfirm");
                    if (window != null)
                    {
                        UIHeroItemConfirm confirm = window.GetComponent<UIHeroItemConfirm>();
                        // This sets enchant level on the caller's current item too, so both sides
                        // of the confirm window carry the same level.
                        now.SetEnchance(EnchanceLevel);
                        thisItem.SetEnchance(EnchanceLevel);
                        confirm.Init(hero, part, now, thisItem, onFinished);
                    }
                }
            });
            EquipButton.onClick.Add(OnEquip);
            Equiped.gameObject.SetActiveSafe(false);
            foreach (var label in EquipLevelLower)
                label.gameObject.SetActiveSafe(false);
        }
        else // 未达到使用等级
        {
            EquipButton.gameObject.SetActiveSafe(false);
            Equiped.gameObject.SetActiveSafe(false);
            // Each label reads the UI80017 text followed by the item's use level.
            foreach (var label in EquipLevelLower)
            {
                label.gameObject.SetActiveSafe(true);
                label.text = Localization.Get("UI80017") + thisItem.UseLevel.ToString();
            }
        }
    }
    // 设置威力值
    void _SetPower(int now_power, int now_en_power, int power, int en_power)
    {
        // The colour is decided on totals including enchant, while the text shows base power plus
        // "+enchant" only when enchant is positive. Example: current 250+0 against 200+30 gives
        // 230 < 250, so red with a down arrow and text ending "200+30".
        int now = now_power + now_en_power;
        int value = power + en_power;
        // 物品威力值
        ItemPower.text = Localization.Get("UI80032") + power.ToString();
        if (en_power > 0)
            ItemPower.text += "+" + en_power.ToString();
        if (now == value) // 值相等
        {
            ItemPower.color = Color.white;
            ItemPowerArrow.gameObject.SetActiveSafe(false);
        }
        else
        {
            ItemPowerArrow.gameObject.SetActiveSafe(true);
            // The arrow is moved to the right edge of the power label using its current width.
            ItemPowerArrow.transform.localPosition = new Vector3(
                                ItemPower.transform.localPosition.x + ItemPower.width,
                                ItemPowerArrow.transform.localPosition.y,
                                ItemPowerArrow.transform.localPosition.z);
            if (now > value)	// 攻防减少
            {
                ItemPower.color = Color.red;
                ItemPowerArrow.spriteName = "ID_frame_12a";
            }
            else				// 攻防增加
            {
                ItemPower.color = Color.green;
                ItemPowerArrow.spriteName = "ID_frame_12_2a";
            }
        }
    }
    // 设置属性
    void _SetAttr(float now_value, float this_value, UISprite icon, UILabel label, UISprite arrow)
    {
        // The label shows the absolute difference, not the value itself: current 40 and candidate
        // 55 show "15" in green; equal values show "0" in white with the arrow hidden.
        if (this_value > now_value)	// 攻防增加
        {
            label.text = (this_value - now_value).ToString();
            icon.color = Color.green;
            label.color = Color.green;
            arrow.gameObject.SetActiveSafe(true);
            arrow.spriteName = "ID_frame_12_2a";
        }
        else if (this_value < now_value) // 攻防减少
        {
            label.text = (now_value - this_value).ToString();
            icon.color = Color.red;
            label.color = Color.red;
            arrow.gameObject.SetActiveSafe(true);
            arrow.spriteName = "ID_frame_12a";
        }
        else
        {
            label.text = "0";
            icon.color = Color.white;
            label.color = Color.white;
            arrow.gameObject.SetActiveSafe(false);
        }
    }

}
