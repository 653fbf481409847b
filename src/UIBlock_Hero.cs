/*
 * Shows one hero as an icon and a localized name inside the item detail list. The id-and-rank
 * overload reads the name key from the hero table, while the Hero overload uses the object's own
 * Name. Show and Hide switch both parts together.
 */
using UnityEngine;
using Game;
using System;

public class UIBlock_Hero : MonoBehaviour
{
    public UIHeroIcon HeroIcon;
    public UILabel HeroName;
    public void SetHero(int _heroid, int _rank)
    {
        HeroIcon.Init(_heroid, _rank, 0, 0, 0, null, UIHeroIcon.Type.eBlock);
        HeroName.text = Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(_heroid, "HeroNameID"));
        
        // Rank 1 adds no suffix; rank 3 shows the name followed by +2.
        if (_rank > 1)
        {
            HeroName.text += "+" + (_rank - 1).ToString();
        }
    }
    public void SetHero(Hero _hero)
    {
        HeroIcon.Init(_hero, null, UIHeroIcon.Type.eBlock);
        HeroName.text = Localization.Get(_hero.Name);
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
