using System;
using System.Collections.Generic;

/// <summary>
/// Guild mercenaries (MainPlayer.Mercenarys): the player's own heroes sent out by slot, the
/// guild's offered mercenaries, and the accounts already hired per battle kind.
/// </summary>
public class MercenaryManager
{
    public Dictionary<int, Mercenary> MercenaryList = new Dictionary<int, Mercenary>();
    public List<GuildMercenary> GuildMercenaryList = new List<GuildMercenary>();
    public Dictionary<int, List<int>> UseMercenaryList = new Dictionary<int, List<int>>();
    public bool hasDownload;

    private List<int> m_MyGuildMercenary = new List<int>();

    public void ClearMercenary()
    {
        MercenaryList.Clear();
        GuildMercenaryList.Clear();
        UseMercenaryList.Clear();
        m_MyGuildMercenary.Clear();
        hasDownload = false;
    }

    public void AddMyGuildMercenary(int heroID)
    {
        if (!m_MyGuildMercenary.Contains(heroID))
        {
            m_MyGuildMercenary.Add(heroID);
        }
    }

    public void RemoveMyGuildMercenary(int heroID)
    {
        m_MyGuildMercenary.Remove(heroID);
    }

    /// <summary>
    /// The UseMercenaryList key of a battle kind; the list is made when missing.
    /// </summary>
    public int SwitchBattleTypetoMer(Game.BattleType battleType)
    {
        int type = (int)battleType;
        if (!UseMercenaryList.ContainsKey(type))
        {
            UseMercenaryList.Add(type, new List<int>());
        }
        return type;
    }

    /// <summary>
    /// The power of the guild mercenary hero of the account, or 0 when the guild offers none.
    /// </summary>
    public int GetServerPower(int accountID, int heroID)
    {
        foreach (GuildMercenary mercenary in GuildMercenaryList)
        {
            if (mercenary.m_iAccountID == accountID && mercenary.m_Hero.m_iHeroID == heroID)
            {
                return mercenary.m_Hero.Power;
            }
        }
        return 0;
    }

    /// <summary>
    /// Asks the server for the player's and the guild's mercenaries, then calls onLoaded.
    /// </summary>
    public void LoadMercenary(string connectText, Action onLoaded = null)
    {
        // The reply: State, then the player's mercenaries by slot (Slot, HeroID, Money,
        // DispatchTime in Unix seconds, HeroData) and the guild's (AccountID, HeroData); HeroData
        // is a hero's JSON text, as guild/addmercenary gives it.
        CUIWebService.RequestWithConnectUI("guild/loadmercenary", "{}", true, connectText, true, (WebService.CWebServiceResult result) =>
        {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            ClearMercenary();
            if (Convert.ToString(map["State"]) == "OK")
            {
                foreach (Dictionary<string, object> mine in map["Mercenary"] as List<object>)
                {
                    Hero hero = new Hero(MiniJSON.Json.Deserialize(Convert.ToString(mine["HeroData"])) as Dictionary<string, object>);
                    int slot = Convert.ToInt32(mine["Slot"]);
                    MercenaryList[slot] = new Mercenary(Convert.ToInt32(mine["HeroID"]), Convert.ToInt32(mine["Money"]), slot, GLib.GUtTime.UnixTimeToDateTime(Convert.ToInt64(mine["DispatchTime"])).ToUniversalTime(), hero);
                    AddMyGuildMercenary(hero.m_iHeroID);
                }
                GuildManager guild = Singleton<MainPlayer>.Instance.GuildInformation;
                foreach (Dictionary<string, object> other in map["GuildMercenary"] as List<object>)
                {
                    GuildMercenary mercenary = new GuildMercenary();
                    mercenary.m_iAccountID = Convert.ToInt32(other["AccountID"]);
                    mercenary.m_Hero = new Hero(MiniJSON.Json.Deserialize(Convert.ToString(other["HeroData"])) as Dictionary<string, object>);
                    // Names and levels come from the guild's members once they are loaded.
                    mercenary.m_Name = guild.FindMemberName(mercenary.m_iAccountID);
                    mercenary.m_Level = guild.FindMemberLevel(mercenary.m_iAccountID);
                    GuildMercenaryList.Add(mercenary);
                }
                hasDownload = true;
            }
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }
}
