using System.Collections.Generic;

/// <summary>
/// One team of the player: slot index to the hero in it.
/// </summary>
public class HeroGroup
{
    public const int GROUP_SIZE = 3;

    public int m_iGroupID;
    public Dictionary<int, GroupInfo> m_Group = new Dictionary<int, GroupInfo>();

    public HeroGroup()
    {
    }

    public HeroGroup(int groupID)
    {
        m_iGroupID = groupID;
    }
}
