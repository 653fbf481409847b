using UnityEngine;

/// <summary>
/// Where-to-get list of an item (stages, shops); choosing a way calls onHide before the way
/// opens.
/// </summary>
public class UIHeroApproach : MonoBehaviour
{
    public void Init(Item item, System.Action onHide)
    {
        throw new System.NotImplementedException();
    }
}
