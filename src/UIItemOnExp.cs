/*
 * Lets the player spend one EXP item on their active heroes, either one unit per tap or repeatedly
 * while a hero's button is held. Initialize collects the active heroes, and MakeBroad binds them
 * two per row into a recycling wrap grid, wiring each slot's press, release and click. A press
 * arms the hold through AddHeroExp. Update then keeps calling StartAddExpToHero, and a release or
 * a successful tap calls SendToServer to end the batch. Each unit is removed from the local
 * inventory at once and tallied per hero in uselist, which OnUndo hands to MainPlayer when the
 * window closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using System.Linq;

public class UIItemOnExp : CUIWindow
{

    public Action callback;
    public UIButton Btn_Close;

    public UILabel Label_Notice;

    public UIWrapContent WrapContent;
    public UIPanel scrollviewpanel;
    public UIScrollView scrollview;
    public List<HeroExpGridCtrl> HeroExpGridCtrls;


    /// <summary>
    /// Heroes in display order; in row r, slot 0 shows entry 2·|r| and slot 1 shows entry 2·|r|+1.
    /// </summary>
    List<Hero> HeroList = new List<Hero>();
    private string ItemID;
    /// <summary>
    /// Items left before the current hold batch; SendToServer subtracts each finished batch from
    /// it.
    /// </summary>
    private int ItemAmount;
    private int ItemExp;
    private int HeroNum;



    /// <summary>
    /// Units spent per hero ID while the window is open; for example, three taps on hero 12 give
    /// {12: 3}. OnUndo sends it in one call.
    /// </summary>
    public Dictionary<int, int> uselist = new Dictionary<int, int>();
    /// <summary>
    /// Units spent in the current batch only. The stock check compares ExpUsedNum + 1 with
    /// ItemAmount, so with ItemAmount 3 and two units used a third is allowed, and a fourth is
    /// refused.
    /// </summary>
    private int ExpUsedNum;


    private bool StartAddExp;
    private Hero TargetHero;
    private UIBlock_HeroExp _TargetBlock;
    /// <summary>
    /// Frames since the hold began. While it is nonzero a hold is running, and AddHeroExp will not
    /// retarget.
    /// </summary>
    private int counter = 0;
    void Update()
    {
        // While a hold is armed, IsPressTimer gets the count of earlier frames minus one and
        // decides whether this frame applies another unit. The counter is only advanced after that
        // check.
        if (StartAddExp)
            if (IsPressTimer(counter - 1))
                StartAddExpToHero(TargetHero, _TargetBlock);

        if (StartAddExp)
            counter++;
    }


    public override void Initialize()
    {
        Label_Notice.text = Localization.Get("UI50025");

        uselist.Clear();
        // Keeps the scroll view's panel drawn one depth above the window's own panel.
        scrollviewpanel.depth = GetComponent<UIPanel>().depth + 1;
        Btn_Close.onClick.Clear();
        Btn_Close.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));

        // Only active heroes are offered; HeroNum caches their count for the grid layout.
        foreach (var h in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
            HeroList.Add(h);
        HeroNum = HeroList.Count;

        MakeBroad();
    }


    public void SetMainItem(Item _item)
    {
        ItemID = _item.ID;
        ItemAmount = _item.Amount;
        ItemExp = _item.ExtentionValue;
    }


    /// <summary>
    /// Arms the hold for a hero and block. A press that arrives while counter is nonzero is
    /// ignored, so the running hold keeps its target.
    /// </summary>
    public void AddHeroExp(Hero _hero, UIBlock_HeroExp _block)
    {
        if (counter != 0) return;
        StartAddExp = true;
        TargetHero = _hero;
        _TargetBlock = _block;
    }
    /// <summary>
    /// Applies one unit to a hero and returns whether it was applied. It refuses, with a message,
    /// when the batch would exceed the stock or when Hero.AddExp rejects the gain at the player's
    /// max hero level. On success it records the hero in uselist, removes one item from the
    /// inventory, floats a label over the block, plays a sound, updates the block's EXP display and
    /// shows the power change on a level-up.
    /// </summary>
    public bool StartAddExpToHero(Hero _hero, UIBlock_HeroExp _block)
    {
        if (ExpUsedNum + 1 > ItemAmount)
        {
            string ok = Localization.Get("UI1003");
            Singleton<CUIManager>.Instance.ShowMessage(
                Localization.Get("UI20635"),
                ok,
                ok);
            return false;
        }

        int nowlevel = _hero.m_iLevel;

        if (!_hero.AddExp(ItemExp, Singleton<MainPlayer>.Instance.HeroMaxLevel()))
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80070"));
            return false;
        }

        if (uselist.ContainsKey(_hero.m_iHeroID))
            uselist[_hero.m_iHeroID]++;
        else
            uselist.Add(_hero.m_iHeroID, 1);

        // The number is the unit's position in the current batch after incrementing, so the third
        // unit of a hold shows "+X3".
        string islevelup = "X" + (++ExpUsedNum).ToString();
        Singleton<MainPlayer>.Instance.DeleteItem(ItemID, 1, true);

        GameObject go = new GameObject("UILabel");
        go.transform.parent = _block.transform; ;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        var label = go.AddComponent<UILabel>();
        // The font comes from the NormalFont prefab's UIFont. The label sits one depth above the
        // block's EXP text and takes the block's layer.
        label.bitmapFont = ((GameObject)Resources.Load("Font/NormalFont", typeof(GameObject))).GetComponent<UIFont>();
        label.text = "+" + islevelup;
        label.fontSize = 30;
        label.color = Color.white;
        label.effectStyle = UILabel.Effect.Shadow;
        label.effectColor = Color.black;
        label.depth = _block.ExpAmount.depth + 1;
        label.gameObject.layer = _block.gameObject.layer;

        // The label rises 40 units over one second, then the finish handler destroys it.
        TweenPosition tp = go.AddComponent<TweenPosition>();
        tp.from = new Vector3(0, 0, 0);
        tp.to = new Vector3(0, 40, 0);
        tp.duration = 1.0f;
        tp.method = UITweener.Method.EaseOut;
        tp.onFinished.Add(new EventDelegate(() =>
        {
            if (go != null) Destroy(go);
        }));
        tp.PlayForward();

        Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_HeroDate_USEXP");

        _block.AddExp(ItemExp);

        // The "before" power comes from a copy set one level below the new level, so a gain from
        // level 9 to 10 compares level-9 power with level-10 power.
        if (_hero.m_iLevel > nowlevel)
        {
            Hero showhero = new Hero(_hero);
            showhero.m_iLevel = _hero.m_iLevel - 1;
            showhero.RefreshPower();
            Singleton<CUIManager>.Instance.ShowForce(showhero.Power, _hero.Power);
            _block.HeroIcon.PlayLevelUp(false);
        }
        return true;
    }
    /// <summary>
    /// Ends a hold batch: stops Update's repeats, folds the batch count into ItemAmount (10 left
    /// and 4 used leaves 6) and clears the target. If AddHeroExp set no target, it returns and
    /// leaves the batch state unchanged.
    /// </summary>
    public void SendToServer()
    {
        if (TargetHero == null) return;
        counter = 0;
        StartAddExp = false;
        ItemAmount -= ExpUsedNum;
        ExpUsedNum = 0;
        TargetHero = null;
    }
    public void MakeBroad()
    {
        #region 清楚不需要的格子
        // Hides slots past the hero count. shown advances twice per row, so with 3 heroes row 0
        // shows both slots, row 1 shows only Item0, and later rows show none.
        int shown = 0;
        foreach (var grid in HeroExpGridCtrls)
        {
            grid.Item0.gameObject.SetActiveSafe(shown++ < HeroNum);
            grid.Item1.gameObject.SetActiveSafe(shown++ < HeroNum);
        }
        #endregion
        // With no heroes the wrap content is left unconfigured.
        if (HeroNum == 0) return;
        double GridHeigh = HeroNum / 2.0;
        // Rows use indices 0 down to -(ceil(HeroNum / 2) - 1). For 5 heroes that is ceil(2.5) = 3
        // rows, with indices 0, -1 and -2.
        WrapContent.minIndex = -(int)(Math.Ceiling(GridHeigh) - 1);
        WrapContent.maxIndex = 0;
        WrapContent.onInitializeItem = (go, Wrap, index) =>
        {
            HeroExpGridCtrl ctrl = go.GetComponent<HeroExpGridCtrl>();
            // Turns a row index into its first hero index: row -2 gives hero 4, and that row's
            // Item1 would be hero 5.
            int _index = Mathf.Abs(index) * 2;

            #region 设置每个格子的内容

            // This callback runs each time the wrap recycles a row. The drag component is added
            // only if absent, and the button lists are cleared before rebinding, so handlers from
            // earlier rows do not stack.
            if (_index < HeroNum)
            {
                var drag0 = ctrl.Item0.GetComponent<UIDragScrollView>();
                if (drag0 == null)
                    drag0 = ctrl.Item0.gameObject.AddComponent<UIDragScrollView>();
                drag0.scrollView = scrollview;
                ctrl.Item0.gameObject.SetActiveSafe(true);
                ctrl.Item0.SetHero(HeroList[_index]);
                // The hero icon's collider is switched off so the icon itself does not take
                // touches.
                ctrl.Item0.HeroIcon.GetComponent<BoxCollider>().enabled = false;

                var button0 = ctrl.button0;
                button0.onPress.Clear();
                button0.onPressOut.Clear();
                button0.onClick.Clear();
                // A tap applies one unit and, if it was applied, closes the batch; a press arms a
                // hold and a release ends it.
                button0.onClick.Add(new EventDelegate(() =>
                {
                    if (StartAddExpToHero(HeroList[_index], ctrl.Item0))
                        SendToServer();
                }));
                button0.onPress.Add(new EventDelegate(() =>
                {
                    AddHeroExp(HeroList[_index], ctrl.Item0);
                }));
                button0.onPressOut.Add(new EventDelegate(() =>
                {
                    SendToServer();
                }));
            }
            else
            {
                ctrl.Item0.gameObject.SetActiveSafe(false);
            }

            // Same binding for the row's right slot, using hero _index + 1.
            if (_index + 1 < HeroNum)
            {
                var drag1 = ctrl.Item1.GetComponent<UIDragScrollView>();
                if (drag1 == null)
                    drag1 = ctrl.Item1.gameObject.AddComponent<UIDragScrollView>();
                drag1.scrollView = scrollview;
                ctrl.Item1.gameObject.SetActiveSafe(true);
                ctrl.Item1.SetHero(HeroList[_index + 1]);
                ctrl.Item1.HeroIcon.GetComponent<BoxCollider>().enabled = false;

                var button1 = ctrl.button1;
                button1.onPress.Clear();
                button1.onPressOut.Clear();
                button1.onClick.Clear();
                button1.onClick.Add(new EventDelegate(() =>
                {
                    if (StartAddExpToHero(HeroList[_index + 1], ctrl.Item1))
                        SendToServer();
                }));
                button1.onPress.Add(new EventDelegate(() =>
                {
                    AddHeroExp(HeroList[_index + 1], ctrl.Item1);
                }));
                button1.onPressOut.Add(new EventDelegate(() =>
                {
                    SendToServer();
                }));
            }
            else
            {
                ctrl.Item1.gameObject.SetActiveSafe(false);
            }

            #endregion
        };
    }


    public override string GetPath()
    {
        return "UILocal/Prefabs/UIItemOnExp";
    }

    /// <summary>
    /// Reports the per-hero usage in uselist to MainPlayer in one call, runs the callback, then
    /// closes; the close button also routes here.
    /// </summary>
    public override bool OnUndo()
    {
        Singleton<MainPlayer>.Instance.UseEXPItemDictbyHero(ItemID, uselist);

        if (callback != null) callback();

        OnClose();
        return true;
    }
}
