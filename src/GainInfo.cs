/// <summary>
/// What the fight HUD shows as gained: gold or an item.
/// </summary>
public class GainInfo
{
    public enum EGainInfoType
    {
        Gold,
        Item,
    }
}
