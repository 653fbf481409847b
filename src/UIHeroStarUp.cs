/*
 * A window comparing a hero just after a star-up with its state one star lower. Init clones the
 * hero and rebuilds the clone at m_iStar - 1. It then shows both icons, the four base stats before
 * and after with each stat's per-star growth in parentheses, and the hero force display for the
 * old power. onFinished runs when the window closes.
 */
using System;
using UnityEngine;

public class UIHeroStarUp : CUIWindow
{
    public UIButton CloseButton;
    public UILoadCommon OldHeroLoad;
    public UILoadCommon NewHeroLoad;
    public UILabel OldStr;
    public UILabel NewStr;
    public UILabel RateStr;
    public UILabel OldInt;
    public UILabel NewInt;
    public UILabel RateInt;
    public UILabel OldAgi;
    public UILabel NewAgi;
    public UILabel RateAgi;
    public UILabel OldVit;
    public UILabel NewVit;
    public UILabel RateVit;

    public void Init(Hero hero, Action onFinished)
    {
        // Working on a copy keeps the real hero unchanged. For a hero at star 4 the copy is
        // rebuilt at star 3, its power recomputed and the current skin copied so both icons look
        // alike.
        Hero oldhero = new Hero(hero);
        oldhero.StarUp(hero.m_iStar - 1);
        oldhero.RefreshPower();
        oldhero.m_iNowskin = hero.SkinID;

        UIHeroIcon oldhi = OldHeroLoad.goUI.GetComponent<UIHeroIcon>();
        oldhi.Init(oldhero, null, UIHeroIcon.Type.eNormal);

        UIHeroIcon newhi = NewHeroLoad.goUI.GetComponent<UIHeroIcon>();
        newhi.Init(hero, null, UIHeroIcon.Type.eNormal);

        OldStr.text = oldhero.OriSTR.ToString();
        NewStr.text = hero.OriSTR.ToString();
        RateStr.text = "(" + hero.m_HeroStarGrow.m_fStrUp.ToString() + ")";
        OldInt.text = oldhero.OriINT.ToString();
        NewInt.text = hero.OriINT.ToString();
        RateInt.text = "(" + hero.m_HeroStarGrow.m_fIntUp.ToString() + ")";
        OldAgi.text = oldhero.OriAGI.ToString();
        NewAgi.text = hero.OriAGI.ToString();
        RateAgi.text = "(" + hero.m_HeroStarGrow.m_fAgiUp.ToString() + ")";
        OldVit.text = oldhero.OriVIT.ToString();
        NewVit.text = hero.OriVIT.ToString();
        RateVit.text = "(" + hero.m_HeroStarGrow.m_fVitUp.ToString() + ")";

        Singleton<CUIManager>.Instance.ShowHeroForce(oldhero.Power, hero.m_iHeroID);
        // onFinished is queued on onClose, so the caller resumes only after this window closes.
        onClose.Add(onFinished);
    }

    public override void Initialize()
    {
        CloseButton.onClick.Add(new EventDelegate(OnClose));

        // The prefab root is expected to carry a UIButton, which closes the window when clicked.
        UIButton mask = GetComponent<UIButton>();
        mask.onClick.Add(new EventDelegate(OnClose));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroStarUp";
    }

    public override bool OnUndo()
    {
        OnClose();

        return true;
    }
}
