using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where-to-get list of an item (stages, shops); choosing a way calls onHide before the way
/// opens.
/// </summary>
public class UIHeroApproach : MonoBehaviour
{
    public UIGrid m_Grid;
    public UILabel m_NoWay;

    private List<GameObject> m_Ways = new List<GameObject>();

    /// <summary>
    /// One UIBlock_Level a drop place of the item (CommonData.GetDropPlaceByItem, three at most),
    /// the "no way" text when it has none.
    /// </summary>
    public void Init(Item item, System.Action onHide)
    {
        foreach (GameObject way in m_Ways)
        {
            Destroy(way);
        }
        m_Ways.Clear();
        List<int> places = CommonData.Instance.GetDropPlaceByItem(item.DropItemID);
        foreach (int place in places)
        {
            GameObject go = NGUITools.AddChild(m_Grid.gameObject, Resources.Load("UILocal/Prefabs/BackPack/UIBlock_Level") as GameObject);
            UIBlock_Level block = go.GetComponent<UIBlock_Level>();
            if (onHide != null)
            {
                block.Block.onClick.Add(new EventDelegate(() => onHide()));
            }
            block.SetLevel(item.ID, place);
            m_Ways.Add(go);
        }
        m_NoWay.gameObject.SetActiveSafe(places.Count == 0);
        m_Grid.Reposition();
    }
}
