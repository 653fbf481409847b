/*
 * Fills a relic slot: the star label, the level as "+" plus its value (level 3 gives "+3"), and
 * the icon from itemID.
 */
using UnityEngine;

public class UIRelicSlot : MonoBehaviour {
    public UILabel Star;
    public UILabel Rank;
    public RelicSlot slot;
    public GameObject Select;
    public UISprite noEquip;

    public Relic m_relic;

    public void Init(Relic relic)
    {
        m_relic = relic;
        Star.text = relic.star.ToString();
        Rank.text = "+" + relic.level.ToString();
        slot.Init(relic.itemID, false);
    }
}
