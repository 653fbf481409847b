using System;
using System.Collections.Generic;

/// <summary>
/// Formation PVP state (MainPlayer.FormationPVPInfor): the score and group, the three lineups by
/// slot 1-3, the formation attribute bonus and the gift chests won.
/// </summary>
public class FormationPVPManager
{
    public int Score;
    public int Group;
    public bool IsHint;
    public Dictionary<ItemAttribute, int> adddict = new Dictionary<ItemAttribute, int>();

    private Dictionary<int, FormationPVPHero> m_HeroList = new Dictionary<int, FormationPVPHero>();
    private Dictionary<int, FormationGift> m_GiftList = new Dictionary<int, FormationGift>();

    public Dictionary<int, FormationPVPHero> GetHeroList()
    {
        return m_HeroList;
    }

    /// <summary>
    /// The lineup of the slot, or null when the slot is empty.
    /// </summary>
    public FormationPVPHero GetHeroGroup(int index)
    {
        FormationPVPHero hero;
        m_HeroList.TryGetValue(index, out hero);
        return hero;
    }

    /// <summary>
    /// Keeps the lineup of the slot, as the team editor saves it.
    /// </summary>
    public void SetHeroGroup(int index, FormationPVPHero hero)
    {
        m_HeroList[index] = hero;
    }

    public int GetIndexMainHeroID(int index)
    {
        FormationPVPHero hero = GetHeroGroup(index);
        return hero != null ? hero.MainHeroID : 0;
    }

    public int GetHeroInforListType(int index)
    {
        FormationPVPHero hero = GetHeroGroup(index);
        return hero != null ? (int)hero.TeamType : 0;
    }

    /// <summary>
    /// Reorders the lineups: slot i+1 takes the lineup that was in slot newIdx[i].
    /// </summary>
    public void SwitchHeroInfoList(List<int> newIdx)
    {
        Dictionary<int, FormationPVPHero> list = new Dictionary<int, FormationPVPHero>();
        for (int i = 0; i < newIdx.Count; ++i)
        {
            FormationPVPHero hero = GetHeroGroup(newIdx[i]);
            if (hero != null)
            {
                list[i + 1] = hero;
            }
        }
        m_HeroList = list;
    }

    /// <summary>
    /// The gift chest of the slot, or null.
    /// </summary>
    public FormationGift GetGiftData(int index)
    {
        FormationGift gift;
        m_GiftList.TryGetValue(index, out gift);
        return gift;
    }

    public void AddFormationGift(int index, int level, int group)
    {
        FormationGift gift = new FormationGift();
        gift.index = index;
        gift.level = level;
        gift.type = group;
        gift.opentime = DateTime.MaxValue;
        m_GiftList[index] = gift;
    }

    /// <summary>
    /// Starts opening the chest of the slot; it opens at time.
    /// </summary>
    public void SetGiftUnlock(int index, DateTime time)
    {
        FormationGift gift = GetGiftData(index);
        if (gift != null)
        {
            gift.isopen = (int)CommonData.GIFTSTATUS.OPENING;
            gift.opentime = time;
        }
    }

    /// <summary>
    /// Removes the opened chest of the slot.
    /// </summary>
    public void CloseGiftOpen(int index)
    {
        m_GiftList.Remove(index);
    }

    /// <summary>
    /// Whether a chest is being opened now; only one opens at a time.
    /// </summary>
    public bool CheckGiftIsOpenING()
    {
        foreach (FormationGift gift in m_GiftList.Values)
        {
            if (gift.isopen == (int)CommonData.GIFTSTATUS.OPENING)
            {
                return true;
            }
        }
        return false;
    }
}
