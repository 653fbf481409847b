/*
 * Drives one entry of the guild instance list. SettingUI hides all four buttons, then shows one
 * state. When opentime is MinValue the state is buy or not open; otherwise it is normal while
 * progress is below 1, and reset or finished once progress reaches 1. The open and reset buttons
 * call the server. On "OK" they store the returned instance list in _instancelist and invoke
 * _openinstance or _updateInstanceList so the owner can react. GetImfor supplies the entry count
 * that the go-to button passes to UIGuildInstanceInfor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WebService;

public class UIGuildInstanceList : MonoBehaviour {

	public UIButton _goTo_Btn;
	public UIButton _choice_Btn;
	public UIButton _limit_Btn;
	public UIButton _open_Btn;
    
	public UILabel _top_Title;
    public UILabel _bottom_Title1_1;
    public UILabel _bottom_Title1_2;
	public UILabel _bottom_Title2;
	public UILabel _goTo_Button_Text;
	public UILabel _choice_Button_Text;
	public UILabel _limit_Btn_Text;
	public UILabel _open_Btn_Text;
	public UILabel _scrollbar_Text;

	public GameObject _bottom_gameobject1;
	public GameObject _bottom_gameobject2;

	public UISprite _scrollbar;

	public UITexture _Instance_Icon;

	/// <summary>
	/// Set by the owner and invoked without a null check: _openinstance after a successful open,
	/// and _updateInstanceList after a successful reset.
	/// </summary>
	public System.Action _openChiceUI;
	public System.Action _closeOriginUI;
	public System.Action _openinstance;
	public System.Action _updateInstanceList;

	public UIPanel _icon_Panel;

	public int _mystate;
	public int _nowgrade;
	public int _levelID;
	public int _count;
	/// <summary>
	/// Replaced with element 1 of the server reply after a successful open or reset.
	/// </summary>
	public List<object> _instancelist = new List<object>();

	/// <summary>
	/// Time left until the instance clears, seven days after opentime, measured against UtcNow.
	/// </summary>
	private TimeSpan t1 = new TimeSpan();

	/// <summary>
	/// Copies Count from the first entry whose LevelID matches _levelID; if none match, _count
	/// keeps its previous value. It matches against _levelID, so it must run after SettingUI.
	/// </summary>
	public void GetImfor(List<object> datalist)
	{
		for(int i = 0; i < datalist.Count; i++)
		{
			var data = datalist[i] as Dictionary<string,object>;
			if( Convert.ToInt32(data["LevelID"]) == _levelID)
			{
				_count = Convert.ToInt32(data["Count"]);
				break;
			}
		}
	}
	/// <summary>
	/// Each state method shows only its own button, so all four are hidden first.
	/// </summary>
	void closeUI()
	{
		_goTo_Btn.gameObject.SetActiveSafe(false);
		_limit_Btn.gameObject.SetActiveSafe(false);
		_choice_Btn.gameObject.SetActiveSafe(false);
		_open_Btn.gameObject.SetActiveSafe(false);
	}
	public void SettingUI(int state, DateTime opentime, int stagerecord,int levelID, int depth)
	{

		closeUI();

		// One above the given depth so the icon panel draws over its parent.
		_icon_Panel.depth = depth + 1;

		_mystate = state;
		_nowgrade = stagerecord;
		_levelID = levelID;
				
		_top_Title.text = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(_levelID,"LevelNameID",null));

		_goTo_Button_Text.text = Localization.Get("UI20735");
		_choice_Button_Text.text = Localization.Get("UI20736");
		_limit_Btn_Text.text = Localization.Get("UI20740");
		_open_Btn_Text.text = Localization.Get("UI20742");

		// E.g. opened two days ago gives t1 of about five days.
		DateTime nowtime = DateTime.UtcNow;
		DateTime cleantime = opentime.AddDays(7);
		t1 = cleantime - nowtime;

		float rate = (float)stagerecord/CommonData.Instance.mGuildLevelTable.GetValue<float>(_levelID,"BrokenNeedGrade",0);
		// opentime of MinValue means never opened: state 1 or below offers buying, and higher
		// states show not open.
		if(opentime == DateTime.MinValue)
		{
			//未挑戰
			//未購買
			if(state <= 1)
			{
				SetBuy();
			}
			//未開放
			else
			{
				SetNotOpen();
			}

		}
		//當前狀態
		else if(rate < 1f)
		{
			SetNormal();
		}
		else if(rate >= 1f)
		{			
			//時限內已清除
			if(state <= 1)
			{
				SetReset();
			}
			else
			{
				SetFinish();
			}
		}


		_goTo_Btn.onClick.Clear();
		// The handler captures this call's stagerecord but reads _count at click time, so a later
		// GetImfor is still passed through.
		_goTo_Btn.onClick.Add (new EventDelegate (delegate {
			GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildInstanceInfor",true,true,false,false);
			if(window != null)
			{
				UIGuildInstanceInfor guildInforUI = window.GetComponent<UIGuildInstanceInfor>();
				guildInforUI.SettingData(_levelID,stagerecord,_count);
			}
				
		}));

		_open_Btn.onClick.Clear();
		_open_Btn.onClick.Add (new EventDelegate (delegate {

			// Local check of guild stamina against OpenNeedActive before any request is sent.
			if(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina < CommonData.Instance.mGuildLevelTable.GetValue<int>(_levelID,"OpenNeedActive",0))
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("Not Have Enough Guild Stamina"));
				return;
			}
			Dictionary<string, object> jsonData = new Dictionary<string, object>();
			jsonData["levelID"] = _levelID;

			CUIWebService.RequestWithConnectUI("guild/buyguildinstance", MiniJSON.Json.Serialize(jsonData), true, true, delegate(CWebServiceResult result) {

				var resultitems = result.jsonValue.GetList();
				var resultDic = resultitems[0] as Dictionary<string,object>;

				if(Convert.ToString(resultDic["State"]) == "Not Join")
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20694"));
					return;
				}
				// "Not Enough Stamina" returns without a message, and states other than the three
				// checked are ignored.
				if(Convert.ToString(resultDic["State"]) == "Not Enough Stamina")
				{
					return;
				}
				else if(Convert.ToString(resultDic["State"]) == "OK")
				{
					Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina = Convert.ToInt32(resultDic["Stamina"]);
					_instancelist = resultitems[1] as List<object>;
					_openinstance.Invoke();
				}
			});

		}));
	}
	/// <summary>
	/// Shows the open button with an empty bar, and puts the opening cost OpenNeedActive in the
	/// second bottom group.
	/// </summary>
	void SetBuy()
	{
		_open_Btn.gameObject.SetActiveSafe(true);
		_scrollbar_Text.text = Localization.Get("UI20740");
		_scrollbar.fillAmount = 0;
		
		GameObjectExtensions.SetActiveSafe(_bottom_gameobject1, false);
        GameObjectExtensions.SetActiveSafe(_bottom_gameobject2, true);
        _bottom_Title1_1.text = Localization.Get("UI20743");
        _bottom_Title1_2.text = CommonData.Instance.mGuildLevelTable.GetValue<string>(_levelID, "OpenNeedActive", null);
	}
	/// <summary>
	/// Shows only the limit button with an empty bar, and hides both bottom groups.
	/// </summary>
	void SetNotOpen()
	{
		_limit_Btn.gameObject.SetActiveSafe(true);
		_limit_Btn_Text.text = Localization.Get("UI20740");
		GameObjectExtensions.SetActiveSafe(_bottom_gameobject1, false);
        GameObjectExtensions.SetActiveSafe(_bottom_gameobject2, false);

		GameObjectExtensions.SetActiveSafe(_limit_Btn.gameObject,true);
		_scrollbar_Text.text = Localization.Get("UI20740");
		_scrollbar.fillAmount = 0;
	}
	/// <summary>
	/// Shows the countdown only when t1.Days is 1 to 6; e.g. 5 days 3 hours fills %day with 5 and
	/// %hour with 3. The bar is _nowgrade over BrokenNeedGrade.
	/// </summary>
	void SetNormal()
	{
		_goTo_Btn.gameObject.SetActiveSafe(true);
		if(t1.Days < 7 && t1.Days > 0)
		{
            _bottom_Title2.text = Localization.Get("UI20746").Replace("%day", Convert.ToString(t1.Days)).Replace("%hour", Convert.ToString(t1.Hours));
			GameObjectExtensions.SetActiveSafe(_bottom_gameobject1, true);
            GameObjectExtensions.SetActiveSafe(_bottom_gameobject2, false);
		}
		else
		{
			GameObjectExtensions.SetActiveSafe(_bottom_gameobject1, false);
			GameObjectExtensions.SetActiveSafe(_bottom_gameobject2, false);
		}
		_scrollbar.fillAmount = (float)_nowgrade/CommonData.Instance.mGuildLevelTable.GetValue<float>(_levelID,"BrokenNeedGrade",0);
		_scrollbar_Text.text = Convert.ToString(_nowgrade) + "/" + CommonData.Instance.mGuildLevelTable.GetValue<string>(_levelID,"BrokenNeedGrade",null);
	}
	/// <summary>
	/// The reset handler is registered here, only when the entry reaches this state. On "OK" it
	/// restarts the entry locally: t1 becomes exactly seven days, the grade goes to 0, and
	/// SetNormal runs. Because t1.Days is 7, the countdown stays hidden until it drops below seven.
	/// </summary>
	void SetReset()
	{

		_choice_Btn.gameObject.SetActiveSafe(true);
		GameObjectExtensions.SetActiveSafe(_bottom_gameobject1, false);
		GameObjectExtensions.SetActiveSafe(_bottom_gameobject2, false);
		_scrollbar.fillAmount = 1;
		_scrollbar_Text.text = Localization.Get("UI20738");

		_choice_Btn.onClick.Clear();
		_choice_Btn.onClick.Add (new EventDelegate (delegate {
			
			Dictionary<string, object> jsonData = new Dictionary<string, object>();
			jsonData["levelID"] = _levelID;
			
			CUIWebService.RequestWithConnectUI("guild/resetguildinstance", MiniJSON.Json.Serialize(jsonData), true, true, delegate(CWebServiceResult result) {
				
				var resultitems = result.jsonValue.GetList();
				var resultDic = resultitems[0] as Dictionary<string,object>;
				
				if(Convert.ToString(resultDic["State"]) == "Not Join")
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20694"));
					return;
				}
				if(Convert.ToString(resultDic["State"]) == "Not Enough Stamina")
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage("Not Enough Stamina");
					return;

				}
				else if(Convert.ToString(resultDic["State"]) == "OK")
				{
					Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina = Convert.ToInt32(resultDic["Stamina"]);
					_instancelist = resultitems[1] as List<object>;
					_updateInstanceList.Invoke();

					DateTime nowtime = DateTime.UtcNow;
					DateTime cleantime = nowtime.AddDays(7);
					t1 = cleantime - nowtime;
					_nowgrade = 0;
					closeUI();
					SetNormal();
				}
			});
			
		}));
	}
	/// <summary>
	/// Full bar with the limit button; unlike SetReset it offers no action.
	/// </summary>
	void SetFinish()
	{
		GameObjectExtensions.SetActiveSafe(_bottom_gameobject1, false);
		GameObjectExtensions.SetActiveSafe(_bottom_gameobject2, false);
		_limit_Btn.gameObject.SetActiveSafe(true);
		_limit_Btn_Text.text = Localization.Get("UI20738");
		_scrollbar.fillAmount = 1;
		_scrollbar_Text.text = Localization.Get("UI20738");
	}

}
