/// <summary>
/// Response codes of Google Play's in-app billing.
/// </summary>
public enum ReturnCode
{
    ITEM_ALREADY_OWNED = 7,
}
