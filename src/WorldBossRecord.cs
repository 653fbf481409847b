/// <summary>
/// Holds the player's own world boss damage and guild standing.
/// </summary>
public class WorldBossRecord
{
    public int StageID;
    public int RoundID;
    public int BossID;
    public long Damage;
    public long BestDamage;
    public bool IsBattle;
    public long GuildDamage;
    public int GuildRank;
}
