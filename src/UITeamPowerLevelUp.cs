/*
 * A popup that compares team power bonuses at the previous level and at the new level. Power for
 * both levels is computed from the attribute dictionaries, and the label counts from the old value
 * to the new one after half a second. The button closes the popup and then runs the caller's
 * callback.
 */
using UnityEngine;
using System;

public class UITeamPowerLevelUp : CUIWindow
{
    public UINumberAnimation m_PowerAnimation;

    public UILabel m_AddPower;
    public UILabel m_OldLevel;
    public UILabel m_OldStr;
    public UILabel m_OldAgi;
    public UILabel m_OldInt;
    public UILabel m_OldVit;

    public UILabel m_NewLevel;
    public UILabel m_NewStr;
    public UILabel m_NewAgi;
    public UILabel m_NewInt;
    public UILabel m_NewVit;

    public UILabel m_Tip;

    public UIButton m_Button;

    int m_iOldPower;
    int m_iNewPower;

    public void Init(int newlevel, Action onFinished)
    {
        // Both levels use the same fixed Str main attribute, so the two power values can be
        // compared.
        HeroData.EMainAttr mainAttr = HeroData.EMainAttr.Str;
        ItemAttribute EValueType = ItemAttribute.Str;

        var dict = Hero.GetTeamPowerAttr(newlevel - 1);
        m_iOldPower = (int)Hero.GetPowerByDict(Hero.GetFixedAttrForPower(mainAttr, dict), EValueType);
        m_OldLevel.text = Localization.Get("UI80105").Replace("%level", (newlevel - 1).ToString());

        // An attribute missing from the dictionary is shown as +0.
        m_OldStr.text = "[ffff00]" + Localization.Get("UI2001") + "[-]" + "+" + (dict.ContainsKey(ItemAttribute.Str) ? dict[ItemAttribute.Str] : 0);
        m_OldAgi.text = "[ffff00]" + Localization.Get("UI2002") + "[-]" + "+" + (dict.ContainsKey(ItemAttribute.Dex) ? dict[ItemAttribute.Dex] : 0);
        m_OldInt.text = "[ffff00]" + Localization.Get("UI2003") + "[-]" + "+" + (dict.ContainsKey(ItemAttribute.Int) ? dict[ItemAttribute.Int] : 0);
        m_OldVit.text = "[ffff00]" + Localization.Get("UI2004") + "[-]" + "+" + (dict.ContainsKey(ItemAttribute.Vit) ? dict[ItemAttribute.Vit] : 0);

        var dict1 = Hero.GetTeamPowerAttr(newlevel);
        m_iNewPower = (int)Hero.GetPowerByDict(Hero.GetFixedAttrForPower(mainAttr, dict1), EValueType);
        m_NewLevel.text = Localization.Get("UI80105").Replace("%level", newlevel.ToString());
        // New values are tinted green, while old values return to the default colour after the
        // name.
        m_NewStr.text = "[ffff00]" + Localization.Get("UI2001") + "[00ff00]" + "+" + (dict1.ContainsKey(ItemAttribute.Str) ? dict1[ItemAttribute.Str] : 0);
        m_NewAgi.text = "[ffff00]" + Localization.Get("UI2002") + "[00ff00]" + "+" + (dict1.ContainsKey(ItemAttribute.Dex) ? dict1[ItemAttribute.Dex] : 0);
        m_NewInt.text = "[ffff00]" + Localization.Get("UI2003") + "[00ff00]" + "+" + (dict1.ContainsKey(ItemAttribute.Int) ? dict1[ItemAttribute.Int] : 0);
        m_NewVit.text = "[ffff00]" + Localization.Get("UI2004") + "[00ff00]" + "+" + (dict1.ContainsKey(ItemAttribute.Vit) ? dict1[ItemAttribute.Vit] : 0);

        m_Tip.text = Localization.Get("UI80106");

        m_AddPower.text = m_iOldPower.ToString();

        // Invoked by name after 0.5 seconds, so renaming PlayNumber breaks the animation.
        Invoke("PlayNumber", 0.5f);
        m_Button.onClick.Add(new EventDelegate(() =>
        {

            OnClose();

            if (onFinished != null)
            {
                // The callback runs after the window has closed; a null callback is skipped.
                onFinished();
            }
        }
        ));
    }

    void PlayNumber()
    {
        m_PowerAnimation.Play(m_iOldPower, m_iNewPower, 0.5f);
    }

    public override void Initialize()
    {

    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UITeamPowerLevelUp";
    }

    public override bool OnUndo()
    {
        OnClose();

        return true;
    }
}
