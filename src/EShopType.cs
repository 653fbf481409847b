/// <summary>
/// Row IDs of the ShopSetting table.
/// </summary>
public enum EShopType
{
    eDS = 1,
}
