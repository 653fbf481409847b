/// <summary>
/// A mercenary offered by a guild member: the member's account, name and level, and the hero.
/// </summary>
public class GuildMercenary
{
    public int m_iAccountID;
    public string m_Name = string.Empty;
    public int m_Level;
    public Hero m_Hero;
}
