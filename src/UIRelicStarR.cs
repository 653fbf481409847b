/*
 * Star panel for one relic, with two modes chosen by IsNeedStarBreak: a break view with a material
 * grid, or a star-up view paid in Dust with one- and ten-attempt buttons. Init fills either view
 * and previews next-step stats by raising star or starBreakLv on m_relic, reading attributes, then
 * lowering it back. Each button handler locks the UI and calls relicRecord. In its callback it
 * plays a clip chosen by whether StarCount rose, lights effect stars for gained levels, and
 * re-runs Init. isAni keeps fnUpdateUI refreshes from redrawing while a clip plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRelicStarR : MonoBehaviour
{
    public UIRelic m_UIRelic;
    public GameObject StarGo;
    public UIRelicSlot Starslot;
    public UILabel StarName;
    public UILabel NowStarRank;
    public UISprite NowStar;
    public UILabel StarEffetc;
    public UILabel Rate;
    public UILabel oneCost;
    /// <summary>
    /// Guide wrapper around oneUPBtn, created once in Init. onOneUp advances it after a star-up
    /// finishes, if it exists.
    /// </summary>
    NewGuideButton newGuideOneUPBtn;
    public UIButton oneUPBtn;
    public UIButton tenUPBtn;

    //卓越升星添加
    public GameObject BreakGo;
    public UIRelicSlot Breakslot;
    public UILabel BreakName;
    public UILabel NowBreak;
    public UILabel NewBreak;
    public UILabel BreakEffect;
    public UILabel BreakCost;
    public UIButton BreakBtn;
    /// <summary>
    /// Effect objects, one per star position. setSfxStar shows only those for stars gained in the
    /// last upgrade.
    /// </summary>
    public List<GameObject> sfx_star = new List<GameObject>();
    public UILabel StarCost;
    public UILabel oldattr;
    public UILabel newattr;

    public UILabel oldbreakattr;
    public UILabel newbreakattr;

    List<ItemSlot> slotList = new List<ItemSlot>();
    public UIGrid MatGrid;
    public UILabel NewStar;

    private Relic m_relic;
    /// <summary>
    /// True when star equals getMaxStar. Both star-up handlers return at once while it is set.
    /// </summary>
    bool IsMax;
    private Animation ani;
    bool first = true;
    /// <summary>
    /// Set by setMat for the break materials. OnBreak checks them before calling RelicStarBreak.
    /// </summary>
    bool HasBreakMat = true;
    bool HasBreakCost = true;
    /// <summary>
    /// True from a handler's start until its first animation callback re-runs Init. refresh does
    /// nothing during that time.
    /// </summary>
    private bool isAni=false;
    Dictionary<ItemAttribute ,int> attrDict=new Dictionary<ItemAttribute,int>();
    /// <summary>
    /// Clip names for the success, fail and break animations.
    /// </summary>
    string m_succs = "UIRelicStarup_success_motion";
    string m_failed = "UIRelicStarup_fail_motion";
    string m_break = "UIRelicStarBreak_motion";

    /// <summary>
    /// StarCount before and after the last upgrade. The star handlers write them and setSfxStar
    /// reads them.
    /// </summary>
    int oldlv;
    int newlv;

    public void Init(Relic relic)
    {
        // Reads the stored record by id, so passing a stale relic still shows current values.
        m_relic = MainPlayer.Instance.relicRecord.record[relic.id];
        if (m_relic.IsNeedStarBreak())
        {
            // Entering break mode unlocks the parent window and the guide, and hides both star-up
            // effects.
            m_UIRelic.UnLockAll();
            NewGuide.Instance.UnlockAll();
            BreakGo.SetActiveSafe(true);
            StarGo.SetActiveSafe(false);

            transform.FindChild("StarUP/sfx_StarUP_success").gameObject.SetActive(false);
            transform.FindChild("StarUP/sfx_StarUP_faill").gameObject.SetActive(false);
            Breakslot.Init(m_relic);

            // Break step key used to fetch the material list. OnBreak uses the same key when
            // showing where to get short materials.
            int mid = m_relic.getStarBreakMid();

            setMat(MainPlayer.Instance.relicRecord.getBreakMatList(mid));

            attrDict.Clear();
            // Raises starBreakLv by one to read the next level's attributes, then lowers it again.
            // The ++ and -- must stay paired, or m_relic keeps the wrong break level. Example:
            // break level 2 shows 3 in NewBreak and 2 in NowBreak.
            m_relic.starBreakLv++;
            NewBreak.text = string.Format(Localization.Get("UI290023") , m_relic.starBreakLv);

            MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None, false);
            newbreakattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, false);

            attrDict.Clear();
            m_relic.starBreakLv--;
            NowBreak.text = string.Format(Localization.Get("UI290023") , m_relic.starBreakLv);

            MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None, false);
            oldbreakattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, true);

            BreakName.text = m_relic.RelicName;
            BreakEffect.text = m_relic.DattrString();
        }
        else
        {
            BreakGo.SetActiveSafe(false);
            StarGo.SetActiveSafe(true);
            Starslot.Init(m_relic);
            // At max star there is no rate, cost or next-step stats, so only the current
            // attributes are shown.
            if (m_relic.getMaxStar() == m_relic.star)
            {
                IsMax = true;
                Rate.text = Localization.Get("UI290013");

                attrDict.Clear();
                MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None, false);
                oldattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, true);

                newattr.gameObject.SetActiveSafe(false);
                StarCost.transform.parent.gameObject.SetActiveSafe(false);

            }
            else
            {
                IsMax = false;
                Rate.text = string.Format(Localization.Get("UI290011"), m_relic.getStarRate());

                newattr.gameObject.SetActiveSafe(true);
                StarCost.transform.parent.gameObject.SetActiveSafe(true);



                int cost = m_relic.getStarCost();
                // The cost text gets the red prefix when Dust is short: cost 300 with 120 Dust
                // gives redlb + "300".
                StarCost.text = (MainPlayer.Instance.Dust < cost ? CUIManager.Instance.redlb : string.Empty) + cost;

                attrDict.Clear();
                // Same paired raise and lower as the break preview, here applied to star.
                m_relic.star++;
                MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None, false);
                newattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, false);

                attrDict.Clear();
                m_relic.star--;
                MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None, false);
                oldattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, true);
            }

            StarName.text = m_relic.RelicName;
            // The star sprite widens by 46 units per star: 3 stars give a width of 138.
            NowStar.width = 46 * m_relic.StarCount;
            NowStarRank.text = string.Format(Localization.Get("UI290021"), m_relic.starBreakLv);
            StarEffetc.text = m_relic.DattrString();


        }

        // One-time setup after the first fill: caches the Animation, wraps oneUPBtn for the guide,
        // and adds all three click handlers and the update hook.
        if (first)
        {
            first = false;
            ani = GetComponent<Animation>();
            newGuideOneUPBtn = NewGuideButton.AddNewGuideButton(oneUPBtn.gameObject, "Button", "UIRelicStarR", "OneStarUp", null, false);
            oneUPBtn.onClick.Add(new EventDelegate(onOneUp));
            tenUPBtn.onClick.Add(new EventDelegate(onTenUp));
            BreakBtn.onClick.Add(new EventDelegate(OnBreak));
            MainPlayer.Instance.fnUpdateUI += refresh;
        }
    }

    void onOneUp()
    {
        // When Dust is short, this opens the acquisition view for item 12 with the cost amount
        // instead of upgrading.
        if (IsMax) return;
        int cost = m_relic.getStarCost();
        if (MainPlayer.Instance.Dust < cost)
        {
            List<Item> list = new List<Item>();
            list.Add(new Item(12, cost));
            m_UIRelic.showRelicMatApproach(list);
            return;
        }
        // Star count before the attempt. It is compared with the count afterwards to choose the
        // success or fail clip and the effect stars.
        oldlv = m_relic.StarCount;
        m_UIRelic.LockAll();
        NewGuide.Instance.LockAll();
        int oldpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
        isAni = true;
        MainPlayer.Instance.relicRecord.UpgradeRelicStar(m_relic.id, 1, () =>
        {
            // Re-read so newlv reflects the upgraded record.
            m_relic = MainPlayer.Instance.relicRecord.record[m_relic.id];
            newlv = m_relic.StarCount;
            // A rise in StarCount (for example 2 to 3) plays the success clip; no rise plays the
            // fail clip.
            string newAni = newlv > oldlv ? m_succs : m_failed;
            StartCoroutine(ani.PlayAndDelayCall(newAni, 2f, () =>
            {
                Init(m_relic);
                isAni = false;
            }, () =>
            {
                m_UIRelic.UnLockAll();
                NewGuide.Instance.UnlockAll();
                if (newGuideOneUPBtn != null)
                {
                    newGuideOneUPBtn.Next();
                }
                transform.FindChild("StarUP/sfx_StarUP_success").gameObject.SetActive(false);
                transform.FindChild("StarUP/sfx_StarUP_faill").gameObject.SetActive(false);
                int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
            }));
            // The star effects and the parent refresh run in the same callback after the clip
            // coroutine starts, while the panel is still locked.
            setSfxStar();
            m_UIRelic.Refresh();
        });
    }

    /// <summary>
    /// Same flow as onOneUp, but requests 10 attempts in one call. It checks Dust against a single
    /// getStarCost and does not advance the guide.
    /// </summary>
    void onTenUp()
    {
        if (IsMax) return;
        int cost = m_relic.getStarCost();
        if (MainPlayer.Instance.Dust < cost)
        {
            List<Item> list = new List<Item>();
            list.Add(new Item(12, cost));
            m_UIRelic.showRelicMatApproach(list);
            return;
        }
        oldlv = m_relic.StarCount;
        m_UIRelic.LockAll();
        NewGuide.Instance.LockAll();
        int oldpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
        isAni = true;
        MainPlayer.Instance.relicRecord.UpgradeRelicStar(m_relic.id, 10, () =>
        {
            m_relic = MainPlayer.Instance.relicRecord.record[m_relic.id];
            newlv = m_relic.StarCount;
            string newAni = newlv > oldlv ? m_succs : m_failed;
            StartCoroutine(ani.PlayAndDelayCall(newAni, 2f, () =>
            {
                Init(m_relic);
                isAni = false;
            }, () =>
            {
                m_UIRelic.UnLockAll();
                NewGuide.Instance.UnlockAll();
                transform.FindChild("StarUP/sfx_StarUP_success").gameObject.SetActive(false);
                transform.FindChild("StarUP/sfx_StarUP_faill").gameObject.SetActive(false);
                int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
            }));
            setSfxStar();
            m_UIRelic.Refresh();
        });
    }

    //卓越升星
    void OnBreak()
    {
        if (!HasBreakMat)
        {
            // Shows where to get the break materials, using the same list that setMat displayed.
            m_UIRelic.showRelicMatApproach(MainPlayer.Instance.relicRecord.getBreakMatList(m_relic.getStarBreakMid()));
            return;
        }
        if (!HasBreakCost)
        {
            // When currency is short, the no-coin dialog opens instead.
            CUIManager.Instance.ShowNoCoinDialog(null);
            return;
        }

        m_UIRelic.LockAll();
        NewGuide.Instance.LockAll();
        int oldpower=MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
        isAni = true;
        MainPlayer.Instance.relicRecord.RelicStarBreak(m_relic.id, () =>
        {
            // The callback keeps the old m_relic. Init re-reads the record by id, so the view
            // still updates.
            StartCoroutine(ani.PlayAndDelayCall(m_break, 2f, () =>
            {
                Init(m_relic);
                m_UIRelic.Refresh();
                isAni = false;
            }, () =>
            {
                m_UIRelic.UnLockAll();
                NewGuide.Instance.UnlockAll();
                transform.FindChild("StarUP/sfx_StarUP_success").gameObject.SetActive(false);
                transform.FindChild("StarUP/sfx_StarUP_faill").gameObject.SetActive(false);
                int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
            }));
            // NewStar takes the next-break-level text that Init prepared before this break.
            NewStar.text = NewBreak.text;
        });
    }

    /// <summary>
    /// Fills the break material grid and BreakCost. A currency entry gets a hidden slot so slot i
    /// matches entry i. Short materials are grayed with red amounts, and the flags drop to false on
    /// any shortfall.
    /// </summary>
    void setMat(List<Item> itemlist)
    {
        object prefab = Resources.Load("UILocal/Prefabs/ItemSlot");
        HasBreakMat = true;
        HasBreakCost = true;
        bool isMoney = false;
        // More entries than slots: create the missing slots while walking the list. Otherwise
        // reuse slots and hide those past the list's end.
        if (itemlist.Count > slotList.Count)
        {
            for (int i = 0; i < itemlist.Count; i++)
            {
                if (itemlist[i].Type == ItemType.Currency)
                {
                    // Cleared for each currency entry, so with several of them the last amount is
                    // shown.
                    BreakCost.text = string.Empty;
                    if (MainPlayer.Instance.GetMoney(MainPlayer.TabletoMoneyType(itemlist[i].tableID)) < itemlist[i].Amount)
                    {
                        BreakCost.text += CUIManager.Instance.redlb;
                        HasBreakCost = false;
                    }
                    BreakCost.text += itemlist[i].Amount;
                    isMoney = true;
                    if (i < slotList.Count)
                    {
                        slotList[i].gameObject.SetActiveSafe(false);
                    }
                    else
                    {
                        ItemSlot moneySlot = NGUITools.AddChild<ItemSlot>(MatGrid.gameObject, prefab as GameObject);
                        moneySlot.gameObject.transform.localScale = new Vector3(0.7f, 0.7f);
                        moneySlot.gameObject.SetActiveSafe(false);
                        slotList.Add(moneySlot);
                    }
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
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i < itemlist.Count)
                {
                    if (itemlist[i].Type == ItemType.Currency)
                    {
                        BreakCost.text = string.Empty;
                        if (MainPlayer.Instance.GetMoney(MainPlayer.TabletoMoneyType(itemlist[i].tableID)) < itemlist[i].Amount)
                        {
                            BreakCost.text += CUIManager.Instance.redlb;
                            HasBreakCost = false;
                        }
                        BreakCost.text += itemlist[i].Amount;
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
        // The cost row is visible only when the list had a currency entry.
        if (isMoney)
        {
            BreakCost.transform.parent.gameObject.SetActiveSafe(true);
        }
        else
        {
            BreakCost.transform.parent.gameObject.SetActiveSafe(false);
        }
        MatGrid.Reposition();
    }

    //设置升星特效变化
    void setSfxStar()
    {
        for (int i = 0, size = sfx_star.Count; i < size; i++)
        {
            // Shows effect i when star i+1 was gained: oldlv 2 and newlv 4 light indices 2 and 3
            // only.
            if (i + 1 > oldlv && i + 1 <= newlv)
            {
                sfx_star[i].SetActiveSafe(true);
            }
            else
            {
                sfx_star[i].SetActiveSafe(false);
            }
        }
    }

    void refresh()
    {
        // Skipped during an upgrade clip so the view is not redrawn mid-animation. The clip's
        // callback runs Init itself.
        if (!isAni)
            Init(m_relic);
    }
    private void OnDestroy()
    {
        MainPlayer.Instance.fnUpdateUI -= refresh;
    }

    /// <summary>
    /// Waits the given number of seconds, then calls Fn if it is not null.
    /// </summary>
    IEnumerator waitAni(float second, System.Action Fn)
    {
        yield return new WaitForSeconds(second);
        if (Fn != null) Fn();
    }
}
