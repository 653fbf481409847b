/// <summary>
/// Leaderboard kinds of MainPlayer.GetRanking.
/// </summary>
public class Ranking
{
    public enum Type
    {
        None,
        Pvp,
    }
}
