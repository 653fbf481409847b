/// <summary>
/// Five round description entries, valued 0 to 4 in listed order.
/// </summary>
public enum eRoundDescription
{
    MissionTile,
    teamTitle,
    fightTitle,
    endTitle,
    completeTitle
}
