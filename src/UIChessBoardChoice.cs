/*
 * Shows the heroes that can be placed on one chessboard position, five to a row in a recycled
 * scrolling grid, and previews how the position's bonus would change. SettingUI stores the
 * callback, position and entry list, finds the Power of the hero now on that position, and
 * installs the grid's item callback. When a slot is clicked it calls ChoiceHero, which moves the
 * selection mark and updates the before and after texts. Confirm hands the chosen hero id and
 * OnClose to the stored callback, so that callback decides when the window shuts. SettingUI must
 * run before the grid draws, because the item callback reads hlist, heroID and choiceheroID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 棋盘选择宝石界面
/// </summary>
public class UIChessBoardChoice : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/ChessBoard/UIChessBoardChoice";
    }

    /// <summary>
    /// Treats the back action as handled by closing the window and returning true.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public UIButton confirm_Btn;
    public UIButton cancel_Btn;
    public UILabel _attr_Text;
    public UILabel _level_Text;
    public UILabel _oriPer_text;
    public UILabel _aftPer_text;
    public UILabel _main_text;
    public UIPanel main_up;
    public UIWrapContent _grid;
    public UIScrollView _scrollview;
    public GameObject arrow_go;
    /// <summary>
    /// The slot that now shows the selection mark, so the mark can be cleared when another slot is
    /// picked; the grid fill also sets it when it draws the selected hero.
    /// </summary>
    private ChessBoardChoiceSlot oldslot;

    /// <summary>
    /// Gets the chosen hero id and a close action, and so controls when the window closes after
    /// confirm.
    /// </summary>
    private System.Action<int, Action> setCallBack;

    /// <summary>
    /// Zero means no hero is chosen; confirm then passes 0.
    /// </summary>
    private int choiceheroID = 0;
    private int heroID = 0;
    private int posID = 0;
    private int Level = 0;
    /// <summary>
    /// The current hero's Power, counted in hundredths for display: 250 shows as "+2.5".
    /// </summary>
    private int power = 0;

    List<Dictionary<string, int>> hlist = new List<Dictionary<string, int>>();

    public override void Initialize()
    {
        // Keeps the upper panel one depth above the window so it draws on top of it.
        main_up.depth = this.Depth + 1;
        // Handlers are cleared before they are added, so running Initialize again does not stack
        // click handlers.
        cancel_Btn.onClick.Clear();
        cancel_Btn.onClick.Add(new EventDelegate(() =>
        {
            OnClose();
        }));
        confirm_Btn.onClick.Clear();
        confirm_Btn.onClick.Add(new EventDelegate(() =>
        {
            OnConfirmClick();
        }));
    }

    public void SettingUI(int _posID, List<Dictionary<string, int>> dictdata, string attrText, string attrLevel, System.Action<int, System.Action> setcallback)
    {
        // A null callback keeps the one stored by an earlier call.
        if (setcallback != null)
        {
            setCallBack = setcallback;
        }
        posID = _posID;
        hlist = dictdata;
        _main_text.text = Localization.Get("UI262054").Replace("%type", attrText);
        power = 0;
        choiceheroID = 0;
        // A heroID of 0 means the position is empty, so the search is skipped and power stays 0.
        heroID = Singleton<MainPlayer>.Instance.ChessBoardList.GetChessBoardPosHero(posID);
        if (heroID != 0)
        {
            for (int i = 0, length = dictdata.Count; i < length; i++)
            {
                // Every entry must hold the keys HeroID, Pos and Power, or the indexer throws
                // KeyNotFoundException.
                if (dictdata[i]["HeroID"] == heroID)
                {
                    power = dictdata[i]["Power"];
                    break;
                }
            }
        }
        //第一次进来显示当前额外属性
        if (power == 0)
        {
            // With power 0 there is nothing to compare, so all three comparison parts are hidden
            // and choiceheroID stays 0; a placed hero whose Power is 0 or who is not in the list
            // is handled the same way.
            _oriPer_text.gameObject.SetActiveSafe(false);
            _aftPer_text.gameObject.SetActiveSafe(false);
            arrow_go.SetActiveSafe(false);
        }
        else
        {
            _oriPer_text.gameObject.SetActiveSafe(true);
            _oriPer_text.text = "+" + Convert.ToString(power / 100.0f);
            _aftPer_text.gameObject.SetActiveSafe(false);
            arrow_go.SetActiveSafe(false);
            // Preselects the current hero, so confirming without a click returns it.
            choiceheroID = heroID;
        }

        // Row indexes run from 0 down to minIndex, and Mathf.Abs turns each into a row number that
        // covers entries id*5 to id*5+4; with 12 entries, row 2 shows entries 10 and 11 and hides
        // slots 3 to 5.
        _grid.onInitializeItem = (go, Wrap, index) =>
        {
            go.SetActiveSafe(false);
            ChssBoardChoiceGrid grid = go.GetComponent<ChssBoardChoiceGrid>();
            int id = 0;
            if (index != 0)
            {
                id = Mathf.Abs(index);
            }

            if (hlist.Count > id * 5)
            {
                bool showiconkuang = false;
                bool issetiocn = false;
                grid.slot1.gameObject.SetActiveSafe(true);
                Dictionary<string, int> data1 = hlist[id * 5];
                // Because rows are recycled, oldslot is reassigned to whichever slot draws the
                // chosen hero, so ChoiceHero can still clear its mark.
                if (choiceheroID == data1["HeroID"])
                {
                    oldslot = grid.slot1;
                    issetiocn = true;
                }
                // The frame marks the hero now on the position, whether or not it is the one
                // chosen.
                if (data1["HeroID"] == heroID)
                {
                    showiconkuang = true;
                }
                grid.slot1.SettingUI(data1["HeroID"], data1["Pos"], data1["Power"], showiconkuang, ChoiceHero, issetiocn);
            }
            else
            {
                grid.slot1.gameObject.SetActiveSafe(false);
            }
            if (hlist.Count > id * 5 + 1)
            {
                bool showiconkuang = false;
                bool issetiocn = false;
                grid.slot2.gameObject.SetActiveSafe(true);
                Dictionary<string, int> data2 = hlist[id * 5 + 1];
                if (choiceheroID == data2["HeroID"])
                {
                    oldslot = grid.slot2;
                    issetiocn = true;
                }
                if (data2["HeroID"] == heroID)
                {
                    showiconkuang = true;
                }
                grid.slot2.SettingUI(data2["HeroID"], data2["Pos"], data2["Power"], showiconkuang, ChoiceHero, issetiocn);
            }
            else
            {
                grid.slot2.gameObject.SetActiveSafe(false);
            }

            if (hlist.Count > id * 5 + 2)
            {

                bool showiconkuang = false;
                bool issetiocn = false;
                grid.slot3.gameObject.SetActiveSafe(true);
                Dictionary<string, int> data3 = hlist[id * 5 + 2];
                if (choiceheroID == data3["HeroID"])
                {
                    oldslot = grid.slot3;
                    issetiocn = true;
                }
                if (data3["HeroID"] == heroID)
                {
                    showiconkuang = true;
                }
                grid.slot3.SettingUI(data3["HeroID"], data3["Pos"], data3["Power"], showiconkuang, ChoiceHero, issetiocn);
            }
            else
            {
                grid.slot3.gameObject.SetActiveSafe(false);
            }
            if (hlist.Count > id * 5 + 3)
            {

                bool showiconkuang = false;
                bool issetiocn = false;
                grid.slot4.gameObject.SetActiveSafe(true);
                Dictionary<string, int> data4 = hlist[id * 5 + 3];
                if (choiceheroID == data4["HeroID"])
                {
                    oldslot = grid.slot4;
                    issetiocn = true;
                }
                if (data4["HeroID"] == heroID)
                {
                    showiconkuang = true;
                }
                grid.slot4.SettingUI(data4["HeroID"], data4["Pos"], data4["Power"], showiconkuang, ChoiceHero, issetiocn);
            }
            else
            {
                grid.slot4.gameObject.SetActiveSafe(false);
            }
            if (hlist.Count > id * 5 + 4)
            {

                bool showiconkuang = false;
                bool issetiocn = false;
                grid.slot5.gameObject.SetActiveSafe(true);
                Dictionary<string, int> data5 = hlist[id * 5 + 4];
                if (choiceheroID == data5["HeroID"])
                {
                    oldslot = grid.slot5;
                    issetiocn = true;
                }
                if (data5["HeroID"] == heroID)
                {
                    showiconkuang = true;
                }
                grid.slot5.SettingUI(data5["HeroID"], data5["Pos"], data5["Power"], showiconkuang, ChoiceHero, issetiocn);
            }
            else
            {
                grid.slot5.gameObject.SetActiveSafe(false);
            }
        };
        // Integer division gives the lowest row index: 12 entries give -2, so rows 0, -1 and -2
        // exist.
        _grid.minIndex = -(hlist.Count / 5);
        _grid.maxIndex = 0;
        _grid.Init();
        _scrollview.ResetPosition();

        // With ten or fewer entries the scroll view is turned off.
        if (hlist.Count <= 10)
        {
            this._scrollview.enabled = false;
        }
    }

    /// <summary>
    /// 确认之后的回掉
    /// </summary>
    private void OnConfirmClick()
    {
        // With no callback stored, confirm does nothing and the window stays open.
        if (setCallBack != null)
        {
            setCallBack(choiceheroID, OnClose);
        }
    }

    /// <summary>
    /// Slots call this with their own Power, hero id and themselves.
    /// </summary>
    public void ChoiceHero(int _power, int _heroID, ChessBoardChoiceSlot ui)
    {
        if (oldslot != null)
        {
            // Only the earlier slot's mark is cleared here; the new slot handles its own mark.
            oldslot.setIconType(false);
        }
        choiceheroID = _heroID;
        oldslot = ui;

        _oriPer_text.gameObject.SetActiveSafe(true);
        _aftPer_text.gameObject.SetActiveSafe(true);
        arrow_go.SetActiveSafe(true);
        // The left value is always the current power, so an empty position shows "+0".
        _oriPer_text.text = "+" + Convert.ToString(power / 100.0f);
        // The colour compares the candidate with the current power: current 150 and candidate 200
        // give green "+2", an equal value gives white, a lower one red.
        if (_power > power)
        {
            _aftPer_text.text = CommonData.Instance.GetColorString("green") + "+" + Convert.ToString(_power / 100.0f);
        }
        else if (_power == power)
        {
            _aftPer_text.text = CommonData.Instance.GetColorString("white") + "+" + Convert.ToString(_power / 100.0f);
        }
        else if (_power < power)
        {
            _aftPer_text.text = CommonData.Instance.GetColorString("red") + "+" + Convert.ToString(_power / 100.0f);
        }
    }
}
