/// <summary>
/// One row of the ArenaScore table: the score an ARAM level gives for destroying a building or
/// killing a monster or player character.
/// </summary>
public class ArenaScoreTable
{
    public enum EType
    {
        None,
        Building,
        Monster,
        PC,
    }

    public EType Type;
    public int TypeArg;
    public int Score;

    public ArenaScoreTable(int levelID, int index)
    {
        GUtTableKey1List<int> table = CommonData.Instance.mArenaScore;
        Type = (EType)table.GetValue<int>(levelID, index, "Type", 0);
        TypeArg = table.GetValue<int>(levelID, index, "TypeArg", 0);
        Score = table.GetValue<int>(levelID, index, "Score", 0);
    }

    /// <summary>
    /// Only a fighter of the two sides earns the score: one of the player's camp or of the enemy's,
    /// not a neutral one (or none).
    /// </summary>
    public bool CanGetSorce(IController acter)
    {
        return acter != null && (acter.Camp == CampType.PcCamp || acter.Camp == CampType.EnemyCamp);
    }
}
