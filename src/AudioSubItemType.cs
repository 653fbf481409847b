/// <summary>
/// Enumerates two sub item kinds as named values: Clip and Item.
/// </summary>
public enum AudioSubItemType {
	Clip,
	Item
}
