/// <summary>
/// Three members, Type, Param and Param2, valued 0, 1 and 2.
/// </summary>
public enum eRoundMission
{
    Type,
    Param,
    Param2
}
