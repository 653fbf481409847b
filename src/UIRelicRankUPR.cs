/*
 * Rank-up panel for one relic. Init reads the relic's record. If the item sub-type is nonzero, it
 * shows the current and next-rank stats with the required materials; otherwise it shows a max-rank
 * view. setMat fills the material grid and sets the HasBreakMat and HasBreakCost flags, which onUP
 * checks before asking relicRecord for the upgrade. In the upgrade callback an animation plays,
 * Init and the parent UIRelic are re-run, input is unlocked and the power change is shown. refresh
 * re-runs Init whenever MainPlayer raises fnUpdateUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRelicRankUPR : MonoBehaviour
{
    public UIRelic m_UIRelic;
    public GameObject RankUpO;
    public UIRelicSlot Nowslot;
    public UIRelicSlot Newslot;
    public UILabel upName;
    public UILabel upEffect;
    public UILabel upCost;
    public UIButton upBtn;
    public UIGrid MatGrid;
    public UILabel nowattr;
    public UILabel newattr;

    public GameObject MaxO;
    public UILabel maxName;
    public UIRelicSlot maxSlot;
    public UILabel maxEffect;
    public UILabel maxAttr;

    /// <summary>
    /// Material slots reused across setMat calls. Slot i matches entry i of the material list, and
    /// a currency entry holds a hidden slot at its index.
    /// </summary>
    List<ItemSlot> slotList=new List<ItemSlot>();

    /// <summary>
    /// Guards the one-time setup in Init, so the click handler and the update hook are added only
    /// once.
    /// </summary>
    bool first = true;
    /// <summary>
    /// Both flags are set by setMat. HasBreakMat goes false when any non-currency material is
    /// short, and HasBreakCost when a currency entry exceeds the player's money. onUP stops on
    /// either one.
    /// </summary>
    bool HasBreakMat=true;
    bool HasBreakCost=true;
    private Relic m_relic;
    private Animation ani;
    /// <summary>
    /// Scratch map filled by getRelicAttr. Init clears it before each fill, so current and
    /// next-rank values each start from an empty map.
    /// </summary>
    Dictionary<ItemAttribute,int> attrDict=new Dictionary<ItemAttribute,int>();

    public void Init(Relic r)
    {
        if (first)
        {
            first = false;
            ani = GetComponent<Animation>();
            upBtn.onClick.Add(new EventDelegate(onUP));
            MainPlayer.Instance.fnUpdateUI += refresh;
        }

        // Uses the stored record for the id rather than the passed object, so refresh and the
        // upgrade callback show the latest values.
        m_relic = MainPlayer.Instance.relicRecord.record[r.id];

        attrDict.Clear();

        // A zero sub-type, which is also the default when the table has no value, selects the
        // max-rank view. Any other value becomes the next rank's type.
        int stype=CommonData.Instance.mItemTable.GetValue<int>(m_relic.itemID, "Item_SubType", 0);
        if (stype != 0)
        {
            RankUpO.SetActiveSafe(true);
            MaxO.SetActiveSafe(false);
            Nowslot.Init(m_relic);
            MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict,m_relic,HeroData.EMainAttr.None , false);
            nowattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, true);
            upName.text = r.RelicName;
            upEffect.text = m_relic.DattrString();
            // Preview relic built from the sub-type, with the same star, level and both break
            // levels, so newattr differs from nowattr only by the rank change.
            Relic nr = new Relic();
            nr.Init(m_relic.id, stype);
            nr.star = m_relic.star;
            nr.level = m_relic.level;
            nr.levelBreakLv = m_relic.levelBreakLv;
            nr.starBreakLv = m_relic.starBreakLv;
            Newslot.Init(nr);
            setMat(MainPlayer.Instance.relicRecord.getRankUPMat(m_relic.id));
            // Cleared again because it still holds the current relic's attributes from the nowattr
            // step.
            attrDict.Clear();
            MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, nr, HeroData.EMainAttr.None, false);
            newattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, false);
        }
        else
        {
            MaxO.SetActiveSafe(true);
            RankUpO.SetActiveSafe(false);
            maxName.text = m_relic.RelicName;
            maxSlot.Init(m_relic);
            MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None, false);
            maxAttr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, true);
            maxEffect.text=m_relic.DattrString();
        }
    }

    void onUP()
    {
        // The flags come from the last setMat run, so they are only as current as the last Init.
        if (!HasBreakMat)
        {
            CUIManager.Instance.ShowMessage("", "", Localization.Get("UI1016"));
            return;
        }
        if (!HasBreakCost)
        {
            CUIManager.Instance.ShowNoCoinDialog(null);
            return;
        }
        // Locks the parent window and the guide until the second animation callback unlocks them.
        m_UIRelic.LockAll();
        NewGuide.Instance.LockAll();
        // Power of hero 10101 before the upgrade, later passed with the value read after the
        // animation to ShowChessboardPower.
        int oldpower=MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
        MainPlayer.Instance.relicRecord.UpgradeRelicRank(m_relic.id, () =>
        {
            // Re-reads the record so the sub-type check below sees the upgraded rank.
            m_relic = MainPlayer.Instance.relicRecord.record[m_relic.id];
            int stype = CommonData.Instance.mItemTable.GetValue<int>(m_relic.itemID, "Item_SubType", 0);
            // Nonzero means another rank follows, so the normal clip plays. Zero means the relic
            // has just reached max rank, so the max clip plays.
            if (stype != 0)
            {
                StartCoroutine(ani.PlayAndDelayCall("UIRelicRankUPR_motion", 1.5f, () =>
                {
                    Init(m_relic);
                    m_UIRelic.Refresh();
                }, () =>
                {
                    m_UIRelic.UnLockAll();
                    NewGuide.Instance.UnlockAll();
                    int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                    CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
                }));
            }
            else
            {
                StartCoroutine(ani.PlayAndDelayCall("UIRelicRankUPRMAX_motion", 1.5f, () =>
                {
                    Init(m_relic);
                    m_UIRelic.Refresh();
                }, ()=>
                {
                    // Moves the normal rank-up clip to its end before Play, then unlocks and shows
                    // the power change as the other branch does.
                    ani["UIRelicRankUPR_motion"].normalizedTime = 1;
                    ani.Play();
                    m_UIRelic.UnLockAll();
                    NewGuide.Instance.UnlockAll();
                    int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                    CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
                }));
            }
        });
    }

    /// <summary>
    /// Example: the list [matA, 500 coins, matB] with no slots yet takes the first branch. i=0 adds
    /// a visible slot; i=1 sets upCost to "500" (with the red prefix if money is below 500) and
    /// adds a hidden pad; i=2 adds a visible slot. Each currency entry clears upCost first, so with
    /// several of them the last amount is shown.
    /// </summary>
    void setMat(List<Item> itemlist)
    {
        Object prefab = Resources.Load("UILocal/Prefabs/ItemSlot");
        // Flags start true, and each short entry below can only lower them.
        HasBreakMat = true;
        HasBreakCost = true;
        bool isMoney = false;
        // More entries than slots: walk the list and create slots for indices not yet covered.
        if (itemlist.Count > slotList.Count)
        {
            for (int i = 0; i < itemlist.Count; i++)
            {
                if (itemlist[i].Type == ItemType.Currency)
                {
                    upCost.text = string.Empty;
                    if (MainPlayer.Instance.GetMoney(MainPlayer.TabletoMoneyType(itemlist[i].tableID)) < itemlist[i].Amount)
                    {
                        upCost.text += CUIManager.Instance.redlb;
                        HasBreakCost = false;
                    }
                    upCost.text += itemlist[i].Amount;
                    isMoney = true;
                    if (i >= slotList.Count)
                    {
                        // A hidden slot keeps slot indices aligned with list indices.
                        ItemSlot pad = NGUITools.AddChild<ItemSlot>(MatGrid.gameObject, prefab as GameObject);
                        pad.gameObject.transform.localScale = new Vector3(0.7f, 0.7f);
                        slotList.Add(pad);
                    }
                    slotList[i].gameObject.SetActiveSafe(false);
                    continue;
                }
                if (i < slotList.Count)
                {
                    slotList[i].gameObject.SetActiveSafe(true);
                    slotList[i].SetItem(itemlist[i]);
                }
                else
                {
                    ItemSlot Item = NGUITools.AddChild<ItemSlot>(MatGrid.gameObject, prefab as GameObject);
                    Item.gameObject.transform.localScale = new Vector3(0.7f, 0.7f);
                    Item.SetItem(itemlist[i]);
                    slotList.Add(Item);
                }
                // Short material: gray the slot and prefix its amount with the red markup.
                if (MainPlayer.Instance.GetItemAmountByID(itemlist[i].tableID) < itemlist[i].Amount)
                {
                    HasBreakMat = false;
                    slotList[i].Gray();
                    slotList[i].ItemAmount.text = CUIManager.Instance.redlb + slotList[i].ItemAmount.text;
                }
                else
                {
                    slotList[i].Gray(false);
                    slotList[i].ItemAmount.text = slotList[i].ItemAmount.text;
                }
            }
        }
        else
        {
            // Enough slots: walk the slots, filling those that have an entry and hiding the rest.
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i < itemlist.Count)
                {
                    if (itemlist[i].Type == ItemType.Currency)
                    {
                        upCost.text = string.Empty;
                        if (MainPlayer.Instance.GetMoney(MainPlayer.TabletoMoneyType(itemlist[i].tableID)) < itemlist[i].Amount)
                        {
                            upCost.text += CUIManager.Instance.redlb;
                            HasBreakCost = false;
                        }
                        upCost.text += itemlist[i].Amount;
                        isMoney = true;
                        slotList[i].gameObject.SetActiveSafe(false);
                        continue;
                    }
                    slotList[i].gameObject.SetActiveSafe(true);
                    slotList[i].SetItem(itemlist[i]);

                    if (MainPlayer.Instance.GetItemAmountByID(itemlist[i].tableID) < itemlist[i].Amount)
                    {
                        HasBreakMat = false;
                        slotList[i].Gray();
                        slotList[i].ItemAmount.text = CUIManager.Instance.redlb + slotList[i].ItemAmount.text;
                    }
                    else
                    {
                        slotList[i].Gray(false);
                        slotList[i].ItemAmount.text = slotList[i].ItemAmount.text;
                    }
                }
                else
                {
                    slotList[i].gameObject.SetActiveSafe(false);
                }
            }
        }
        // Re-lays the grid after slots were shown, hidden or added.
        MatGrid.Reposition();
        // The cost row shows only when some entry was currency.
        if (isMoney)
        {
            upCost.transform.parent.gameObject.SetActiveSafe(true);
        }
        else
        {
            upCost.transform.parent.gameObject.SetActiveSafe(false);
        }
    }

    /// <summary>
    /// Hooked to fnUpdateUI in Init. Re-reads the record using m_relic's id.
    /// </summary>
    void refresh()
    {
        Init(m_relic);
    }
    /// <summary>
    /// Removes the hook so MainPlayer stops calling refresh on a destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        MainPlayer.Instance.fnUpdateUI -= refresh;
    }
}
