/// <summary>
/// The table row and localized name of an item ID, read without the rest of Item's data. Digits
/// 0-5 of a long ID are the table row, as in Item; shorter IDs are the row whole.
/// </summary>
public class ItemName
{
    public string ID;
    public int tableID;
    public string Name = string.Empty;

    public ItemName(string id)
    {
        ID = id;
        tableID = System.Convert.ToInt32(id.Length >= 6 ? id.Substring(0, 6) : id);
        if (CommonData.Instance.mItemTable.HasKey(tableID))
        {
            Name = Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(tableID, "Item_Name", string.Empty));
        }
    }
}
