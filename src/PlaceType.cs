/// <summary>
/// How a round places its enemies.
/// </summary>
public enum PlaceType
{
    AutoSetting,
    Offset,
}
