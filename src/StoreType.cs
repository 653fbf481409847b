/// <summary>
/// Kind of a Store entry: an in-app purchase, a limited one, or an item.
/// </summary>
public enum StoreType
{
    IAP,
    IAP_LIMIT,
    Item,
}
