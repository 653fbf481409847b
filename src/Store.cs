/*
 * Builds one shop entry from the store table in CommonData, keyed by the ID passed to the
 * constructor, and exposes its columns as public fields for UI code such as UIBlock_Store to read.
 * For ID -2578 the constructor fills the fields from fixed values; for any other ID it defers to
 * _Init. The name, price and first-purchase return texts go through Localization, and %amount is
 * replaced by the matching number.
 */
using UnityEngine;

public class Store
{
    public int ID = 0;
    public string Name;
    public StoreType m_Type;
    public string m_Icon;
    public string m_ProductID;
    public int Amount = 0;
    /// <summary>
    /// Read from the Amount_First column and substituted into First_Return.
    /// </summary>
    public int Amount_Fitst = 0;
    public int VipID = 0;
    public string Price;
    public string Price_Real;
    public string First_Return;
    public int m_Open = 0;

    //Limit
    public int m_iLimitCase = 0;
    public string m_sLimitUI;
    public int m_iLimitBonus = 0;

    public Store(int _ItemID)
    {
        ID = _ItemID;
        //Test Case
        if (ID == -2578)
        {
            Name = "Test!!";
            m_Type = StoreType.Item;
            m_Icon = "ID_UI_p299";
            m_ProductID = "editor_2578";
            Amount = 10000;
            Amount_Fitst = 0;
            Price = Localization.Get("UI60005").Replace("%amount", Amount.ToString());
            Price_Real = "NT$ 0!!!";
            First_Return = Localization.Get("UI60006").Replace("%amount", Amount_Fitst.ToString());
            m_Open = 1;
            // Returning here skips _Init, so the table is never consulted for this ID.
            return;
        }

        _Init();
    }

    protected void _Init()
    {
        // An ID missing from the table leaves every field at its declared default: Name and Price
        // stay null and m_Open stays 0.
        if (CommonData.Instance.mStoreTable.HasKey(ID) == false)
            return;

        Name = Localization.Get(CommonData.Instance.mStoreTable.GetValue<string>(ID, "Name", null));
        m_Type = (StoreType)CommonData.Instance.mStoreTable.GetValue<int>(ID, "Type", 0);
        m_Icon = CommonData.Instance.mStoreTable.GetValue<string>(ID, "IconID", null);
        m_ProductID = CommonData.Instance.mStoreTable.GetValue<string>(ID, "ProductID", null);
        Amount = CommonData.Instance.mStoreTable.GetValue<int>(ID, "Amount", 0);
        Amount_Fitst = CommonData.Instance.mStoreTable.GetValue<int>(ID, "Amount_First", 0);
        VipID = CommonData.Instance.mStoreTable.GetValue<int>(ID, "VipID", 0);
        // Amount must be read before this line because the price template's %amount is replaced
        // with it, so Amount 500 turns %amount into 500.
        Price = Localization.Get(CommonData.Instance.mStoreTable.GetValue<string>(ID, "Price", null)).Replace("%amount", Amount.ToString());
        Price_Real = CommonData.Instance.mStoreTable.GetValue<string>(ID, "Price_Real", null);
        First_Return = Localization.Get(CommonData.Instance.mStoreTable.GetValue<string>(ID, "First_Return", null)).Replace("%amount", Amount_Fitst.ToString());
        m_Open = CommonData.Instance.mStoreTable.GetValue<int>(ID, "Open", 0);
        m_iLimitCase = CommonData.Instance.mStoreTable.GetValue<int>(ID, "LimitCase", 0);
        m_sLimitUI = CommonData.Instance.mStoreTable.GetValue<string>(ID, "LimitUI", string.Empty);
        m_iLimitBonus = CommonData.Instance.mStoreTable.GetValue<int>(ID, "LimitBonus", 0);
    }
}
