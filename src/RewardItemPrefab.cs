using UnityEngine;

/// <summary>
/// One reward of the ARAM rule list: item icon and amount; type 0 and 1 are the two reward rows.
/// </summary>
public class RewardItemPrefab : MonoBehaviour
{
    public UILabel _amount_Text;

    public void SettingUI(Item item, int type)
    {
        throw new System.NotImplementedException();
    }
}
