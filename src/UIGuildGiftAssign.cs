/*
 * Lists guild gift items in a wrap grid for assignment. SetData tags each incoming item with a
 * level ID looked up from the first six characters of its ItemID, and each visible row, a
 * UIGuildGiftAssignItemChip, shows one item and opens the assignment list window with the second
 * data list. A finished assignment travels up the chip's _onAssign chain to this window, which
 * reloads the mailbox, queues a confirmation alert and closes. UIGuildGiftAssignItem creates chips
 * under a parent and returns a running vertical position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIGuildGiftAssign : CUIWindow
{
    public UIScrollView _scrollview;
    public UIWrapContent _grid;
    List<object> itemdatalist = new List<object>();
    List<object> instanceimfor = new List<object>();
    Dictionary<int, List<Dictionary<string, object>>> instanceItemList = new Dictionary<int, List<Dictionary<string, object>>>();

    public override void Initialize()
    {
        UIPanel panel = _scrollview.GetComponent<UIPanel>();
        // Puts the scroll view's panel one depth above this window so the rows draw over it.
        panel.depth = Depth + 1;
    }

    public void SetData(List<object> datalist, List<object> datalist2)
    {
        instanceimfor = datalist2;
        // The item list is built before the callback and the index range are set, since both read
        // itemdatalist.
        GetInstanceItem(datalist);
        _grid.onInitializeItem = delegate(GameObject go, int Wrap, int index)
        {
            UIGuildGiftAssignItemChip ctrl = go.GetComponent<UIGuildGiftAssignItemChip>();
            int realIndex = 0;
            if (index != 0)
            {
                // The indexes run from 0 down to 1 - Count, so the absolute value is the list
                // position; for example, index -2 shows entry 2.
                realIndex = Mathf.Abs(index);
            }
            if (itemdatalist.Count <= realIndex)
            {
                go.SetActiveSafe(false);
                return;
            }
            else
            {
                go.SetActiveSafe(true);
                var tempdata = itemdatalist[realIndex] as Dictionary<string, object>;                
                ctrl.SettingUI(tempdata, instanceimfor);
                // After an assignment, the mailbox reloads and refreshes the mail hint, the
                // success alert is queued for this window's destruction, and the window closes.
                ctrl._onAssign = delegate()
                {
                    Singleton<MainPlayer>.Instance.LoadMailBox(delegate()
                    {
                        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eMail);                            
                    });
                    onDestroy.Add(delegate()
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20756"));
                    });
                    OnClose();
                };
            }
        };
        _grid.minIndex = -itemdatalist.Count() + 1;
        _grid.maxIndex = 0;
        _grid.Reset();

    }

    void GetInstanceItem(List<object> datalist)
    {
        for (int i = 0; i < datalist.Count; i++)
        {
            Dictionary<string, object> newdata = new Dictionary<string, object>();
            // newdata is replaced by the caller's own dictionary, so LevelID and the string ItemID
            // are written into datalist's entries.
            newdata = datalist[i] as Dictionary<string, object>;
            string searchID = System.Convert.ToString(newdata["ItemID"]);
            // An ItemID shorter than six characters makes Substring throw, and an entry that
            // already has LevelID makes Add throw.
            searchID = searchID.Substring(0, 6);            
            newdata.Add("LevelID", CommonData.Instance.m_guildgift[searchID]);
            newdata["ItemID"] = System.Convert.ToString(newdata["ItemID"]);
            // itemdatalist is never cleared, so each call to SetData appends to it.
            itemdatalist.Add(newdata);
        } 
    }



    public override string GetPath()
    {
        return "UILocal/Prefabs/Guild/UIGuildGiftAssign";
    }

    public override bool OnUndo()
    {
        OnClose();

        return true;
    }

}


public class UIGuildGiftAssignItem : MonoBehaviour
{
    public GameObject _item_Prefab;
    public GameObject _item_father;
    public System.Action _onAssign;
    public int _levelID;
    public int _key;


    /// <summary>
    /// Adds one chip per list entry under _item_father and forwards each chip's _onAssign, then
    /// returns the next position: for pos 0, two items give 0 - 280 - 80 = -360, and an empty list
    /// hides father and gives -80.
    /// </summary>
    public int CreateItem(int levelID, List<Dictionary<string, object>> itemlist, GameObject father, int pos, List<object> instanceimfor, int key)
    {
        int tempPos = pos;
        _levelID = levelID;
        _key = key;
        for (int i = 0; i < itemlist.Count; i++)
        {
            GameObject tempprefab = NGUITools.AddChild(_item_father, _item_Prefab);
            tempprefab.transform.localScale = new Vector3(0.64f, 0.5f, 0f);
            UIGuildGiftAssignItemChip temp = tempprefab.GetComponent<UIGuildGiftAssignItemChip>();
            temp._onAssign = delegate()
            {
                _onAssign();
            };
        }

        if (itemlist.Count == 0)
        {
            father.SetActiveSafe(false);
            tempPos -= 80;
        }
        else
        {
            tempPos = tempPos - 140 * itemlist.Count - 80;
        }

        // The template prefab is hidden once the copies have been made.
        _item_Prefab.SetActiveSafe(false);

        return tempPos;
    }
}

public class UIGuildGiftAssignItemChip : MonoBehaviour
{
    public UIButton _assign_Btn;
    public UILabel _item_Name;
    public UILabel _assign_Count;
    public UILabel _assign_Button_text;

    public GameObject _item_father;
    public GameObject _item_Clone;

    public System.Action _onAssign;

    public string _itemID;
    public int _levelID;

    public Dictionary<string, object> itemdata = new Dictionary<string,object>();

    void Start()
    {
        _assign_Button_text.text = Localization.Get("UI20757");
    }

    public void SettingUI(Dictionary<string, object> datalist, List<object> instanceimfor)
    {
        _levelID = System.Convert.ToInt32(datalist["LevelID"]);
        _itemID = System.Convert.ToString(datalist["ItemID"]);        

        // The item slot is created only once and reused when the row is set up again.
        if (_item_Clone == null)
        {
            _item_Clone = NGUITools.AddChild(_item_father, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
        }

        Item item = new Item(System.Convert.ToString(_itemID), 1);

        ItemSlot slot = _item_Clone.GetComponent<ItemSlot>();
        slot.SetItem(item, true, ItemSlotType.None);
        slot.ItemAmount.text = string.Empty;

        int count = 0;
        // A FirstLine of 0 gives a count of 0; otherwise the count is one plus the number of
        // entries in Line, so a two-element JSON array gives 3.
        if (System.Convert.ToInt32(datalist["FirstLine"]) == 0)
        {
            count = 0;
        }
        else
        {
            count = 1 + getLineCount(System.Convert.ToString(datalist["Line"]));
        }

        _assign_Count.text = Localization.Get("UI20759").Replace("%number", System.Convert.ToString(count));
        _item_Name.text = item.ColorName;
        // Clearing first keeps reused rows from stacking click handlers.
        _assign_Btn.onClick.Clear();
        _assign_Btn.onClick.Add(new EventDelegate(delegate()
        {
            GameObject giftchoiceprefab = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildGiftAssignList");
            if (giftchoiceprefab != null)
            {
                UIGuildGiftAssignList ctrl = giftchoiceprefab.GetComponent<UIGuildGiftAssignList>();
                ctrl.SettingUI(instanceimfor, _levelID, _itemID, System.Convert.ToInt32(datalist["FirstLine"]), System.Convert.ToString(datalist["Line"]));
                ctrl._onAssign = delegate()
                {
                    _onAssign();
                };
            }        	
        }));

    }

    /// <summary>
    /// An empty string counts as 0; any other text must deserialize to a JSON array, whose element
    /// count is returned.
    /// </summary>
    public int getLineCount(string line)
    {
        if (line != string.Empty)
        {
            List<object> lineinfor = MiniJSON.Json.Deserialize(line) as List<object>;
            return lineinfor.Count;
        }
        return 0;
    }
}
