/// <summary>
/// Item table IDs of the reward kinds (see MainPlayer.MoneyTypetoTable).
/// </summary>
public enum ItemKindType
{
    Gem = 2,
}
