/*
 * Shows a player's hero with its icon, its name and an experience bar. The id overload looks the
 * hero up on MainPlayer, draws it and stores it. AddExp then only redraws the icon and the bar
 * from that stored hero, so the hero must already hold its new experience.
 */
using UnityEngine;

public class UIBlock_HeroExp : MonoBehaviour
{
    public UIHeroIcon HeroIcon;
    public UILabel HeroName;
    public UISprite ExpAmount;
    private Hero TargetHero;

    public void SetHero(int _heroid, int _rank)
    {
        Hero _hero = Singleton<MainPlayer>.Instance.GetHeroByID(_heroid);
        SetHero(_hero);
        TargetHero = _hero;
    }
    public void SetHero(Hero _hero)
    {
        // When no icon is linked, one is spawned from a prefab and placed 130 units left of the
        // block's center.
        if (HeroIcon == null)
        {
            GameObject o = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Common/HeroIcon") as GameObject);
            if (o != null)
            {
                o.transform.localPosition = new Vector3(-130, 0);
                HeroIcon = o.GetComponent<UIHeroIcon>();
            }
        }
        TargetHero = _hero;
        HeroIcon.Init(_hero, null, UIHeroIcon.Type.eNormal);

        HeroName.text = _hero.Name;
        // Adding 0.0f forces float division: 50 of 200 experience gives a fill of 0.25.
        ExpAmount.fillAmount = (0.0f + _hero.m_iEXP) / _hero.MaxExp;
    }
    public bool AddExp(int _iExp)
    {
        HeroIcon.Init(TargetHero, null, UIHeroIcon.Type.eNormal);
        ExpAmount.fillAmount = (0.0f + TargetHero.m_iEXP) / TargetHero.MaxExp;
        // Always reports true.
        return true;
    }

    public void Show()
    {
        HeroIcon.gameObject.SetActiveSafe(true);
        HeroName.gameObject.SetActiveSafe(true);
    }

    public void Hide()
    {
        HeroIcon.gameObject.SetActiveSafe(false);
        HeroName.gameObject.SetActiveSafe(false);
    }
}
