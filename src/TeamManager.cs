using System.Collections.Generic;

/// <summary>
/// The player's teams by team group ID (MainPlayer.HeroTeam).
/// </summary>
public class TeamManager
{
    public Dictionary<int, HeroGroup> m_GroupList = new Dictionary<int, HeroGroup>();
}
