/// <summary>
/// Activity sub kinds of ActivityList.GetActivityList's param2 filter.
/// </summary>
public enum ACTIVITY_SUB_TYPE
{
    AST_FETTER,
}
