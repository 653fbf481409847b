using System;
using System.Collections.Generic;

/// <summary>
/// Window with a PVP opponent's details: icon, ranks, wins, guild, team and power. Opened from the
/// opponent list or, with the revenge button, from the fight log.
/// </summary>
public class PVPOpponentInfo : CUIWindow
{
    public int oppID;
    public string logtime = string.Empty;
    public DateTime CDTime;
    public Action<Action> resetCDtime;
    public Action<Action> resetCount;

    public void Init(string iconName, string rank, string name, string pvpRank, string winCount, string guildName,
        List<Hero> team, int power, bool fromLog)
    {
        throw new System.NotImplementedException();
    }

    public override void Initialize()
    {
        throw new System.NotImplementedException();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/PVPOpponentInfo";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
