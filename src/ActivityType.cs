/// <summary>
/// Activity kinds read by ActivityShop; the numbers are those of ActivityList.ActivityType.
/// </summary>
public enum ActivityType
{
    eShop = 17,
}
