/// <summary>
/// Activity kinds of ActivityList.GetActivityList's type filter.
/// </summary>
public enum ACTIVITY_TYPE
{
    AT_FETTER,
}
