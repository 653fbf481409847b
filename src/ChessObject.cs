/*
 * Drives one square of a chess-board bonus screen. SettingUI reads the square's stored level and
 * hero from MainPlayer's ChessBoardList, fills its labels from mChessBoardTable, and calls
 * SetUIType to show exactly one of the locked, unlockable, empty or hero panels. The open/upgrade,
 * assign-hero and remove-hero buttons each send a request to a chess_board endpoint. On an OK
 * reply the handler updates ChessBoardList locally and calls SettingUI again so the square
 * redraws. Handlers read a power value before and after the local change and pass both to
 * ShowChessboardPower, while the owner-supplied SetAllUI and setHint callbacks let one square
 * refresh the whole board or its hint marker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class ChessObject : MonoBehaviour
{
    public UIButton _upgrade_Btn;
    public UIButton _reset_Btn;
    public UIButton _addHero_Btn;
    public UIButton _open_Btn;
    public UILabel _name_Text;
    public UILabel _attribute_Text1;
    public UILabel _attribute_Text2;
    public UILabel _lock_Text;
    public UISprite _main_Icon;
    public UISprite _BackGround_Icon;	
	public GameObject _hero_UI;
	public GameObject _noSet_UI;
	public GameObject _lock_UI;
	public GameObject _unlock_UI;	
	public GameObject cuiHint;	
	public GameObject icon_Fahter;	
	public UIHeroIcon heroicon;
	/// <summary>
	/// Supplied by SettingUI's caller and invoked after a hero is assigned, so every square can
	/// redraw, not only this one.
	/// </summary>
	public Action SetAllUI;
	/// <summary>
	/// Supplied by SettingUI's caller and invoked only after a successful open or upgrade.
	/// </summary>
	public Action setHint;
	/// <summary>
	/// Key into ChessBoardData and the row ID used in both chess-board tables.
	/// </summary>
	public int posID;
	/// <summary>
	/// Filled from GetChessBoardLevel and used only to filter the hero choice list in Oninput.
	/// </summary>
	public int level;
	/// <summary>
	/// Stored level of this square, or 0 when ChessBoardData has no entry for posID; it drives the
	/// costs, the percentages and which panel is shown.
	/// </summary>
	public int addnumber;	
	private string resoursepath = "Texture/Icon/";
	private string resoursepathuilocal = "UILocal/Common/";
	/// <summary>
	/// Records which panel SetUIType last showed; OnUpgradeClick declares a local int with the same
	/// name that hides this field inside that method.
	/// </summary>
	private ChessType type;	
	private GameObject inputdialog;
	public void SettingUI(int _posID,Action callback,Action sethint)
	{
		SetAllUI = callback;
		setHint = sethint;
		// All four state panels are hidden first, and SetUIType then turns exactly one on, so
		// repeated calls never leave two panels visible.
		GameObjectExtensions.SetActiveSafe(_hero_UI,false);
		GameObjectExtensions.SetActiveSafe(_noSet_UI,false);
		GameObjectExtensions.SetActiveSafe(_lock_UI,false);
		GameObjectExtensions.SetActiveSafe(_unlock_UI,false);
		posID =_posID;
		level = Singleton<MainPlayer>.Instance.ChessBoardList.GetChessBoardLevel(posID);
		
		// Each list is cleared before adding because SettingUI runs again after every server
		// reply; without the Clear, handlers would pile up and fire several times per click.
		_upgrade_Btn.onClick.Clear();
		_upgrade_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnUpgradeClick)));
		_addHero_Btn.onClick.Clear();
		_addHero_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(Oninput)));	
		_reset_Btn.onClick.Clear();
		_reset_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnResetHeroClick)));
		_open_Btn.onClick.Clear();
		// Opening an unopened square shares the upgrade handler, which treats addnumber 0 as the
		// opening case.
		_open_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(OnUpgradeClick)));	
		
		int heroID = 0;
		addnumber = 0;
		// With no entry the square counts as unopened, so addnumber and heroID stay 0.
		if(Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.ContainsKey(posID))
		{			
			addnumber = Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData[posID].Level;
			heroID = Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData[posID].HeroID;
		}
		string text = "0";
		//文字
		if(addnumber > 1)
		{					
			 // The bonus grows linearly as OriginPer + (addnumber-1)*GrowingPer, divided by 100.
			 // With OriginPer 500, GrowingPer 100 and addnumber 3 this is (500+200)/100 = 7, shown
			 // as "7%".
			 text = Convert.ToString((CommonData.Instance.mChessBoardTable.GetValue<float>(posID,
														"OriginPer",0)+ 
														(addnumber-1)*CommonData.Instance.mChessBoardTable.GetValue<float>(posID,
														"GrowingPer",0))/100f);
		}
		else
		{
			 // Levels 0 and 1 both show the base OriginPer/100.
			 text = Convert.ToString(CommonData.Instance.mChessBoardTable.GetValue<float>(posID,
														"OriginPer",0)/100f);
		}

		_BackGround_Icon.spriteName = CommonData.Instance.mChessBoardTable.GetValue<string>(posID,
														"BackGroundIcon",null);	
		// The name is reset here on every call. SetUIType appends "+level" to it, so calling
		// SetUIType without this reset would append the suffix twice.
		_name_Text.text = Localization.Get(CommonData.Instance.mChessBoardTable.GetValue<string>(posID,
														"Text",null));
		_attribute_Text1.text = CommonData.Instance.ChangeAttributetoShortText(
														CommonData.Instance.mChessBoardTable.GetValue<string>(posID,
														"Attribute",null));		
		_attribute_Text2.text = text + "%";

		SetUIType(addnumber,heroID);
		
	}
	/// <summary>
	/// 撤掉英雄
	/// </summary>
	private void OnResetHeroClick()
	{
		// Assigning HeroID 0 to the position is how this handler asks the server to remove the
		// square's hero.
		var itemData = new Dictionary<string, object>();
		itemData.Add("PosID",posID);
		itemData.Add("HeroID",0);
		CUIWebService.RequestWithConnectUI("chess_board/setherochessboard",Json.Serialize(itemData),
			true,true,(result) =>
			{
			    var dictionaryData = result.jsonValue.GetMap();
				if(dictionaryData.ContainsKey("State"))
                {
                    if(Convert.ToString(dictionaryData["State"]) == "OK")
					{
						// Power is read before the local change and again after it, so
						// ShowChessboardPower can show the difference; if the SetHero call moved
						// outside this pair, both reads would be equal.
						var PowerValue = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
						Singleton<MainPlayer>.Instance.ChessBoardList.SetHero(posID,0);
						SettingUI(posID,SetAllUI,setHint);
						var PowerValueNow = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
						Singleton<CUIManager>.Instance.ShowChessboardPower(PowerValue,PowerValueNow);
					}					
					else if(Convert.ToString(dictionaryData["State"]) == "No Hero")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262039"));
					}
					else if(Convert.ToString(dictionaryData["State"]) == "Hero Error")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262040"));
					}
					else if(Convert.ToString(dictionaryData["State"]) == "Open Error")
					{
						// On Open Error the local entry is dropped, so the redraw shows the square
						// as unopened.
						Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.Remove(posID);
						SettingUI(posID,SetAllUI,setHint);
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262038"));
					}
					else
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
					} 
				}
				else
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
				} 
			});
	}
	/// <summary>
	/// 選擇英雄 彈出選單
	/// </summary>
	private void Oninput()
	{		
		// Candidates are filtered by position and by level, not by addnumber.
		var HeroGridList = Singleton<MainPlayer>.Instance.ChessBoardList.GetChoiceHeroList(posID,level);		
		GameObject uiwindow = null;		
		string text = string.Empty;
		uiwindow = Singleton<CUIManager>.Instance.ShowWindow(
						"UILocal/Prefabs/ChessBoard/UIChessBoardChoice", true,false,false,false);
		//文字
		if(addnumber > 1)
		{					
			 // Uses the same percent formula as SettingUI, passed to the choice window only for
			 // display.
			 text = Convert.ToString((CommonData.Instance.mChessBoardTable.GetValue<float>(posID,
														"OriginPer",0)+ 
														(addnumber-1)*CommonData.Instance.mChessBoardTable.GetValue<float>(posID,
														"GrowingPer",0))/100f);
		}
		else
		{
			 text = Convert.ToString(CommonData.Instance.mChessBoardTable.GetValue<float>(posID,
														"OriginPer",0)/100f);
		}
		if (uiwindow != null)
		{
			var ChessboardChoice = uiwindow.GetComponent<UIChessBoardChoice>();	
			// OnChoiceHeroClick is handed to the window, which calls it with the picked hero ID
			// and a callback of its own.
			ChessboardChoice.SettingUI(posID,HeroGridList,CommonData.Instance.ChangeAttributetoShortText(
														CommonData.Instance.mChessBoardTable.GetValue<string>(posID,
														"Attribute",null)),text,OnChoiceHeroClick);
		}
		
	}
	
	private void OnChoiceHeroClick(int setHero,Action callback)
	{
		// A setHero of 0 is ignored, so removing a hero only goes through OnResetHeroClick.
		if(setHero ==0) return;
		var itemData = new Dictionary<string, object>();
		itemData.Add("PosID",posID);
		itemData.Add("HeroID",setHero);
		CUIWebService.RequestWithConnectUI("chess_board/setherochessboard",Json.Serialize(itemData),
			true,true,(result) =>
			{
			    var dictionaryData = result.jsonValue.GetMap();
				if(dictionaryData.ContainsKey("State"))
                {
                    if(Convert.ToString(dictionaryData["State"]) == "OK")
					{
						var PowerValue = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
						Singleton<MainPlayer>.Instance.ChessBoardList.SetHero(posID,setHero);
						SettingUI(posID,SetAllUI,setHint);						
						// After the local update and redraw, the window's callback runs first and
						// then SetAllUI, which refreshes every square on the board.
						if (callback != null) { callback(); }
						if(SetAllUI != null) { SetAllUI(); }						
						var PowerValueNow = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
						Singleton<CUIManager>.Instance.ShowChessboardPower(PowerValue,PowerValueNow);
					}
					else if(Convert.ToString(dictionaryData["State"]) == "No Hero")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262039"));
					}
					else if(Convert.ToString(dictionaryData["State"]) == "Hero Error")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262040"));
					}
					else if(Convert.ToString(dictionaryData["State"]) == "Open Error")
					{
						Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.Remove(posID);
						SettingUI(posID,SetAllUI,setHint);
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262038"));
					}
					else
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
					} 
				}
				else
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
				} 
			});		
	}
	/// <summary>
	/// 升級盤面
	/// </summary>	
	private void OnUpgradeClick()
	{
		//花費
		long cost = 0; 
		string text = string.Empty;
		// Holds an item ID read from the table that names the currency; it is used both for the
		// item name in the prompt and, later, for the money type.
		int type = 0;
		//第一次
		if(addnumber == 0)
		{
			// Opening (addnumber 0) reads the open currency and a flat open cost instead of the
			// level-scaled upgrade cost.
			type = CommonData.Instance.mChessBoardTable.GetValue<int>(posID,
				"OpenCostMoney",0);
			cost = CommonData.Instance.mChessBoardTable.GetValue<int>(posID,
				"OpebCost",0);
			string itemName = Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(type,"Item_Name", string.Empty));
			text = Localization.Get("UI262035").Replace("%money",itemName).Replace("%cost",Convert.ToString(cost));
		}
		else
        {
			type = CommonData.Instance.mChessBoardTable.GetValue<int>(posID,
				"UpgradeCostMoney",0);
			// The upgrade cost grows linearly as UpgradeBaseCost + (addnumber-1)*UpgradeCost. With
			// base 100, step 50 and addnumber 3 the cost is 100 + 2*50 = 200.
			cost = CommonData.Instance.mChessBoardTable.GetValue<int>(posID,
				"UpgradeBaseCost",0) + (addnumber-1) * CommonData.Instance.mChessBoardTable.GetValue<int>(posID,
				"UpgradeCost",0);
			string itemName = Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(type, "Item_Name", string.Empty));
			text = Localization.Get("UI262036").Replace("%money", itemName).Replace("%cost", Convert.ToString(cost));
			}
		// The gate is the OpenLevel of the next level, addnumber+1, in mChessBoardUpgradeTable.
		// Below it the player only sees the required level and no confirm dialog opens.
		if(Singleton<MainPlayer>.Instance.Level < CommonData.Instance.mChessBoardUpgradeTable
				.GetValue<int>(posID,addnumber+1,
				"OpenLevel",0))
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage(
				Localization.Get("UI262041")
				.Replace("%level",CommonData.Instance.mChessBoardUpgradeTable
				.GetValue<string>(posID,addnumber+1,
				"OpenLevel")));
			return;
		}
		else
		{
			// The delegate runs only if the player confirms; cost and type are captured when the
			// dialog opens.
			Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, text,
				 new EventDelegate(()=>
				 {
					MainPlayer.EMoney moneytype = MainPlayer.TabletoMoneyType(type);
					//花費銅幣夠嗎
					if ((long)Singleton<MainPlayer>.Instance.GetMoney(moneytype) < cost)
					{
						Singleton<CUIManager>.Instance.ShowNoMoneyDialog(() => { }, type);
						return;
					}					
					var itemData = new Dictionary<string, object>();
					itemData.Add("PosID",posID);
					// The level sent is the current level, not the target level.
					itemData.Add("Level",addnumber);
					CUIWebService.RequestWithConnectUI("chess_board/upgradechessboard",Json.Serialize(itemData),
						true,true,(result) =>
						{
						    var dictionaryData = result.jsonValue.GetMap();
							if(dictionaryData.ContainsKey("State"))
							{
								if(Convert.ToString(dictionaryData["State"]) == "OK")
								{
									var PowerValue = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
									//拿取銅幣費用
									Singleton<MainPlayer>.Instance.SetMoney(moneytype, Singleton<MainPlayer>.Instance.GetMoney(moneytype) - Convert.ToUInt32(cost));
									// An existing entry is levelled up. A missing entry means this
									// was the opening, so the position is created instead.
									if(Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.ContainsKey(posID))
									{
										Singleton<MainPlayer>.Instance.ChessBoardList.LevelUp(posID);
									}
									else
									{
										Singleton<MainPlayer>.Instance.ChessBoardList.OpenPos(posID);
									}
									SettingUI(posID,SetAllUI,setHint);									
									var PowerValueNow = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
									Singleton<CUIManager>.Instance.ShowChessboardPower(PowerValue,PowerValueNow);
									Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eLegion);
									if(setHint != null)
									{
										setHint();
									}
								}							
								else if(Convert.ToString(dictionaryData["State"]) == "Money Error")
								{
									Singleton<CUIManager>.Instance.ShowNoMoneyDialog(() => { }, type);
								}
								else if(Convert.ToString(dictionaryData["State"]) == "Level Error")
								{
									// On Level Error the level in the reply replaces the local one
									// before the redraw.
									Singleton<MainPlayer>.Instance.ChessBoardList.SetLevel(posID,Convert.ToInt32(dictionaryData["Level"]));
									SettingUI(posID,SetAllUI,setHint);
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262037"));
								}
								else if(Convert.ToString(dictionaryData["State"]) == "Open Error")
								{
									Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.Remove(posID);
									SettingUI(posID,SetAllUI,setHint);
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI262038"));
								}
								else
								{
									// Any other State repeats the required-level message for the
									// next level.
									Singleton<CUIManager>.Instance.ShowAlertMessage(
									Localization.Get("UI262041")
										.Replace("%level", CommonData.Instance.mChessBoardUpgradeTable
										.GetValue<string>(posID, addnumber + 1,
									"OpenLevel")));
								}
							}
							else
							{
								Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
							}							
							// fnUpdateUI runs after every reply, whatever its State.
							if(Singleton<MainPlayer>.Instance.fnUpdateUI != null)
							{
								Singleton<MainPlayer>.Instance.fnUpdateUI();
							}
						});
					}), null,null);
		}
	}
	/// <summary>
	/// 設定樣式 heroID = 0為選擇英雄樣式 lv = 0 為升級按鈕樣式
	/// </summary>
	/// <param name="lv"></param>
	/// <param name="hID"></param>
	private void SetUIType(int lv,int hID)
	{
		// cuiHint shows once the player reaches the next level's OpenLevel; the lock branch below
		// hides it again.
		if(Singleton<MainPlayer>.Instance.Level >= CommonData.Instance.mChessBoardUpgradeTable
				.GetValue<int>(posID,addnumber+1,
				"OpenLevel",0))
		{
			GameObjectExtensions.SetActiveSafe(cuiHint,true);			
		}
		else
		{			
			GameObjectExtensions.SetActiveSafe(cuiHint,false);
		}

		Color top = new Color(1f,1f,1f);
        Color bottom = new Color(145f/255f,1f,1f);
		string Icon = string.Empty;
		// The table's Icon name picks a base sprite, and unknown names fall back to the same
		// sprite as Soldier.
		switch(CommonData.Instance.mChessBoardTable.GetValue<string>(posID,"Icon",null))
		{
			case "King":
				Icon = "ID_UI_p375";
				break;
			case "Queen":
				Icon = "ID_UI_p374";
				break;
			case "Castle":
				Icon = "ID_UI_p373";
				break;
			case "Bishop":
				Icon = "ID_UI_p372";
				break;
			case "Knight":
				Icon = "ID_UI_p371";
				break;
			case "Soldier":
				Icon = "ID_UI_p370";
				break;
			default:
				Icon = "ID_UI_p370";
				break;
		}
		//開龍樣件
		if(lv == 0)
		{	
			Icon = Icon + "_a" ;
			_main_Icon.spriteName = Icon;
			_name_Text.gradientBottom = bottom;
			_name_Text.gradientTop = top;
			
			GameObjectExtensions.SetActiveSafe(_upgrade_Btn.gameObject,false);
			GameObjectExtensions.SetActiveSafe(_reset_Btn.gameObject,false);
			if(Singleton<MainPlayer>.Instance.Level >= CommonData.Instance.mChessBoardUpgradeTable
				.GetValue<int>(posID,1,
				"OpenLevel",0))
			{
				GameObjectExtensions.SetActiveSafe(_unlock_UI,true);
				type = ChessType.Unlock;
			}
			else
			{
				GameObjectExtensions.SetActiveSafe(_lock_UI,true);
				_lock_Text.text= Localization.Get("UI262013").Replace("%level",
				CommonData.Instance.mChessBoardUpgradeTable
				.GetValue<string>(posID,1,
				"OpenLevel"));
				type = ChessType.Lock;	
				GameObjectExtensions.SetActiveSafe(cuiHint,false);
			}		
		}
		//已開啟
		else
		{
			// The level picks a sprite suffix and gradient tier: 1 gives _a, 2 gives _b, 3-5 _c,
			// 6-9 _d, 10-14 _e, and 15 and above _f. For example, lv 7 appends "_d".
			if(lv <= 1) {
				Icon = Icon + "_a" ;
				top = new Color(1f,1f,1f);
				bottom = new Color(145f/255f,1f,1f);
			}
			else if(lv <= 2) {
				Icon = Icon + "_b" ;
                top = new Color(200f / 255f, 1f, 156f / 255f);
                bottom = new Color(9f / 255f, 1f, 0f);
			}
			else if(lv <= 5) {
				Icon = Icon + "_c" ;
                top = new Color(156f / 255f, 243f / 255f, 1f);
                bottom = new Color(0f, 149f / 255f, 1f);
			}
			else if(lv <= 9) {
				Icon = Icon + "_d" ;
                top = new Color(241f / 255f, 156f / 255f, 1f);
                bottom = new Color(184f / 255f, 49f / 255f, 0f);
			}
			else if(lv <= 14) {
				Icon = Icon + "_e" ;
                top = new Color(1f, 1f, 156f / 255f);
                bottom = new Color(1f, 1f, 0f);
			}
			else {
				Icon = Icon + "_f" ;
                top = new Color(1f, 135f / 255f, 81f / 255f);
                bottom = new Color(1f, 45f / 255f, 0f);
			}			
			_main_Icon.spriteName = Icon;
			_name_Text.gradientBottom = bottom;
			_name_Text.gradientTop = top;
			_name_Text.text = _name_Text.text+"+"+Convert.ToString(lv);
			GameObjectExtensions.SetActiveSafe(_upgrade_Btn.gameObject,true);
			GameObjectExtensions.SetActiveSafe(_reset_Btn.gameObject,true);			
			//選擇英雄
			if(hID == 0)
			{				
				GameObjectExtensions.SetActiveSafe(_noSet_UI,true);
				type = ChessType.NoSet;	
			}
			//英雄設置
			else
			{
				GameObjectExtensions.SetActiveSafe(_hero_UI,true);
				// The hero icon prefab is loaded and attached under icon_Fahter on the first call
				// only, then reused by later calls.
				if(heroicon == null)
                {
					GameObject hero = UnityEngine.Resources.Load(resoursepathuilocal + "HeroIcon") as GameObject;
					heroicon = NGUITools.AddChild(icon_Fahter,hero).GetComponent<UIHeroIcon>();
				}
				var currentHero = Singleton<MainPlayer>.Instance.GetHeroByID(hID);						
				// Clicking the hero icon reopens the hero choice window through Oninput.
				heroicon.Init(Singleton<MainPlayer>.Instance.GetHeroByID(hID),Oninput,UIHeroIcon.Type.eNormal);	
				type = ChessType.SetHero;	
			}		
			
		}				
	}
	
}
