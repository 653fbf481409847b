using System;
using System.Collections.Generic;

/// <summary>
/// The heroes the player owns, by hero ID (MainPlayer.Heros).
/// </summary>
public class HeroManager
{
    private Dictionary<int, Hero> m_Heros = new Dictionary<int, Hero>();

    public void Clear()
    {
        m_Heros.Clear();
    }

    /// <summary>
    /// Adds the hero, or replaces the one of the same ID.
    /// </summary>
    public void AddHero(Hero hero)
    {
        m_Heros[hero.m_iHeroID] = hero;
    }

    /// <summary>
    /// The owned hero of the ID, or null.
    /// </summary>
    public Hero GetHero(int heroID)
    {
        Hero hero;
        m_Heros.TryGetValue(heroID, out hero);
        return hero;
    }

    public int GetHeroAmount()
    {
        return m_Heros.Count;
    }

    public List<Hero> GetHeroLists()
    {
        return new List<Hero>(m_Heros.Values);
    }

    public List<int> GetHeroIDLists()
    {
        return new List<int>(m_Heros.Keys);
    }

    /// <summary>
    /// The owned heroes that are main heroes, not alternate forms of another one.
    /// </summary>
    public List<Hero> GetActiveHeroLists()
    {
        List<Hero> list = new List<Hero>();
        foreach (Hero hero in m_Heros.Values)
        {
            if (hero.m_iHeroID == hero.m_HeroData.m_iDataMainID)
            {
                list.Add(hero);
            }
        }
        return list;
    }

    /// <summary>
    /// Asks the server to raise the hero to the rank, then calls onFinished.
    /// </summary>
    public void HeroRankUp(int heroID, int rank, Action onFinished)
    {
        Dictionary<string, object> post = new Dictionary<string, object> { { "id", heroID }, { "rank", rank } };
        CUIWebService.RequestWithConnectUI("hero/rankup", MiniJSON.Json.Serialize(post), false, true, result =>
        {
            // The worn equipment goes into the new rank; its slots start empty with the rank's items.
            Hero hero = GetHero(heroID);
            hero.m_iRank = rank;
            hero.m_HeroEquipment = new HeroEquipment(heroID, rank);
            foreach (Hero.Equipment equipment in hero.m_listEquipment)
            {
                equipment.m_bEquip = false;
                equipment.m_iLevel = 0;
                equipment.m_iExp = 0;
            }
            Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eHeroAttr);
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }
}
