/*
 * Pairs one shop-table row with a concrete item. The main constructor looks up the (sortid,
 * shopid) row and requires the given item id to start with that row's ItemID before it fills in
 * the price, money type, amounts and MainItem. The second constructor only wraps an existing Item
 * and leaves the shop and price fields at zero.
 */
using UnityEngine;

/*--------------
 * 商品區塊
*/

public class ShopBlock {
	public int m_iShopID;//商店ID
	public int m_iShopItemID;//商店表編號
	public string m_iItemid;
	public int m_iAmount;//數量
    public int MoneyType;//貨幣
    public int m_iPrice;//價格
    public int m_isBlack;//限時商店的編號

	public Item MainItem;

    //paramter 商店編號 商店表編號 物品編號 數量
    public ShopBlock(int shopid, int sortid, string itemid, int amount)
    {
        if (CommonData.Instance.mShopTable.HasKey(sortid, shopid))
        {
            string ItemID = CommonData.Instance.mShopTable.GetValue<string>(sortid, shopid, "ItemID");
            int length = ItemID.Length;

            // This is a prefix check: a table ItemID of "1001" accepts "1001" as well as any
            // longer id that starts with "1001".
            if (itemid.Substring(0, length) == ItemID)
            {
                m_iShopID = shopid;
                m_iItemid = itemid;
                MoneyType = CommonData.Instance.mShopTable.GetValue<int>(sortid, shopid, "MoneyType");
                m_iPrice = CommonData.Instance.mShopTable.GetValue<int>(sortid, shopid, "Value");
                m_iShopItemID = sortid;
                m_iAmount = amount;
                // MainItem's amount comes from the table's Amount column, while m_iAmount is the
                // caller's stock; UIBlock_Shop multiplies the price by the former and uses the
                // latter for sold-out.
                MainItem = new Item(itemid, CommonData.Instance.mShopTable.GetValue<int>(sortid, shopid, "Amount"));
            }
        }
        // m_iShopID stays 0 when the lookup or the prefix check fails, so zero marks a block that
        // could not be filled.
        if (m_iShopID == 0)
            Debug.Log("Eroor shopid = " + shopid + " sortid = "+ sortid + " itemid = " + itemid);
    }
    public ShopBlock(Item item)
    {
        this.m_iItemid = item.ID;
        this.m_iAmount = item.Amount;
        this.MainItem = item;
    }


}
