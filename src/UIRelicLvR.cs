/*
 * Drives a relic panel that shows either a level-up view or a level-break view, depending on
 * whether the relic currently needs a break. Init reloads the relic from the player's relic record
 * and fills the labels. It gets next-step attributes by briefly raising the level or break level
 * and then restoring it. The one-up, ten-up and break handlers check resources, lock the UI and
 * guide, and send a request. Their callback plays an animation and then re-runs Init after a
 * delay. refresh, hooked to MainPlayer's fnUpdateUI on the first Init, re-runs Init only while no
 * upgrade animation is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRelicLvR : MonoBehaviour
{
    public UIRelic m_UIRelic;
    public GameObject LvGo;
    public UIRelicSlot Lvslot;
    public UILabel LvName;
    public UILabel NowLv;
    public UILabel Newlv;
    public UILabel LvEffetc;
    public UILabel Rate;
    public UILabel oneCost;
    private NewGuideButton newGuideOneUPBtn;
    public UIButton oneUPBtn;
    public UIButton tenUPBtn;
    public UILabel LevelCost;
    public UILabel oldLvattr;
    public UILabel newLvattr;
    public UILabel NewLevel;
    public GameObject BreakGo;
    public UIRelicSlot Breakslot;
    public UILabel BreakName;
    public UILabel NowBreak;
    public UILabel NewBreak;
    public UILabel BreakEffect;
    public UILabel BreakCost;
    public UIButton BreakBtn;
    public UILabel oldbreakattr;
    public UILabel newbreakattr;
    public UIGrid MatGrid;
    public UILabel newMaxBreak;
    private Relic m_relic;
    /// <summary>
    /// Guards the one-time setup at the end of Init, so repeated Init calls do not add duplicate
    /// click delegates or fnUpdateUI subscriptions.
    /// </summary>
    private bool first = true;
    /// <summary>
    /// Set only by Init's level branch; the break branch leaves the previous value. When true, both
    /// upgrade handlers return immediately.
    /// </summary>
    private bool IsMax;
    private Animation ani;
    private List<ItemSlot> slotList = new List<ItemSlot>();
    private Dictionary<ItemAttribute, int> attrDict = new Dictionary<ItemAttribute, int>();
    private Vector3 nowlbPos = new Vector3(-99F, 0F);
    private Vector3 maxlbPos = new Vector3(-99F, 0F);
    /// <summary>
    /// True from sending an upgrade or break request until the delayed Init has run; while true,
    /// refresh skips Init so the animation is not overwritten.
    /// </summary>
    private bool isAni;
    /// <summary>
    /// Both flags are recomputed by setMat on each break-view Init and read by OnBreak to choose
    /// which shortfall to report.
    /// </summary>
    private bool HasBreakMat = true;
    private bool HasBreakCost = true;
    /// <summary>
    /// oldlv is captured before a level request and newlv after it; comparing them chooses the
    /// success or fail clip.
    /// </summary>
    private int oldlv;
    private int newlv;
    /// <summary>
    /// Animation clip names passed to PlayAndDelayCall on the shared Animation component.
    /// </summary>
    private string m_succs = "UIRelicLV_success_motion";
    private string m_failed = "UIRelicLV_fail_motion";
    private string m_break = "UIRelicLvBreak_motion";

    public void Init(Relic relic)
    {
        // Only the id of the argument is used; m_relic becomes the entry stored in the record, so
        // the temporary level changes below act on that shared entry.
        m_relic = MainPlayer.Instance.relicRecord.record[relic.id];
        if (m_relic.IsNeedLvBreak())
        {
            // The break view has no running animation, so locks left by an earlier upgrade are
            // released here.
            NewGuide.Instance.UnlockAll();
            m_UIRelic.UnLockAll();
            BreakGo.SetActiveSafe(true);
            LvGo.SetActiveSafe(false);
            // Hides the level-up success and fail effects that may still be active from a previous
            // level-up.
            transform.FindChild("LvUP/sfx_LV_success").gameObject.SetActive(false);
            transform.FindChild("LvUP/sfx_LV_fail").gameObject.SetActive(false);
            Breakslot.Init(m_relic);
            int mid = m_relic.getLevelBreakMid();
            setMat(MainPlayer.Instance.relicRecord.getBreakMatList(mid));    
            attrDict.Clear();
            // Raising levelBreakLv by one makes getRelicAttr return the post-break attributes,
            // e.g. 2 is computed as 3. The decrement at 74 must follow before the current
            // attributes are read, or the record keeps the raised value.
            m_relic.levelBreakLv += 1;
            NewBreak.text = string.Format(Localization.Get("UI290042"), m_relic.getnextBreakLevel());
            MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None, false);
			newbreakattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict,false);
			attrDict.Clear();
			m_relic.levelBreakLv -= 1;
			NowBreak.text = string.Format(Localization.Get("UI290042"), m_relic.level);
			MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic);
			oldbreakattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict);

            BreakName.text = m_relic.RelicName;
            BreakEffect.text = m_relic.DattrString();
        }
        else
        {
            BreakGo.SetActiveSafe(false);
            LvGo.SetActiveSafe(true);
            Lvslot.Init(m_relic);
            // An exact match with the maximum hides the next-level label, the next attributes and
            // the cost row, leaving only the current values.
            if (m_relic.getMaxLevel() == m_relic.level)
            {
                IsMax = true;
                Rate.text = Localization.Get("UI290012");
                attrDict.Clear();
                NowLv.text = "+" + m_relic.level;
                MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic, HeroData.EMainAttr.None,false);
                oldLvattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict,true);
                Newlv.gameObject.SetActiveSafe(false);
                newLvattr.gameObject.SetActiveSafe(false);
                LevelCost.transform.parent.gameObject.SetActiveSafe(false);
            }
            else
            {
                IsMax = false;
                Newlv.gameObject.SetActiveSafe(true);
                newLvattr.gameObject.SetActiveSafe(true);
                Rate.text = string.Format(Localization.Get("UI290011"), m_relic.getLevelRate());
                LevelCost.transform.parent.gameObject.SetActiveSafe(true);
                int cost = m_relic.getLevelCost();
                // The cost gets the redlb prefix when Dust is short. For example, a cost of 500
                // with 300 Dust shows the prefix before "500", while 600 Dust shows plain "500".
                LevelCost.text = (MainPlayer.Instance.Dust < cost ? Singleton<CUIManager>.Instance.redlb : string.Empty) + cost.ToString();
                attrDict.Clear();
                // Same temporary bump as the break branch: level 5 is raised to 6 to fill Newlv
                // and newLvattr, then lowered back to 5 at 114 for the current values.
                m_relic.level += 1;
                Newlv.text = "+" + m_relic.level;
                MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic);
                newLvattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict, false);
                attrDict.Clear();
                m_relic.level -= 1;
                NowLv.text = "+" + m_relic.level;
                MainPlayer.Instance.relicRecord.getRelicAttr(ref attrDict, m_relic);
                oldLvattr.text = MainPlayer.Instance.relicRecord.getAttrString(attrDict);
            }
            LvName.text = m_relic.RelicName;
            LvEffetc.text = m_relic.DattrString();
        }
        if (first)
        {
            first = false;
            ani = GetComponent<Animation>();
            // The guide wrapper is kept so a completed single upgrade can advance the guide step
            // through Next.
            newGuideOneUPBtn = NewGuideButton.AddNewGuideButton(oneUPBtn.gameObject, "Button", "UIRelicLvR", "PowerUp");
            oneUPBtn.onClick.Add(new EventDelegate(onOneUp));
            tenUPBtn.onClick.Add(new EventDelegate(onTenUp));
            BreakBtn.onClick.Add(new EventDelegate(OnBreak));
            // Removed again in OnDestroy; without that, MainPlayer would keep calling Init on a
            // destroyed panel.
            Singleton<MainPlayer>.Instance.fnUpdateUI += refresh;
        }
    }

    void onOneUp()
    {
        if (IsMax) return;
        // A shortfall opens the acquisition view for the missing cost instead of sending a
        // request.
        if (MainPlayer.Instance.Dust < m_relic.getLevelCost())
        {
            m_UIRelic.showRelicMatApproach(new List<Item>() { new Item(12, m_relic.getLevelCost()) });
            return;
        }
        // Recorded before the request so the callback can tell whether the level actually rose.
        oldlv = m_relic.level;
        m_UIRelic.LockAll();
        NewGuide.Instance.LockAll();
        // Hero power is read before and after the upgrade so ShowChessboardPower can display the
        // change.
        int oldpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
        isAni = true;
        MainPlayer.Instance.relicRecord.UpgradeRelicLevel(m_relic.id, 1, delegate()
        {
            // Re-reads the relic from the record, because the request callback is where the record
            // holds the result. For example, 4 to 5 plays the success clip, and 4 staying 4 plays
            // the fail clip.
            m_relic = MainPlayer.Instance.relicRecord.record[m_relic.id];
            newlv = m_relic.level;
            string str = newlv > oldlv ? m_succs : m_failed;

            // The first delegate re-inits the slot, then waits 0.75 seconds before rebuilding the
            // panel and clearing isAni. The second releases the locks, hides the effects and shows
            // the power change.
            StartCoroutine(ani.PlayAndDelayCall(str, 2, delegate()
            {
                Lvslot.Init(m_relic);
                StartCoroutine(waitAni(0.75f, delegate()
                {
                    Init(m_relic);
                    isAni = false;
                }));
            }, delegate()
            {
                NewGuide.Instance.UnlockAll();
                m_UIRelic.UnLockAll();
                transform.FindChild("LvUP/sfx_LV_success").gameObject.SetActive(false);
                transform.FindChild("LvUP/sfx_LV_fail").gameObject.SetActive(false);
                if (newGuideOneUPBtn != null)
                    newGuideOneUPBtn.Next();
                int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
            }));
            // These run as soon as the animation coroutine starts, without waiting for it, so
            // NewLevel already shows the new level during the clip.
            NewLevel.text = "+" + m_relic.level.ToString();
            m_UIRelic.Refresh();
        });
    }

    /// <summary>
    /// Same flow as onOneUp with a count of 10, but it does not advance the guide button.
    /// </summary>
    void onTenUp()
    {
        if (IsMax) return;
        // Only the cost of a single level is checked before asking for ten levels.
        if (MainPlayer.Instance.Dust < m_relic.getLevelCost())
        {
            m_UIRelic.showRelicMatApproach(new List<Item>() { new Item(12, m_relic.getLevelCost()) });
            return;
        }
        oldlv = m_relic.level;
        m_UIRelic.LockAll();
        NewGuide.Instance.LockAll();
        int oldpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
        isAni = true;
        MainPlayer.Instance.relicRecord.UpgradeRelicLevel(m_relic.id, 10, delegate()
        {
            m_relic = MainPlayer.Instance.relicRecord.record[m_relic.id];
            newlv = m_relic.level;
            string str = newlv > oldlv ? m_succs : m_failed;
            StartCoroutine(ani.PlayAndDelayCall(str, 2, delegate()
            {
                Lvslot.Init(m_relic);
                StartCoroutine(waitAni(0.75f, delegate()
                {
                    Init(m_relic);
                    isAni = false;
                }));
            }, delegate()
            {
                NewGuide.Instance.UnlockAll();
                m_UIRelic.UnLockAll();
                transform.FindChild("LvUP/sfx_LV_success").gameObject.SetActive(false);
                transform.FindChild("LvUP/sfx_LV_fail").gameObject.SetActive(false);
                int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
            }));
            NewLevel.text = "+" + m_relic.level.ToString();
            m_UIRelic.Refresh();
        });
    }

    void OnBreak()
    {
        // Uses the flags from the latest setMat call; missing materials are reported before
        // missing money.
        if (!HasBreakMat)
        {
            m_UIRelic.showRelicMatApproach(MainPlayer.Instance.relicRecord.getBreakMatList(m_relic.getLevelBreakMid()));
            return;
        }
        if (!HasBreakCost)
        {
            CUIManager.Instance.ShowNoCoinDialog();
            return;
        }
        m_UIRelic.LockAll();
        NewGuide.Instance.LockAll();
        int oldpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
        isAni = true;
        MainPlayer.Instance.relicRecord.RelicLevelBreak(m_relic.id, delegate()
        {
            // NewBreak was filled by Init with the next break level, so it is copied here before
            // Init overwrites it.
            newMaxBreak.text = NewBreak.text;
            StartCoroutine(ani.PlayAndDelayCall(m_break, 2, delegate()
            {
                Lvslot.Init(m_relic);
                // Unlike level-up there is no extra wait, and the parent panel is refreshed only
                // after the rebuild.
                StartCoroutine(waitAni(0f, delegate()
                {
                    Init(m_relic);
                    isAni = false;
                    m_UIRelic.Refresh();
                }));
            }, delegate() {
                NewGuide.Instance.UnlockAll();
                m_UIRelic.UnLockAll();
                transform.FindChild("LvUP/sfx_LV_success").gameObject.SetActive(false);
                transform.FindChild("LvUP/sfx_LV_fail").gameObject.SetActive(false);
                int newpower = MainPlayer.Instance.Heros.GetHero(10101).GetOtherAddPower();
                CUIManager.Instance.ShowChessboardPower(oldpower, newpower);
            }));
        });
    }

    #region Gressr

    /// <summary>
    /// Fills MatGrid from a pooled slotList that grows but never shrinks. Slot indices always match
    /// item indices, so each money entry also holds a slot, kept hidden, and its amount goes to
    /// BreakCost instead.
    /// </summary>
    void setMat(List<Item> itemlist)
    {

        UnityEngine.Object itemslotPrefab = Resources.Load("UILocal/Prefabs/ItemSlot");
        HasBreakMat = true;
        HasBreakCost = true;
        bool hasCost = false;
        // Growth branch. For example, with 2 pooled slots and 3 items (money, then two materials),
        // slot 0 is hidden for the money, slot 1 is reused, and slot 2 is created.
        if (itemlist.Count > slotList.Count)
        {
            for (int i = 0; i < itemlist.Count; i++)
            {
                if (itemlist[i].Type == ItemType.MONEY)
                {
                    // BreakCost is reset at each money entry, so if the list holds several, the
                    // label shows only the last one.
                    BreakCost.text = string.Empty;
                    if (MainPlayer.Instance.GetMoney(MainPlayer.TabletoMoneyType(itemlist[i].tableID)) < itemlist[i].Amount)
                    {
                        BreakCost.text += Singleton<CUIManager>.Instance.redlb;
                        HasBreakCost = false;
                    }
                    BreakCost.text += itemlist[i].Amount.ToString();
                    hasCost = true;
                    if (i >= slotList.Count)
                    {
                        ItemSlot costslot = NGUITools.AddChild<ItemSlot>(MatGrid.gameObject, itemslotPrefab as GameObject);
                        costslot.gameObject.transform.localScale = new Vector3(0.7f, 0.7f);
                        slotList.Add(costslot);
                    }
                    slotList[i].gameObject.SetActiveSafe(false);
                }
                else
                {
                    if (i < slotList.Count)
                    {
                        slotList[i].gameObject.SetActiveSafe(true);
                        slotList[i].SetItem(itemlist[i]);
                    }
                    else
                    {
                        ItemSlot newslot = NGUITools.AddChild<ItemSlot>(MatGrid.gameObject, itemslotPrefab as GameObject);
                        newslot.gameObject.transform.localScale = new Vector3(0.7f, 0.7f);
                        newslot.SetItem(itemlist[i]);
                        slotList.Add(newslot);
                    }
                    // The red prefix is added after SetItem has written the amount, and the slot
                    // is grayed to mark the shortfall.
                    if (MainPlayer.Instance.GetItemAmountByID(itemlist[i].tableID) < itemlist[i].Amount)
                    {
                        HasBreakMat = false;
						slotList[i].Gray();
						slotList[i].ItemAmount.text = Singleton<CUIManager>.Instance.redlb + slotList[i].ItemAmount.text;
                    }
                    else
                    {
						slotList[i].Gray(false);
						slotList[i].ItemAmount.text = slotList[i].ItemAmount.text;
                    }
                }
            }
        }
        else
        {
            // Reuse branch: pooled slots past the end of the list are hidden rather than
            // destroyed.
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i < itemlist.Count)
                {
                    if (itemlist[i].Type == ItemType.MONEY)
                    {
                        BreakCost.text = string.Empty;
                        if (MainPlayer.Instance.GetMoney(MainPlayer.TabletoMoneyType(itemlist[i].tableID)) < itemlist[i].Amount)
                        {
                            BreakCost.text += Singleton<CUIManager>.Instance.redlb;
                            HasBreakCost = false;
                        }
						BreakCost.text += itemlist[i].Amount.ToString();
                        hasCost = true;
                        slotList[i].gameObject.SetActiveSafe(false);
                    }
                    else
                    {
                        slotList[i].gameObject.SetActiveSafe(true);
                        slotList[i].SetItem(itemlist[i]);
                        if (MainPlayer.Instance.GetItemAmountByID(itemlist[i].tableID) < itemlist[i].Amount)
                        {
                            HasBreakMat = false;
							slotList[i].Gray();
							slotList[i].ItemAmount.text = Singleton<CUIManager>.Instance.redlb + slotList[i].ItemAmount.text;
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
                    slotList[i].gameObject.SetActiveSafe(false);
                }
            }
        }
        // The cost row is shown only if the list contained a money entry.
        if (hasCost)
        {
            BreakCost.transform.parent.gameObject.SetActiveSafe(true);
        }
        else
        {
            BreakCost.transform.parent.gameObject.SetActiveSafe(false);
        }
        // Needed after slots are shown or hidden, so the grid closes the gaps.
        MatGrid.Reposition();
    }

    #endregion

    void refresh()
    {
        if (isAni == false)
            Init(m_relic);
    }

    void OnDestroy()
    {
        Singleton<MainPlayer>.Instance.fnUpdateUI -= refresh;
    }

    /// <summary>
    /// Runs Fn after the given delay; a null Fn just ends the coroutine.
    /// </summary>
    IEnumerator waitAni(float second,Action Fn)
    {
        yield return new WaitForSeconds(second);
        if (Fn != null)
            Fn();
    }
}
