/*
 * Lets a guild choose or buy a rank icon. SettingUI turns the server's owned-icon list and
 * cleared-level list into newlist, one entry per rank-table row with a state of have, canBuy or
 * canNotBuy, and a wrap content draws it by reusing chip rows. A chip's buy action opens the
 * purchase panel, which spends guild stamina through the guild/buyicon request and then updates
 * newlist and the chip. A chip's use action stores _changeIcon, calls _confirm and closes the
 * window; _confirm and _changeGuildData are called without null checks, so the opener must assign
 * them.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UIGuildRankIcon : CUIWindow
{

    public UIButton _buy_Buy_Btn;
    public UIButton _buy_Cancel_Btn;
    public UIButton _active_Btn;
    public UILabel _energy_Text;
    public UILabel _buy_Main_Text;
    public UILabel _buy_Cost;
    public UILabel _buy_Buy_Btn_Text;
    public UILabel _buy_Cancel_Btn_Text;
    public UISprite _buy_Icon;
    public UIScrollView _scrollview;
    public UIWrapContent _wrapcontent;
    public GameObject _buy_UI;

    /// <summary>
    /// Price of the icon in the open purchase panel, taken from the rank table's Condition1.
    /// </summary>
    private int cost;

    public Action _confirm;

    public string _changeIcon=string.Empty;
    public Action _changeGuildData;

    /// <summary>
    /// One entry per rank-table row, holding IconID, Key and State. CreateDateList rebuilds it, and
    /// purchases edit it in place.
    /// </summary>
    private List<Dictionary<string, object>> newlist = new List<Dictionary<string, object>>();
    public int _stamina;


    public override void Initialize()
    {
        // The scroll panel sits one above the window depth and the purchase panel one above that,
        // so the panel covers the list.
        UIPanel mainpanel = _scrollview.GetComponent<UIPanel>();
        mainpanel.depth = Depth + 1;

        UIPanel buypanle = _buy_UI.GetComponent<UIPanel>();
        buypanle.depth = mainpanel.depth + 1;

        _buy_UI.SetActive(false);
        _buy_Buy_Btn_Text.text = Localization.Get("UI20697");
        _buy_Cancel_Btn_Text.text = Localization.Get("UI20678");
        _energy_Text.text = Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina);        
        // Shared by the press and release handlers: pressing the button shows the stamina info
        // window once, and releasing closes it.
        UIGuildStaminaInfo tempui = null;
		
        _active_Btn.onPress.Add(new EventDelegate(() =>
            {
            if (tempui == null)
            {
                GameObject staminainfo = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildStaminaInfo",false,false,false);
                if (staminainfo != null)
                {
                    tempui = staminainfo.GetComponent<UIGuildStaminaInfo>();
                    tempui.SetUI(_active_Btn.gameObject);
                }
            }
        }));

        _active_Btn.onPressOut.Add(new EventDelegate(() =>
        {
            if (tempui != null)
            {
                tempui.OnClose();
            }
        }));



     
    }
    
	/// <summary>
	/// itemlist holds entries with Type and IconKey, and levellist holds entries with InstanceID.
	/// Both feed CreateDateList before the wrap content is set up.
	/// </summary>
	public void SettingUI(List<object>itemlist,List<object>levellist)
	{
        List<int> instanceidlist = CreateInstanceList(levellist);
        CreateDateList(itemlist, instanceidlist);
        _wrapcontent.onInitializeItem = (GameObject go, int Wrap, int index) =>
        {
            UIGuildRankIconChip ctrl = go.GetComponent<UIGuildRankIconChip>();
            // Wrap indices run from 0 down to -(Count-1), so the absolute value is the position in
            // newlist. For example, with 5 entries index -3 shows newlist[3]. Rows past the end
            // are hidden.
            int idx = 0;
            if (index != 0)
            {
                idx = Mathf.Abs(index);
            }
            if (newlist.Count <= idx)
            {
                go.SetActiveSafe(false);

                return;
            }
            go.SetActiveSafe(true);

            var item = newlist[idx];
            
            ctrl.SettingUI(item);

            // Both handlers are reassigned each time a row is reused, so they act on the entry the
            // chip currently shows.
            ctrl._buy = () =>
                {
                    _buy_UI.SetActiveSafe(true);
                    SettingBuyUI(ctrl._buyinfo,ctrl);
                };

            ctrl._choice = () =>
                {
                    // _changeIcon is set before _confirm runs so that the opener can read the
                    // chosen icon from it.
                    _changeIcon = ctrl._iconname;
                    _confirm();
                    OnClose();
                };

        };

        _wrapcontent.Reset();
        _wrapcontent.Init();
        _wrapcontent.minIndex = -(newlist.Count()) + 1;
        _wrapcontent.maxIndex = 0;    
	}

    /// <summary>
    /// Collects InstanceID from each levellist entry. An entry that is not a dictionary, or that
    /// lacks the key, throws.
    /// </summary>
    private List<int>CreateInstanceList(List<object>data)
    {
        List<int> instanceidlist = new List<int>();       
        for (int i = 0; i < data.Count;i++ )
        {
           Dictionary<string, object> dict = data[i] as Dictionary<string, object>;
           instanceidlist.Add(Convert.ToInt32(dict["InstanceID"]));
        }
        return instanceidlist;
    }

    /// <summary>
    /// Each rank-table row starts as canNotBuy. A Condition2 of 0 makes it owned outright. A
    /// Condition2 found among the cleared instance IDs makes it buyable, and owned if iconlist has
    /// an entry with Type 1 and IconKey equal to the row ID. Example: Condition2 5, with 5 cleared
    /// and no matching icon, gives canBuy.
    /// </summary>
    private void CreateDateList(List<object>iconlist,List<int>instancelist)
    {       
        List<Dictionary<string, object>> templist = new List<Dictionary<string, object>>();
        foreach (var item in CommonData.Instance.mGuildRankTable.GetIDList())
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("IconID", CommonData.Instance.mGuildRankTable.GetValue<string>(item, "IconName"));
            dict.Add("Key", item);
            dict.Add("State", (int)EguildRankIconState.canNotBuy);
            int levelid = CommonData.Instance.mGuildRankTable.GetValue<int>(item, "Condition2");
            if (levelid == 0)
            {
                dict["State"] = (int)EguildRankIconState.have;
            }
            else if (instancelist.Contains(levelid))
            {
                dict["State"] = (int)EguildRankIconState.canBuy;
                for (int i = 0; i < iconlist.Count; i++)
                {
                    Dictionary<string, object> testicon = iconlist[i] as Dictionary<string, object>;
                    if (Convert.ToInt32(testicon["Type"]) == 1&&Convert.ToInt32(testicon["IconKey"]) == item)
                    {
                        dict["State"] = (int)EguildRankIconState.have;
                        break;
                    }
                }

            }
            templist.Add(dict);
        }

        newlist = templist;       
    }

    private void SettingBuyUI(Dictionary<string, object>data,UIGuildRankIconChip ui)
    {
        // Stamina is read once when the panel opens, and the buy handler compares the price
        // against this snapshot.
        int stamina = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina;
        cost = CommonData.Instance.mGuildRankTable.GetValue<int>(Convert.ToInt32(data["Key"]), "Condition1");
        _buy_Cost.text = Convert.ToString(cost);
        _buy_Icon.spriteName = Convert.ToString(data["IconID"]);
        // %cost receives the current stamina and %point receives the price.
        _buy_Main_Text.text = Localization.Get("UI20696").Replace("%cost", Convert.ToString(stamina)).Replace("%point", Convert.ToString(cost));

        _buy_Buy_Btn.onClick.Clear();
        _buy_Buy_Btn.onClick.Add(new EventDelegate(() =>
        {          

            if (stamina < cost)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20699"));
                return;
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["iconkey"] = Convert.ToInt32(data["Key"]);
            parameters["type"] = (int)EguildRankType.Icon;

            CUIWebService.RequestWithConnectUI("guild/buyicon", MiniJSON.Json.Serialize(parameters), true, true, delegate(WebService.CWebServiceResult result)
            {

                List<object> _guildlist = result.jsonValue.GetList();
                // Only the first element of the reply list is read, and its State decides the
                // outcome.
                Dictionary<string, object> resultmap = _guildlist[0] as Dictionary<string, object>;              

                if(Convert.ToString(resultmap["State"])=="OK")
                {
                    // On OK, the server's remaining stamina replaces the local value, and the
                    // bought row is marked have and redrawn on the chip that opened the panel.
                    _stamina = Convert.ToInt32(resultmap["Stamina"]);
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina = _stamina;
                    for (int i = 0; i < newlist.Count; i++)
                    {
                        if (Convert.ToInt32(newlist[i]["Key"]) == Convert.ToInt32(data["Key"]))
                        {
                            newlist[i]["State"] = (int)EguildRankIconState.have;
                            ui.SettingUI(newlist[i]);
                            break;
                        }                        
                    }
                    _buy_UI.SetActiveSafe(false);
                }
                else if(Convert.ToString(resultmap["State"])=="Power Error")
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
                }
                else if(Convert.ToString(resultmap["State"])=="Not Join")
                {
                    // Not Join returns early, so the panel stays open and _changeGuildData is not
                    // called.
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                    return;
                }
                else if (Convert.ToString(resultmap["State"]) == "Already")
                {
                    // Already is handled like OK: the icon is marked have, and the stamina comes
                    // from the server's value.
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina = Convert.ToInt32(resultmap["Stamina"]);
                    for (int i = 0; i < newlist.Count; i++)
                    {
                        if (Convert.ToInt32(newlist[i]["Key"]) == Convert.ToInt32(data["Key"]))
                        {
                            newlist[i]["State"] = (int)EguildRankIconState.have;
                            ui.SettingUI(newlist[i]);
                            break;
                        }
                    }
                    _buy_UI.SetActiveSafe(false);
                }
                // Runs for every outcome except Not Join.
                _buy_UI.SetActiveSafe(false);
                _energy_Text.text = Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina);
               
                _changeGuildData();

            });
        }));
         _buy_Cancel_Btn.onClick.Clear();
         _buy_Cancel_Btn.onClick.Add(new EventDelegate(() =>
         {
             _buy_UI.SetActiveSafe(false);
         }));      
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Guild/UIGuildRankIcon";
    }

    /// <summary>
    /// The back action closes the window and reports it as handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
