/*
 * Lets the player put a rune into one slot of a relic, swap it, or take it out. _MakeRightBorder
 * must be called first: it stores the relic and slot indices and fills _tempRune with matching
 * items plus a trailing placeholder, which the grid on the right shows four to a row. Clicking a
 * grid item shows it in m_LeftDown, and Btn_Switch then sends the switch request; clicking
 * m_LeftTop, filled by SetLeftTop, sends the unequip request. On success both requests update the
 * local relic slot and item counts, show the power change, and close the window through OnUndo,
 * which also runs callback.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Object = UnityEngine.Object;


public class UIRuneOnRune : CUIWindow
{

    /// <summary>
    /// Invoked by OnUndo before closing, so it runs after a successful switch or unequip and also
    /// on a plain close or cancel.
    /// </summary>
    public System.Action callback;
    public UIBlock_Rune m_LeftTop;
    public UIBlock_Rune m_LeftDown;
	/// <summary>
	/// Key into relicRecord.record and index into that relic's Slot array; both are set only by
	/// _MakeRightBorder, so requests sent before it is called use 0.
	/// </summary>
	private int m_iRelicID = 0;
    private int m_iSlotID = 0;

    public UIPanel scrollviewpanel;
    UIWrapContent WrapContent;
    public UIScrollView scrollviewer;
    public UIRelicEquipR RightScroll;


    public UIButton Btn_Close;
    public UIButton Btn_Cencel;
    public UIButton Btn_Switch;

    /// <summary>
    /// Items the grid shows, in grid order; rebuilt by each _MakeRightBorder call and ending with
    /// the placeholder Item(-1, 1) that MakeRightButton treats as the add cell when its ID is "-1".
    /// </summary>
    List<Item> _tempRune = new List<Item>();
    // 初始化

    public override void Initialize()
    {
        // Cached here because _MakeRightBorder configures WrapContent directly, so Initialize must
        // run before it.
        WrapContent = RightScroll.r_Wrap;
        // Keeps the scroll panel one depth above the window panel so the grid draws on top of it.
        scrollviewpanel.depth = this.GetComponent<UIPanel>().depth + 1;

        // 关闭
        Btn_Close.onClick.Clear();
        // Close and cancel both go through OnUndo, so callback runs either way.
        Btn_Close.onClick.Add(new EventDelegate(() =>
        {

            OnUndo();

        }));

        Btn_Cencel.onClick.Clear();
        Btn_Cencel.onClick.Add(new EventDelegate(() =>
        {

            OnUndo();

        }));

        Btn_Switch.onClick.Clear();
        Btn_Switch.onClick.Add(new EventDelegate(() =>
        {
  
            OnSwitch();

        }));

    }

    /// <summary>
    /// 給mainitem
    /// </summary>
    public void SetLeftTop(Item _item)
    {

        m_LeftTop.SetItem(_item, RuneBlockType.Button, _item);
        // Clicking the top block unequips the current rune; the lower block stays hidden until a
        // grid item is picked.
        m_LeftTop.onclick = Unequip;
        m_LeftDown.hideMainBroad();
    }

    /// <summary>
    /// 脱下
    /// </summary>
    public void Unequip()
    {
        // Request body holds the relic and slot indices as strings, serialized to JSON.
        Dictionary<string, string> _Dictionarys = new Dictionary<string, string>();
        _Dictionarys.Add("RuneID", m_iRelicID.ToString());
        _Dictionarys.Add("SlotID", m_iSlotID.ToString());

        CUIWebService.RequestWithConnectUI("relic/runeunequip", Json.Serialize(_Dictionarys), 0.0f, true, delegate(WebService.CWebServiceResult result)
        {

            // On a false result only the server message is logged; local state is unchanged and
            // the window stays open.
            if (!(result.jsonValue.Get<bool>("result")))
            {
                string _ErrorMsg = result.jsonValue.Get<string>("msg");
                Debug.Log("Error Msg = " + _ErrorMsg);
                return;
            }
            // Power is read before and after the local changes so ShowChessboardPower can show the
            // difference.
            int _oldPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
			string _ItemID = result.jsonValue.Get<string>("ItemID");
            // The item whose ID the server returns is added back to the inventory, and the slot is
            // marked empty with 0.
            Singleton<MainPlayer>.Instance.AddItem(_ItemID, 1, false);
            Singleton<MainPlayer>.Instance.relicRecord.record[m_iRelicID].Slot[m_iSlotID] = 0;
            int _newPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
            Singleton<CUIManager>.Instance.ShowChessboardPower(_oldPower, _newPower);
            OnUndo();
        });


    }

    /// <summary>
    /// 替换
    /// </summary>
    public void OnSwitch()
    {
        // Nothing picked from the grid yet: show a message and send no request.
        if (m_LeftDown.m_MainItem.m_item == null)
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI40007"), null);
            return;
        }

        Relic relic = Singleton<MainPlayer>.Instance.relicRecord.record[m_iRelicID];
        // Reads the slot's required rune subtype from the relic table, column "Rune" plus the
        // 1-based slot number, so slot index 0 reads "Rune1"; a missing entry gives 0.
        int _sloptype = CommonData.Instance.mRelic.GetValue<int>(relic.itemID, "Rune" + (m_iSlotID + 1).ToString(), 0);
        // A mismatched subtype is rejected locally before any request is sent.
        if (_sloptype != m_LeftDown.m_MainItem.m_item.Item_SubType)
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI300002"), null);
            return;
        }

        // Old power is read before the request, because local state changes only inside the
        // callback.
        int _oldPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
        Dictionary<string, string> _Dictionarys = new Dictionary<string, string>();
        _Dictionarys.Add("RelicID", m_iRelicID.ToString());
        _Dictionarys.Add("SlotID", m_iSlotID.ToString());
        _Dictionarys.Add("ItemID", m_LeftDown.m_MainItem.m_item.ID.ToString());

        CUIWebService.RequestWithConnectUI("relic/runeswitch", Json.Serialize(_Dictionarys), 0.0f, true, delegate(WebService.CWebServiceResult result)
        {

            if (!(result.jsonValue.Get<bool>("result")))
            {
                string _ErrorMsg = result.jsonValue.Get<string>("msg");
                Debug.Log("Error Msg = " + _ErrorMsg);
                return;
            }

			string _ItemID = result.jsonValue.Get<string>("ItemID");
			// Slot stores the new rune's ID as an int; Convert.ToInt32 throws a FormatException if
			// the ID string is not numeric.
			Singleton<MainPlayer>.Instance.relicRecord.record[m_iRelicID].Slot[m_iSlotID]=System.Convert.ToInt32(m_LeftDown.m_MainItem.m_item.ID);

			// The placed rune leaves the inventory and the item whose ID the server returns is
			// added.
			Singleton<MainPlayer>.Instance.DeleteItem(m_LeftDown.m_MainItem.m_item.ID,1, false);
			Singleton<MainPlayer>.Instance.AddItem(_ItemID, 1, false);
            int _newPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
            Singleton<CUIManager>.Instance.ShowChessboardPower(_oldPower, _newPower);
            OnUndo();
        });

    }

    /// <summary>
    /// ----------------------right-----------------------UIRuneOnRune
    /// </summary>
    public void _MakeRightBorder(int slotid, Relic _relic,int _relicid)
    {
        // Stores the indices that OnSwitch and Unequip send, so this must run before either button
        // is used.
        m_iRelicID = _relicid;
        m_iSlotID = slotid;
        _tempRune.Clear();
        // A slot type of 0, including a missing table entry, turns filtering off, so every owned
        // item with an item-table entry is listed, not only runes.
        int _sloptype = CommonData.Instance.mRelic.GetValue<int>(_relic.itemID, "Rune" + (slotid + 1).ToString(), 0);
        Debug.Log("slottype = " + _sloptype);

        foreach (Item t in Singleton<MainPlayer>.Instance.GetItemLists())
        {

            // Skips items with no stock and items missing from the item table.
            if (t.Amount <= 0)
                continue;
            if (!CommonData.Instance.mItemTable.HasKey(t.tableID))
                continue;
            if (_sloptype > 0)
            {
                if (t.Type == ItemType.Rune && t.Item_SubType == _sloptype)
                    _tempRune.Add(t);
            }
            else {
                _tempRune.Add(t);
            }
        }
        // Placeholder is added last so the add cell sits after all real items and still appears
        // when nothing matches.
        _tempRune.Add(new Item(-1, 1));
        int count = _tempRune.Count;

        WrapContent.minIndex = 0;
        // Rows run from 0 down to a negative index. The row count rounds up so a partial last row
        // stays reachable: 6 entries give 2 rows, so maxIndex is -1.
        WrapContent.maxIndex = System.Convert.ToInt32(-1 * ((count + 3) / 4 - 1));
        // Each row holds four cells; row indices are 0 or negative, so Mathf.Abs(index) * 4 gives
        // the row's first list position, e.g. row -1 covers entries 4 to 7. Cells past the list
        // end are hidden.
        WrapContent.onInitializeItem = delegate(GameObject go, int Wrap, int index)
        {

            RelicWrapSlot _tempSlot = go.GetComponent<RelicWrapSlot>();
            int _tempindex = Mathf.Abs(index) * 4;

            if (_tempindex < _tempRune.Count)
            {
                UIButton _btn = _tempSlot.Relics[0].GetComponent<UIButton>();
                if (_btn != null)
                {
                    MakeRightButton(_tempSlot.Relics[0], _btn, _tempindex);
                }

            }
            else {
                _tempSlot.Relics[0].gameObject.SetActiveSafe(false);
            }

            if (_tempindex + 1 < _tempRune.Count)
            {
                UIButton _btn = _tempSlot.Relics[1].GetComponent<UIButton>();
                if (_btn != null)
                {
                    MakeRightButton(_tempSlot.Relics[1], _btn, _tempindex + 1);
                }

            }
            else {
                _tempSlot.Relics[1].gameObject.SetActiveSafe(false);
            }

            if (_tempindex + 2 < _tempRune.Count)
            {
                UIButton _btn = _tempSlot.Relics[2].GetComponent<UIButton>();
                if (_btn != null)
                {
                    MakeRightButton(_tempSlot.Relics[2], _btn, _tempindex + 2);
                }

            }
            else {
                _tempSlot.Relics[2].gameObject.SetActiveSafe(false);
            }

            if (_tempindex + 3 < _tempRune.Count)
            {
                UIButton _btn = _tempSlot.Relics[3].GetComponent<UIButton>();
                if (_btn != null)
                {
                    MakeRightButton(_tempSlot.Relics[3], _btn, _tempindex + 3);
                }

            }
            else {
                _tempSlot.Relics[3].gameObject.SetActiveSafe(false);
            }

        };
        // Called last, after the bounds and the row callback are in place.
        WrapContent.Init();
    }

    public void MakeRightButton(ItemSlot _itemslot, UIButton _btn, int _index)
    {
		// Rows are reused while scrolling, so a cell hidden earlier for lying past the list end
		// has to be shown again.
		_itemslot.gameObject.SetActiveSafe(true);
        if (_tempRune[_index].ID == "-1")
        {
            // The placeholder cell draws as an add slot with no item.
            _itemslot.SetItem(null, false, ItemSlotType.Add, false);
        }
        else
        {
            _itemslot.SetItem(_tempRune[_index], false, ItemSlotType.None, false);
        }
        
        // Clearing first stops a reused cell from keeping the handler bound to its previous index.
        _btn.onClick.Clear();
        _btn.onClick.Add(new EventDelegate(() =>
        {
            if (_tempRune[_index].ID == "-1")
            {

                // The placeholder opens the UIRuneOnSerch window instead of selecting an item.
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRuneOnSerch");

            }
            else {

                m_LeftDown.showMainBroad();
                // Shows the picked item in the lower block with m_LeftTop's item as the third
                // argument; OnSwitch later reads the picked item back from m_LeftDown.
                m_LeftDown.SetItem(_itemslot.m_item, RuneBlockType.Attr, m_LeftTop.m_MainItem.m_item);
            }


        }));
    }



    // 获取prefab路径
    public override string GetPath()
    {
        return "UILocal/Prefabs/Relic/UIRuneOnRune";
    }

    /// <summary>
    /// Runs callback, closes the window and returns true.
    /// </summary>
    public override bool OnUndo()
    {
        if (callback != null) callback();
        OnClose();
        return true;
    }



    /// <summary>
    /// Fills a row the same way as the delegate set in _MakeRightBorder: four cells starting at
    /// Mathf.Abs(index) * 4, with cells past the list end hidden.
    /// </summary>
    private void OnInitializeRuneRow(GameObject go, int Wrap, int index)
    {
        RelicWrapSlot _tempSlot = go.GetComponent<RelicWrapSlot>();
        int _tempindex = Mathf.Abs(index) * 4;

        if (_tempindex < _tempRune.Count)
        {
            UIButton _btn = _tempSlot.Relics[0].GetComponent<UIButton>();
            if (_btn != null)
            {
                MakeRightButton(_tempSlot.Relics[0], _btn, _tempindex);
            }

        }
        else {
            _tempSlot.Relics[0].gameObject.SetActiveSafe(false);
        }

        if (_tempindex + 1 < _tempRune.Count)
        {
            UIButton _btn = _tempSlot.Relics[1].GetComponent<UIButton>();
            if (_btn != null)
            {
                MakeRightButton(_tempSlot.Relics[1], _btn, _tempindex + 1);
            }

        }
        else {
            _tempSlot.Relics[1].gameObject.SetActiveSafe(false);
        }

        if (_tempindex + 2 < _tempRune.Count)
        {
            UIButton _btn = _tempSlot.Relics[2].GetComponent<UIButton>();
            if (_btn != null)
            {
                MakeRightButton(_tempSlot.Relics[2], _btn, _tempindex + 2);
            }

        }
        else {
            _tempSlot.Relics[2].gameObject.SetActiveSafe(false);
        }

        if (_tempindex + 3 < _tempRune.Count)
        {
            UIButton _btn = _tempSlot.Relics[3].GetComponent<UIButton>();
            if (_btn != null)
            {
                MakeRightButton(_tempSlot.Relics[3], _btn, _tempindex + 3);
            }

        }
        else {
            _tempSlot.Relics[3].gameObject.SetActiveSafe(false);
        }

    }




}
