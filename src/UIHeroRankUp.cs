/*
 * Shows a hero's rank-up result by placing the old and new hero side by side. Init fills both
 * icons, frames, names and the HP, MP and power values from the two Hero objects, sets the skill
 * cap tip, and starts the power-change display. The optional completion action is tied to the
 * window's destroy event.
 */
using UnityEngine;


using System;

public class UIHeroRankUp : CUIWindow
{
    public UIButton CloseButton;

    public UITexture OldHeroIcon;
    public UISprite OldFrame;
    public UILabel OldName;

    public UITexture NewHeroIcon;
    public UISprite NewFrame;
    public UILabel NewName;

    public UILabel HPTitle;
    public UILabel HPOldValue;
    public UILabel HPNewValue;

    public UILabel MPTitle;
    public UILabel MPOldValue;
    public UILabel MPNewValue;

    public UILabel PowerTitle;
    public UILabel PowerOldValue;
    public UILabel PowerNewValue;

    public Transform NewValueObj;

    public UILabel SkillTip;

    public void Init(Hero old, Hero h, Action onFinished = null)
    {
        // The icon texture name comes from the hero table row for the skin ID and is loaded from
        // Resources under Texture/Icon.
        string icon = CommonData.Instance.mHeroTable.GetValue<string>(old.SkinID, "HeroDataCardIconName");
        OldHeroIcon.mainTexture = Resources.Load("Texture/Icon/" + icon, typeof(Texture)) as Texture;
        OldFrame.spriteName = Hero.GetHeroStarTextureName(old.m_iStar);
        OldName.text = old.ColorName;

        icon = CommonData.Instance.mHeroTable.GetValue<string>(h.SkinID, "HeroDataCardIconName");
        NewHeroIcon.mainTexture = Resources.Load("Texture/Icon/" + icon, typeof(Texture)) as Texture;
        NewFrame.spriteName = Hero.GetHeroStarTextureName(h.m_iStar);
        NewName.text = h.ColorName;

        HPOldValue.text = old.HP.ToString();
        HPNewValue.text = h.HP.ToString();

        float MPPosX = HPTitle.transform.localPosition.x + HPTitle.width + HPOldValue.width;

        MPOldValue.text = old.MP.ToString();
        MPNewValue.text = h.MP.ToString();

        float PowerPosX = MPTitle.transform.localPosition.x + MPTitle.width + MPOldValue.width;

        PowerOldValue.text = old.Power.ToString();
        PowerNewValue.text = h.Power.ToString();

        float addX = PowerTitle.transform.localPosition.x + PowerTitle.width + PowerOldValue.width;
        
        // The tip replaces %level with the new hero's highest skill level and takes the new hero's
        // colour.
        SkillTip.text = Localization.Get("UI80088").Replace("%level", h.MaxSkillLevel().ToString());
        SkillTip.color = h.Color;

        // The old and new power values are handed to the UI manager for its power-change display.
        Singleton<CUIManager>.Instance.ShowForce(old.Power, h.Power);

        if (onFinished != null)
        {
            // Added to onDestroy so the caller's action runs when the window is destroyed, not
            // when Init returns.
            onDestroy.Add(onFinished);
        }
    }

    public override void Initialize()
    {
        CloseButton.onClick.Add(new EventDelegate(OnClose));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroRankUp";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
