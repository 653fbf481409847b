/*
 * Shows a confirmation window that compares a hero's equipped item with a replacement for the same
 * part. The left side lists the current item's raw power, attack, defence and heal. The right side
 * shows the new item's values, coloured and arrowed against the current ones. Confirm sends the
 * equip request, closes the window, then runs the caller's callback. Cancel or undo just closes
 * it.
 */
using UnityEngine;

public class UIHeroItemConfirm : CUIWindow
{
    #region TheItem
    public GameObject NowContent;
    public UILoadCommon NowIconParent;
    UIEquipment NowEquipment;
    public UILabel NowName;
    public UILabel NowPower;
    public UILabel NowATK;
    public UISprite NowATKIcon;
    public UISprite NowATKArrow;
    public UILabel NowDEF;
    public UISprite NowDEFIcon;
    public UISprite NowDEFArrow;
    public UILabel NowHEAL;
    public UISprite NowHEALIcon;
    public UISprite NowHEALArrow;

    public GameObject NewContent;
    public UILoadCommon NewIconParent;
    UIEquipment NewEquipment;
    public UILabel NewName;
    public UILabel NewPower;
    public UILabel NewATK;
    public UISprite NewATKIcon;
    public UISprite NewATKArrow;
    public UILabel NewDEF;
    public UISprite NewDEFIcon;
    public UISprite NewDEFArrow;
    public UILabel NewHEAL;
    public UISprite NewHEALIcon;
    public UISprite NewHEALArrow;

    public UIButton ConfirmButton;
    public UIButton CancelButton;
    #endregion

    public void Init(Hero hero, int part, Item NowItem, Item NewItem, System.Action onFinished)
    {
        // Defaults of zero mean a missing current item makes every new stat compare as an
        // increase.
        int now_atk_value = 0, now_def_value = 0, now_heal_value = 0;
        // 当前装备
        NowEquipment = NowIconParent.goUI.GetComponent<UIEquipment>();
        if (NowItem == null)
        {
            NowContent.SetActiveSafe(false);
        }
        else
        {
            // Icons here are display-only, so no click delegate is given.
            NowEquipment.SetEquipment(NowItem, hero.m_iLevel, null);
            NowName.text = NowItem.Name;
            NowPower.text = NowItem.GetPowerValue(hero.MainItemAttr()).ToString();
            now_atk_value = NowItem.GetATKValue(hero.MainItemAttr());
            NowATK.text = now_atk_value.ToString();
            now_def_value = NowItem.GetDEFValue(hero.MainItemAttr());
            NowDEF.text = now_def_value.ToString();
            now_heal_value = NowItem.GetHEALValue(hero.MainItemAttr());
            NowHEAL.text = now_heal_value.ToString();
        }

        // 新装备
        NewEquipment = NewIconParent.goUI.GetComponent<UIEquipment>();
        if (NewItem == null)
        {
            NewContent.SetActiveSafe(false);
        }
        else
        {
            NewEquipment.SetEquipment(NewItem, hero.m_iLevel, null);
            NewName.text = NewItem.Name;
            NewPower.text = NewItem.GetPowerValue(hero.MainItemAttr()).ToString();
            // Each new stat is judged against the matching current stat captured above.
            _SetAttr(now_atk_value, NewItem.GetATKValue(hero.MainItemAttr()), NewATKIcon, NewATK, NewATKArrow);
            _SetAttr(now_def_value, NewItem.GetDEFValue(hero.MainItemAttr()), NewDEFIcon, NewDEF, NewDEFArrow);
            _SetAttr(now_heal_value, NewItem.GetHEALValue(hero.MainItemAttr()), NewHEALIcon, NewHEAL, NewHEALArrow);
        }

        // 确定、取消
        ConfirmButton.onClick.Add(new EventDelegate(() =>
        {
            // The equip request uses the new item's ID with the hero's power and star. On
            // completion the window closes before onFinished runs.
            Singleton<MainPlayer>.Instance.HeroEquipPart(hero.m_iHeroID, part, NewItem.ID, () =>
            {
                OnClose();
                if (onFinished != null)
                    onFinished();
            }, hero.Power, hero.m_iStar);
        }));
        // Cancel closes the window without calling onFinished.
        CancelButton.onClick.Add(new EventDelegate(OnClose));
    }

    // 设置属性
    void _SetAttr(int now_value, int this_value, UISprite icon, UILabel label, UISprite arrow)
    {
        // Unlike the list row's version, this shows the new item's own value, with colour and
        // arrow giving direction. Current 40 and new 55 show "55" in green with an up arrow; 55
        // and 40 show "40" in red.
        if (this_value > now_value)	// 攻防增加
        {
            label.text = this_value.ToString();
            icon.color = Color.green;
            label.color = Color.green;
            arrow.gameObject.SetActiveSafe(true);
            arrow.spriteName = "ID_frame_12_2a";
        }
        else if (this_value < now_value) // 攻防减少
        {
            label.text = this_value.ToString();
            icon.color = Color.red;
            label.color = Color.red;
            arrow.gameObject.SetActiveSafe(true);
            arrow.spriteName = "ID_frame_12a";
        }
        else
        {
            label.text = this_value.ToString();
            icon.color = Color.white;
            label.color = Color.white;
            arrow.gameObject.SetActiveSafe(false);
        }
    }

    public override void Initialize()
    {

    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroItemConfirm";
    }

    public override bool OnUndo()
    {
        // Back/undo behaves like Cancel and reports the action as handled.
        OnClose();
        return true;
    }
}
