/*----------------------------
 * ShopItem.cs
 * 商店道具
 * 包含於商店ShopBlock內
------------------------------*/

public class ShopItem {

	public Item MainItem;//物品
	public string ItemName;//物品名稱
	public int Price;//價錢

	/// <summary>
	/// item must not be null; its name is read once here.
	/// </summary>
	public ShopItem(Item item, int price)
	{
		MainItem = item;
		ItemName = item.Name;//物品名稱
		Price = price;//價錢
	}
}
