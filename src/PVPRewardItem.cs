using UnityEngine;

/// <summary>
/// One reward row of the PVP rules window: the item's icon, name and amount.
/// </summary>
public class PVPRewardItem : MonoBehaviour
{
    public UITexture Icon;
    public UILabel Name;
    public UILabel Amount;

    public void Init(Item item)
    {
        Icon.mainTexture = Resources.Load("Texture/Icon/" + item.Icon) as Texture;
        Name.text = item.Name;
        Amount.text = "x" + item.Amount.ToString();
    }
}
