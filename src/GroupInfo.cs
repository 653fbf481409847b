/// <summary>
/// One slot of a HeroGroup: the hero ID in it, 0 when empty.
/// </summary>
public class GroupInfo
{
    public int m_iID;

    public GroupInfo(int id)
    {
        m_iID = id;
    }
}
