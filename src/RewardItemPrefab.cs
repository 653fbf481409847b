using UnityEngine;

/// <summary>
/// One reward of the ARAM rule list: item icon and amount; type 0 and 1 are the two reward rows.
/// </summary>
public class RewardItemPrefab : MonoBehaviour
{
    public UILabel _amount_Text;
    public UITexture _item_Icon;

    /// <summary>
    /// Shows the item's icon and its amount beside it, "x" and the amount on the first row (type
    /// 0), the amount alone on the second.
    /// </summary>
    public void SettingUI(Item item, int type)
    {
        _item_Icon.mainTexture = Resources.Load("Texture/Icon/" + item.Icon, typeof(Texture)) as Texture;
        _amount_Text.text = (type == 0 ? "x" : string.Empty) + item.Amount;
    }
}
