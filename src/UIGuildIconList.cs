/*
 * Shows the guild icon picker as a scrolling grid of five-icon rows and lets the player choose an
 * icon or buy one with guild stamina. Initialize sets labels, panel depths and the stamina info
 * popup; _CreateIcon or _LoadIcon then fill the shared dict, set listCount and install the row
 * callback that UIWrapContent calls for each row. Choosing an icon stores its path in _changeIcon,
 * calls _confirm and closes the window; buying opens the popup set up in SetBuyUI, whose server
 * reply updates stamina and rebuilds the grid through _LoadIcon.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class UIGuildIconList : CUIWindow
{
	public UIButton _buy_Btn;
	public UIButton _canel_Btn;
	public UIButton _active_Btn;
	public UILabel _buy_Main_Text, _buy_Btn_Text, _canel_Btn_Text;
	public UILabel _cost_text;
	public UILabel _Energy_text;
	public GameObject _buy_UI, _main_UI;   
	public UIScrollView _scrollview;
	public UIWrapContent _grid;
	public UITexture _buy_Icon;    
	public UISprite _buy_Rank;

	/// <summary>
	/// Holds the owned-icon records given to _LoadIcon; a successful purchase appends to it before
	/// the grid is rebuilt.
	/// </summary>
	private List<System.Object> _icon_List = new List<System.Object> ();
	private List<System.Object> _icon_Real_List = new List<System.Object> ();
	private List<System.Object> _icon_All_List = new List<System.Object> ();
	public Action _confirm;
	public Action _changeGuildData;
	public string _changeIcon;
	public int _stamina;
	private int listCount;
	public string _rank = string.Empty;
	/// <summary>
	/// Maps an icon table key to the state passed to each UIGuildIcon._settingUI: _CreateIcon
	/// stores true, and _LoadIcon stores false and then an owned record's Type. Nothing here clears
	/// it, so keys from earlier loads remain.
	/// </summary>
	Dictionary<int,object> dict = new Dictionary<int,object> ();

	public override void Initialize ()
	{
		_buy_Btn_Text.text = Localization.Get ("UI20697");
		_canel_Btn_Text.text = Localization.Get ("UI20678");
		_Energy_text.text = Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina);
		UIPanel mPanel = this._scrollview.GetComponent<UIPanel>();
		// The scroll view panel sits one depth above this window and the buy popup one above that,
		// so the popup draws over the icon list.
		mPanel.depth = this.Depth + 1;
		UIPanel buyPanel = this._buy_UI.GetComponent<UIPanel>();
		buyPanel.depth = mPanel.depth + 1;
		this._buy_UI.SetActiveSafe (false);
		this._main_UI.SetActiveSafe (true);

		UIGuildStaminaInfo tempui = null;
		// tempui is shared by both handlers: a press opens the stamina info window once and
		// anchors it to the button, and the press-out handler closes it.
		_active_Btn.onPress.Add(new EventDelegate(delegate ()
		{
			if(tempui == null)
			{
				var window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildStaminaInfo",false,false,false);
				if (window != null)
				{
					tempui = window.GetComponent<UIGuildStaminaInfo>();
					tempui.SetUI(_active_Btn.gameObject);
				}
			}
		}
		));
		_active_Btn.onPressOut.Add(new EventDelegate(delegate ()
		{
			if(tempui != null)
			{
				tempui.OnClose();
			}
		}
		));
	}
	/// <summary>
	/// UI一開始就創造清單
	/// </summary>
	public void _CreateIcon ()
	{   
		// Counts only table entries whose Condition1 is 0 and marks them true; SetBuyUI reads
		// Condition1 as the cost, so these are zero-cost icons and no buy handler is wired here.
		listCount = 0;
		foreach(int _guildIconKey in CommonData.Instance.mGuildIconTable.GetIDList())
		{
			int _ConditionKey = CommonData.Instance.mGuildIconTable.GetValue<int>(_guildIconKey,"Condition1");
			if(_ConditionKey == 0)
			{
				listCount ++;
				dict[_guildIconKey] = true;
			}
		}

		// Rows run from minIndex up to 0, one per five slots rounded up: listCount 12 gives
		// (12+4)/5 = 3 and minIndex -2, so rows -2, -1 and 0.
		_grid.minIndex = -((listCount + 4)/5) + 1;
		_grid.maxIndex = 0;
		
		_grid.onInitializeItem = delegate(GameObject go, int Wrap, int index) {

			// Each row prefab must hold at least five UIGuildIcon children, because ctrl[0] to
			// ctrl[4] are indexed directly, taken hidden ones too: a row is filled again after
			// its slots at or past listCount were hidden.
			List<UIGuildIcon> ctrl = new List<UIGuildIcon> ();
			go.GetComponentsInChildren<UIGuildIcon> (true, ctrl);
			int Index = 0;
			// Row indices are 0 or negative, so the absolute value times five is the row's first
			// slot: row -2 starts at slot 10, and with listCount 12 only ctrl[0] and ctrl[1] show.
			Index = Mathf.Abs(index * 5);
			//[0]
			if(listCount > Index)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl [0].gameObject.SetActiveSafe (true);
				ctrl[0]._settingUI(Index,dict,_rank);	
				// iconpath is read at click time, after _settingUI has filled it; _confirm is
				// invoked directly, so it must be assigned before any click.
				ctrl [0].choice = delegate () {
					_changeIcon = ctrl [0].iconpath;
					_confirm ();
					OnClose();         
				};
			}
			else
			{
				ctrl [0].gameObject.SetActiveSafe (false);
			}
			//[1]
			if (listCount > Index + 1)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl[1].gameObject.SetActiveSafe(true);
				ctrl[1]._settingUI(Index + 1,dict,_rank);			
				ctrl [1].choice = delegate () {
					_changeIcon = ctrl [1].iconpath;
					_confirm ();
					OnClose();         
				};
			}
			else
			{
				ctrl [1].gameObject.SetActiveSafe (false);
			}
			//[2]
			if(listCount > Index + 2)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl[2].gameObject.SetActiveSafe(true);  
				ctrl[2]._settingUI(Index + 2,dict,_rank);
				ctrl [2].choice = delegate () {
					_changeIcon = ctrl [2].iconpath;
					_confirm ();
					OnClose();         
				};
			}
			else
			{
				ctrl [2].gameObject.SetActiveSafe (false);
			}
			//[3]
			if(listCount > Index + 3)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl[3].gameObject.SetActiveSafe(true);
				ctrl[3]._settingUI(Index + 3,dict,_rank);
				ctrl [3].choice = delegate () {
					_changeIcon = ctrl [3].iconpath;
					_confirm ();
					OnClose();         
				};
			}
			else
			{
				ctrl [3].gameObject.SetActiveSafe (false);
			}
			//[4]
			if(listCount > Index + 4)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl [4].gameObject.SetActiveSafe (true);
				ctrl[4]._settingUI(Index + 4,dict,_rank);
				ctrl [4].choice = delegate () {
					_changeIcon = ctrl [4].iconpath;
					_confirm ();
					OnClose();         
				};
			}
			else
			{
				ctrl [4].gameObject.SetActiveSafe (false);
			}
		};         
		// Reset makes UIWrapContent run onInitializeItem again for its rows, so the new bounds and
		// callback take effect.
		_grid.Reset();
	}
	public void _LoadIcon (List<System.Object> data)
	{    
		// The list is kept by reference, so the purchase handler's Add also changes the list the
		// caller passed in.
		_icon_List = data;
		
		//UI創造時先放入未開啟清單
		listCount = 0;
		// Unlike _CreateIcon, listCount here counts every table entry, while only zero-cost keys
		// are reset to false, so priced keys keep whatever dict already held.
		foreach(int _guildIconKey in CommonData.Instance.mGuildIconTable.GetIDList())
		{
			int _ConditionKey = CommonData.Instance.mGuildIconTable.GetValue<int>(_guildIconKey,"Condition1");
			if(_ConditionKey == 0)
			{
				dict[_guildIconKey] = false;
			}
			listCount ++;
		}

		//將已開啟大頭貼加入清單
		if (_icon_List.Count != 0)
		{
			for (int z = 0; z < _icon_List.Count; z++)
			{
				Dictionary<string, object> a = _icon_List[z] as Dictionary<string, object>;
				// Only records with Type 0 are applied; each replaces the entry for its IconKey
				// with that Type value.
				if(Convert.ToInt32(a["Type"]) == 0)
				{
					dict[Convert.ToInt32(a["IconKey"])] = Convert.ToInt32(a["Type"]);
				}
			}
		}
		
		_grid.minIndex = -((listCount + 4)/5) + 1;
		_grid.maxIndex = 0;
		
		// Same row layout as in _CreateIcon, but each visible slot also gets a buy handler that
		// opens the purchase popup for that icon.
		_grid.onInitializeItem = delegate(GameObject go, int Wrap, int index) {
			
			List<UIGuildIcon> ctrl = new List<UIGuildIcon> ();
			go.GetComponentsInChildren<UIGuildIcon> (true, ctrl);
			int Index = 0;
			Index = Mathf.Abs(index * 5);
			//[0]
			if(listCount > Index)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl [0].gameObject.SetActiveSafe (true);
				ctrl[0]._settingUI(Index,dict,_rank);
				ctrl [0].buy = delegate () {
					SetBuyUI(ctrl[0]);
				};
				ctrl [0].choice = delegate () {
					_changeIcon = ctrl[0].iconpath;
					_confirm();
					OnClose();         
				};
			}
			else
			{
				ctrl [0].gameObject.SetActiveSafe (false);
			}
			//[1]
			if (listCount > Index + 1)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl[1].gameObject.SetActiveSafe(true);
				ctrl[1]._settingUI(Index + 1,dict,_rank);
				ctrl [1].buy = delegate () {
					SetBuyUI(ctrl[1]);          
				};
				ctrl [1].choice = delegate () {
					_changeIcon = ctrl[1].iconpath;
					_confirm();
					OnClose();         
				};
			}
			else
			{
				ctrl [1].gameObject.SetActiveSafe (false);
			}
			//[2]
			if(listCount > Index + 2)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl[2].gameObject.SetActiveSafe(true);  
				ctrl[2]._settingUI(Index + 2,dict,_rank);
				ctrl [2].buy = delegate () {
					SetBuyUI(ctrl[2]);          
				};
				ctrl [2].choice = delegate () {
					_changeIcon = ctrl[2].iconpath;
					_confirm();
					OnClose();         
				};
			}
			else
			{
				ctrl [2].gameObject.SetActiveSafe (false);
			}
			//[3]
			if(listCount > Index + 3)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl[3].gameObject.SetActiveSafe(true);
				ctrl[3]._settingUI(Index + 3,dict,_rank);
				ctrl [3].buy = delegate () {
					SetBuyUI(ctrl[3]);          
				};
				ctrl [3].choice = delegate () {
					_changeIcon = ctrl[3].iconpath;
					_confirm();
					OnClose();         
				};
			}
			else
			{
				ctrl [3].gameObject.SetActiveSafe (false);
			}
			//[4]
			if(listCount > Index + 4)
			{
				Dictionary<string, object> testdata = new Dictionary<string, object> ();
				ctrl [4].gameObject.SetActiveSafe (true);
				ctrl[4]._settingUI(Index + 4,dict,_rank);
				ctrl [4].buy = delegate () {
					SetBuyUI(ctrl[4]);          
				};
				ctrl [4].choice = delegate () {
					_changeIcon = ctrl[4].iconpath;
					_confirm();
					OnClose();         
				};
			}
			else
			{
				ctrl [4].gameObject.SetActiveSafe (false);
			}
		};
         
		_grid.Reset();
	}
	/// <summary>
	/// 購買視窗彈出
	/// </summary>
	/// <param name="icon">Icon.</param>
	private void SetBuyUI(UIGuildIcon icon)
	{
		// The popup text fills %cost with the current stamina and %point with this cost.
		int cost = Convert.ToInt32(CommonData.Instance.mGuildIconTable.GetValue<string>(icon._number,"Condition1"));
		_cost_text.text = Convert.ToString(cost);
		_buy_Icon.mainTexture = icon._icon.mainTexture;
		_buy_Rank.spriteName = icon._rank.spriteName;
		_buy_Main_Text.text = Localization.Get ("UI20696").Replace ("%cost", Convert.ToString (_stamina)).Replace ("%point", Convert.ToString (cost));
		// SetBuyUI runs on every buy click, so earlier handlers are cleared first; otherwise
		// handlers for earlier icons would remain and one click would send several purchases.
		_buy_Btn.onClick.Clear();
		_canel_Btn.onClick.Clear();
		_buy_Btn.onClick.Add(new EventDelegate(delegate ()
		{			
			// This local check only blocks the request; the server reply decides the outcome.
			if(_stamina < cost)
			{
				string loseMsg = Localization.Get("UI20699");
				Singleton<CUIManager>.Instance.ShowAlertMessage(loseMsg);
				return;
			}

			//送網頁購買動作           
			Dictionary<string, object> postData = new Dictionary<string, object>();
			postData ["iconkey"] = icon._number;
			postData ["type"] = 0;
			// The reply is a list whose first item is a map holding State and, for OK or Already,
			// Stamina; Already also sends the owned-icon list as the second item.
			CUIWebService.RequestWithConnectUI("guild/buyicon", Json.Serialize(postData),true, true, delegate(WebService.CWebServiceResult result) {
				List<object> temp = result.jsonValue.GetList();
				Dictionary<string, object> check = temp[0] as Dictionary<string, object>;
				if(Convert.ToString(check["State"]) == "OK")
				{
					_stamina = Convert.ToInt32(check["Stamina"]);
					//送購買icon正確資料給公會大頭貼表格添加icon
					Dictionary<string, object> myDict = new Dictionary<string, object>();
					myDict.Add("Type",0);
					myDict.Add("IconKey",icon._number);
					// On OK the bought icon is added locally as a Type 0 record and the grid is
					// rebuilt, so its key gets that Type; the player's guild stamina is updated to
					// match.
					_icon_List.Add(myDict);
					_changeGuildData();
					listCount = 0;
					_LoadIcon(_icon_List);
					_Energy_text.text = Convert.ToString(_stamina);    //icon購買成功，改變體力值
					this._buy_UI.SetActiveSafe (false);
					Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina = _stamina;
				}
				else if (Convert.ToString(check["State"]) == "Power Error")
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
				}
				else if (Convert.ToString(check["State"]) == "Not Join")
				{
					Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
				}
				else if (Convert.ToString(check["State"]) == "Already")
				{
					_stamina = Convert.ToInt32(check["Stamina"]);
					_changeGuildData();
					_Energy_text.text = Convert.ToString(_stamina);
					// Already replaces the local list with the server's list, then rebuilds the
					// grid from it.
					_icon_List = temp[1] as List<object>;
					listCount = 0;
					_LoadIcon(_icon_List);
					this._buy_UI.SetActiveSafe (false);
					Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina = _stamina;
				}
			});
		}));
		_canel_Btn.onClick.Add(new EventDelegate(delegate ()
		{ this._buy_UI.SetActiveSafe (false);}));
		this._buy_UI.SetActiveSafe (true);
	}
	public override string GetPath()
	{
		return "UILocal/Prefabs/Guild/UIGuildIconList";
	}
	public override bool OnUndo()
	{
		OnClose ();
		return true;
	}
}
