/*
 * Shows the results of repeated clears of a level. setUI builds, under the scroll view, one trophy
 * panel per run, then a clear-summary panel and an extra-reward panel, credits the items to the
 * player, and hides every panel and slot. OnShowUI and OnShowItem then take turns through tween
 * and spring callbacks: they reveal the panels one at a time and each panel's slots one by one,
 * and begin scrolling once the total height passes 520. springobj, springpos and itemobj share one
 * index per panel. OnBreak skips the animation, OnUndo closes the window and runs onRefsh, and the
 * again button queues m_aAgain(count).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRaids : CUIWindow
{
    public UIScrollView scroll;

    /// <summary>
    /// Local position for the next panel; each panel placed in setUI moves it down by that panel's
    /// widget height.
    /// </summary>
    public Vector3 battlepos = new Vector3(0f, 0f, 0f);

    public SpringPanel spring;

    public GameObject scrollprent;

    /// <summary>
    /// Height of each panel as a y vector, in the same order as springobj; the heights are summed
    /// and checked against 520 to decide when to scroll.
    /// </summary>
    private List<Vector3> springpos = new List<Vector3>();

    private List<GameObject> springobj = new List<GameObject>();

    /// <summary>
    /// For each panel, the child objects that are revealed one by one after it appears; index
    /// matches springobj.
    /// </summary>
    private List<List<GameObject>> itemobj = new List<List<GameObject>>();

    public UIButton breakBtn;

    private CUIManager uiManager;

    private CommonData commonManager;

    private MainPlayer playerManager;

    private int m_iOldLevel;

    private int m_iNewLevel;

    private object Trophy;

    /// <summary>
    /// Index of the panel being revealed; it starts at -1 so the first OnShowUI increments it to 0.
    /// </summary>
    private int i = -1;

    private object itemsolt;

    /// <summary>
    /// True until the summed height first passes 520, which is when the spring target's starting
    /// point is computed.
    /// </summary>
    private bool frist = true;

    public int count;

    public System.Action<int> m_aAgain;

    public System.Action onRefsh;

    /// <summary>
    /// Set by OnBreak; once true, OnShowUI and OnShowItem return at once, so pending Invoke or
    /// tween callbacks do nothing.
    /// </summary>
    private bool _break;

    /// <summary>
    /// Index of the slot being revealed in the current panel; set back to -1 between panels.
    /// </summary>
    private int c = -1;

    /// <summary>
    /// Sum of the heights of the panels revealed so far.
    /// </summary>
    private float a = 0f;

    /// <summary>
    /// Loads the Trophy and ItemSlot prefabs that setUI instantiates, so this must run before
    /// setUI.
    /// </summary>
    public override void Initialize()
    {
        breakBtn.onClick.Add(new EventDelegate(OnBreak));
        uiManager = Singleton<CUIManager>.Instance;
        commonManager = CommonData.Instance;
        playerManager = Singleton<MainPlayer>.Instance;
        Trophy = Resources.Load("UILocal/Prefabs/Battle/Trophy");
        itemsolt = Resources.Load("UILocal/Prefabs/ItemSlot");
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/Raids";
    }

    /// <summary>
    /// Closes the window, then runs onRefsh if one is set; always reports the undo as handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();

        if (onRefsh != null)
        {
            onRefsh();
        }
        return true;
    }

    /// <summary>
    /// itemlist holds one item list per run. Rewards are credited to playerManager here, while the
    /// panels are built, not when they are revealed.
    /// </summary>
    public void setUI(int oldLevel, int newLevel, List<List<Item>> itemlist, List<Item> ExAddItem, int LevelID, int exp)
    {
        m_iOldLevel = oldLevel;
        m_iNewLevel = newLevel;
        // Sums amounts by item ID over all runs, so each ID is added to the player once with its
        // total.
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        for (int i = 0; i < itemlist.Count; i++)
        {
            Func<GameObject> evaluator = null;
            GameObject trophyItem = null;
            if (evaluator == null)
            {
                evaluator = (Func<GameObject>)(() => NGUITools.AddChild(scroll.gameObject, Trophy as GameObject));
            }
            trophyItem = evaluator();
            // The position is set before the null check below, so a null instance would fail here.
            trophyItem.transform.localPosition = battlepos;
            if (!(trophyItem == null))
            {
                scroll.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth;
                RaidsRewardCtrl component = trophyItem.GetComponent<RaidsRewardCtrl>();
                // The run number is printed with two digits, so the first run (i = 0) shows "01".
                component.levelCount.text = Localization.Get("UI20029").Replace("%count", (i + 1).ToString("00"));
                int num = 0;
                List<GameObject> list = new List<GameObject>();
                int num2 = 0;
                Func<GameObject> evaluator2 = null;
                for (int j = 0; j < itemlist[i].Count; j++)
                {
                    Item item = itemlist[i][j];
                    // Items of non-zero Type get a slot and go into the totals. Type 0 items with
                    // ID "1" only add to the getMoney label, and other Type 0 items are skipped.
                    if (item.Type != 0)
                    {
                        if (evaluator2 == null)
                        {
                            evaluator2 = (Func<GameObject>)(() => NGUITools.AddChild(component.itemgrid.gameObject, itemsolt as GameObject));
                        }
                        ItemSlot component2 = evaluator2().GetComponent<ItemSlot>();
                        component2.transform.localPosition = Vector3.zero;
                        component2.transform.localScale = new Vector3(0.85f, 0.85f);
                        component2.SetItem(item, true, ItemSlotType.None, false);
                        list.Add(component2.gameObject);
                        // The slot starts hidden at zero scale with its collider off; OnShowItem
                        // tweens it up to 0.85 later.
                        component2.gameObject.transform.localScale = Vector3.zero;
                        component2.gameObject.SetActiveSafe(false);
                        component2.collider.enabled = false;
                        num++;
                        if (dictionary.ContainsKey(item.ID))
                        {
                            dictionary[item.ID] += item.Amount;
                        }
                        else
                        {
                            dictionary.Add(item.ID, item.Amount);
                        }
                    }
                    else if (item.ID == "1")
                    {
                        num2 += item.Amount;
                    }
                }
                component.getMoney.text = num2.ToString();
                // Experience is split evenly over the runs with integer division: exp 301 over 3
                // runs shows 100 each.
                component.getExp.text = (exp / itemlist.Count).ToString();
                int num3;
                // Number of rows at six slots per row, rounded up: 7 slots give 2 rows, so the
                // background and widget grow by 180; 0 slots add nothing.
                if (num % 6 == 0)
                {
                    num3 = num / 6;
                }
                else
                {
                    num3 = num / 6 + 1;
                }
                component.background.height = (int)component.background.localSize.y + 90 * num3;
                component.wigdet.height = (int)component.wigdet.localSize.y + 90 * num3;
                battlepos = new Vector3(trophyItem.transform.localPosition.x, trophyItem.transform.localPosition.y - trophyItem.GetComponent<UIWidget>().localSize.y, trophyItem.transform.localPosition.z);
                springobj.Add(trophyItem);
                springpos.Add(new Vector3(0f, trophyItem.GetComponent<UIWidget>().localSize.y, 0f));
                trophyItem.SetActiveSafe(false);
                trophyItem.collider.enabled = false;
                itemobj.Add(list);
            }
        }
        // Credits the merged totals after every run has been read.
        foreach (KeyValuePair<string, int> item2 in dictionary)
        {
            playerManager.AddItem(item2.Key, item2.Value, false);
        }
        GameObject gameObject = NGUITools.AddChild(scroll.gameObject, Resources.Load("UILocal/Prefabs/Battle/RaidsSuccess") as GameObject);
        if (gameObject != null)
        {
            gameObject.transform.localPosition = battlepos;
            List<GameObject> list2 = new List<GameObject>();
            GameObject gameObject2 = gameObject.transform.FindChild("ClearSprite").gameObject;
            UILabel component3 = gameObject.transform.Find("ClearSprite/Success").GetComponent<UILabel>();
            // Cave levels use different clear text, both here and on the again button below.
            if (BattleInfo.getLevelBattleType(LevelID) == Game.BattleType.Cave)
            {
                component3.text = Localization.Get("UI20051");
            }
            else
            {
                component3.text = Localization.Get("UI20026");
            }
            // The target item block appears only when a raid target is set for this same level.
            if (Singleton<BattleInfo>.Instance.RaidsTargetItem != null && Singleton<BattleInfo>.Instance.RaidsLevelID == LevelID)
            {
                ItemSlot component2 = NGUITools.AddChild(gameObject.transform.Find("ClearSprite/TargetItem/item").gameObject, itemsolt as GameObject).GetComponent<ItemSlot>();
                // A NewEquip target is replaced in BattleInfo by a new Item whose ID is its
                // tableID followed by "01", amount 1 (tableID 123 gives "12301").
                if (Singleton<BattleInfo>.Instance.RaidsTargetItem.Type == ItemType.NewEquip)
                {
                    Singleton<BattleInfo>.Instance.RaidsTargetItem = new Item(Singleton<BattleInfo>.Instance.RaidsTargetItem.tableID.ToString() + "01", 1);
                }
                component2.SetItem(Singleton<BattleInfo>.Instance.RaidsTargetItem, true, ItemSlotType.None, true);
                component2.ItemAmount.transform.gameObject.SetActiveSafe(false);
                UILabel component4 = gameObject.transform.Find("ClearSprite/TargetItem/Label").GetComponent<UILabel>();
                int itemAmountByTableID = Singleton<MainPlayer>.Instance.GetItemAmountByTableID(Singleton<BattleInfo>.Instance.RaidsTargetItem);
                component4.text = Singleton<BattleInfo>.Instance.RaidsTargetItem.ColorName + ":";
                // With a target amount, the label shows owned/target, green when reached and red
                // otherwise (3 owned of 5 gives red "3/5"). Without one, it shows only the owned
                // count.
                if (Singleton<BattleInfo>.Instance.RaidsTargetItemAmount != 0)
                {
                    if (itemAmountByTableID >= Singleton<BattleInfo>.Instance.RaidsTargetItemAmount)
                    {
                        component4.text += Singleton<CUIManager>.Instance.greenlb + itemAmountByTableID + "/" + Singleton<BattleInfo>.Instance.RaidsTargetItemAmount;
                    }
                    else
                    {
                        component4.text += Singleton<CUIManager>.Instance.redlb + itemAmountByTableID + "/" + Singleton<BattleInfo>.Instance.RaidsTargetItemAmount;
                    }
                }
                else
                {
                    component4.text += itemAmountByTableID.ToString();
                }
            }
            else
            {
                // With no target, the success label is moved and the TargetItem group is hidden.
                component3.transform.localPosition = new Vector3(0f, -11f);
                gameObject.transform.Find("ClearSprite/TargetItem").gameObject.SetActiveSafe(false);
            }
            // Only the ClearSprite child is scaled in as this panel's item; the panel itself is
            // shown through springobj.
            gameObject2.transform.localScale = Vector3.zero;
            list2.Add(gameObject2);
            itemobj.Add(list2);
            springobj.Add(gameObject);
            springpos.Add(new Vector3(0f, gameObject.GetComponent<UIWidget>().localSize.y, 0f));
            gameObject.SetActiveSafe(false);
            gameObject.collider.enabled = false;
            battlepos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y - gameObject.GetComponent<UIWidget>().localSize.y, gameObject.transform.localPosition.z);
        }
        GameObject gameObject3 = NGUITools.AddChild(scroll.gameObject, Resources.Load("UILocal/Prefabs/Battle/RaidsAdditionalReward") as GameObject);
        if (gameObject3 != null)
        {
            gameObject3.transform.localPosition = battlepos;
            RaidsExAdd component5 = gameObject3.GetComponent<RaidsExAdd>();
            List<GameObject> list3 = new List<GameObject>();
            component5.Scrollprent.transform.parent.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;
            // Dragging the scroll from a slot stays on only when there are more than five extra
            // items.
            bool active = ExAddItem.Count > 5;
            foreach (Item exItem in ExAddItem)
            {
                // Extra items are credited one entry at a time, without merging duplicate IDs.
                playerManager.AddItem(exItem.ID, exItem.Amount, false);
                GameObject gameObject4;
                Func<GameObject> evaluator3 = delegate
                {
                    return NGUITools.AddChild(component5.Scrollprent, itemsolt as GameObject);
                };
                gameObject4 = ((evaluator3 != null) ? evaluator3() : null);
                ItemSlot component6 = gameObject4.GetComponent<ItemSlot>();
                component6.transform.localPosition = Vector3.zero;
                component6.transform.localScale = new Vector3(0.85f, 0.85f);
                component6.SetItem(exItem, true, ItemSlotType.None, false);
                if (!active)
                {
                    component6.GetComponent<UIDragScrollView>().enabled = false;
                }
                list3.Add(component6.gameObject);
                component6.gameObject.transform.localScale = Vector3.zero;
                component6.gameObject.SetActiveSafe(false);
                component6.collider.enabled = false;
            }
            UILabel componentInChildren = component5.AgainBtn.transform.GetComponentInChildren<UILabel>();
            if (BattleInfo.getLevelBattleType(LevelID) == Game.BattleType.Cave)
            {
                componentInChildren.text = Localization.Get("UI20053");
            }
            else
            {
                componentInChildren.text = Localization.Get("UI20044");
            }
            // Again adds m_aAgain(count) to onDestroy and then closes through OnUndo, so the retry
            // is not called directly here.
            component5.AgainBtn.onClick.Add(new EventDelegate(delegate
            {
                onDestroy.Add(delegate
                {
                    m_aAgain(count);
                });
                OnUndo();
            }));
            component5.OKBtn.onClick.Add(new EventDelegate(delegate
            {
                OnUndo();
            }));
            itemobj.Add(list3);
            springobj.Add(gameObject3);
            // This panel uses a fixed height of 225 rather than its widget size.
            springpos.Add(new Vector3(0f, 225f, 0f));
            gameObject3.SetActiveSafe(false);
            gameObject3.collider.enabled = false;
            // Starts the reveal after half a second; this happens only when the extra-reward panel
            // was created.
            Invoke("OnShowUI", 0.5f);
        }
        Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eItem);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eLegion);
    }

    private void OnShowUI()
    {
        if (_break)
            return;
        i++;
        // After the last panel, it turns on every collider, hides the skip button and checks for a
        // level-up.
        if (i >= springobj.Count)
        {
            for (int j = 0; j < springobj.Count; j++)
            {
                springobj[j].collider.enabled = true;
            }
            for (int num = 0; num < i; num++)
            {
                for (int k = 0; k < itemobj[num].Count; k++)
                {
                    itemobj[num][k].collider.enabled = true;
                }
            }
            breakBtn.gameObject.SetActiveSafe(false);
            _OnFinished();
            return;
        }
        springobj[i].SetActiveSafe(true);
        TweenScale.Begin(springobj[i], 0.3f, new Vector3(1f, 1f, 1f));
        a += springpos[i].y;
        // While the shown panels fit within 520, the scroll is reset and locked, and the next slot
        // reveal starts when the panel's scale tween ends.
        if (a <= 520f)
        {
            scroll.ResetPosition();
            spring.enabled = true;
            springobj[i].GetComponent<TweenScale>().onFinished.Add(new EventDelegate(OnShowItem));
            scroll.enabled = false;
        }
        if (!(a > 520f))
        {
            return;
        }
        // On the first overflow, the target is set from the height before this panel. With heights
        // 300 and 300, a = 600 at i = 1, the start is 600 − 300 − 350 + 26 = −24, and adding 300
        // below gives 276.
        if (frist)
        {
            frist = false;
            scroll.enabled = true;
            spring.target = new Vector3(0f, a - springpos[i].y - 350f + 26f, 0f);
        }
        // Each panel past the limit moves the target by its own height, and the spring's finish,
        // not the tween, starts the slot reveal.
        spring.target += springpos[i];
        spring.enabled = true;
        spring.onFinished = OnShowItem;
    }

    private void OnShowItem()
    {
        if (_break)
        {
            return;
        }
        // Each call shows the next slot with a 0.1 s tween that calls this method again when it
        // ends. Once the panel's slots are used up, c resets and the next panel is scheduled after
        // 0.1 s.
        c++;
        // If the panel index is past the end of itemobj, it enables all colliders and hides the
        // skip button.
        if (i >= itemobj.Count)
        {
            for (int j = 0; j < springobj.Count; j++)
            {
                springobj[j].collider.enabled = true;
            }
            for (int num = 0; num < i; num++)
            {
                for (int k = 0; k < itemobj[num].Count; k++)
                {
                    itemobj[num][k].collider.enabled = true;
                }
            }
            breakBtn.gameObject.SetActiveSafe(false);
        }
        else if (c >= itemobj[i].Count)
        {
            c = -1;
            Invoke("OnShowUI", 0.1f);
        }
        else
        {
            itemobj[i][c].SetActiveSafe(true);
            TweenScale.Begin(itemobj[i][c], 0.1f, new Vector3(0.85f, 0.85f, 0.85f));
            itemobj[i][c].GetComponent<TweenScale>().onFinished.Add(new EventDelegate(OnShowItem));
        }
    }

    /// <summary>
    /// Skips the animation: shows every panel and slot at final scale with colliders on. It
    /// rebuilds the spring target with the same 520 rule as OnShowUI, scrolling only if the total
    /// height passes 520, then checks for a level-up.
    /// </summary>
    private void OnBreak()
    {
        _break = true;
        for (int i = 0; i < springobj.Count; i++)
        {
            springobj[i].SetActiveSafe(true);
            springobj[i].collider.enabled = true;
        }
        for (int j = 0; j < itemobj.Count; j++)
        {
            for (int k = 0; k < itemobj[j].Count; k++)
            {
                GameObject gameObject = itemobj[j][k];
                gameObject.SetActiveSafe(true);
                gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
                gameObject.collider.enabled = true;
            }
        }
        float num = 0f;
        frist = true;
        Vector3 target = Vector3.zero;
        for (int l = 0; l < springpos.Count; l++)
        {
            num += springpos[l].y;
            if (!(num > 520f))
            {
                continue;
            }
            if (frist)
            {
                frist = false;
                scroll.enabled = true;
                target = new Vector3(0f, num - springpos[l].y - 350f + 26f, 0f);
            }
            target += springpos[l];
        }
        if (num > 520f)
        {
            spring.target = target;
            spring.enabled = true;
        }
        breakBtn.gameObject.SetActiveSafe(false);
        _OnFinished();
    }

    /// <summary>
    /// The level-up window opens only when the level changed during the raids.
    /// </summary>
    private void _OnFinished()
    {
        if (m_iOldLevel != m_iNewLevel)
        {
            uiManager.ShowLevelUp(m_iOldLevel, m_iNewLevel, null);
        }
    }

    /// <summary>
    /// Does the same as the again button's handler.
    /// </summary>
    private void bug()
    {
        onDestroy.Add(delegate
        {
            m_aAgain(count);
        });
        OnUndo();
    }

    /// <summary>
    /// Does the same as the OK button's handler.
    /// </summary>
    private void buh()
    {
        OnUndo();
    }
}
