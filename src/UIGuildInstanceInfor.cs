/*
 * Shows one guild instance level: its name and description, entries left today, progress toward
 * the level's BrokenNeedGrade, and up to five possible drop items. Initialize wires the gift and
 * rank buttons to server requests that open follow-up windows. SettingData must then be called
 * with a level ID: it fills the labels and builds the ready button, and the gift and rank handlers
 * read _levelID when clicked. The ready button checks entries left, bag space, progress and
 * stamina in that order, then opens the team window. That window's callback enters the instance,
 * closes this window and switches to the fight scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using WebService;
using Game;

public class UIGuildInstanceInfor : CUIWindow
{
	public UIButton _rank_Btn;
	public UIButton _gift_Btn;
	public UIButton _ready_Btn;

	public UILabel _rank_Button_Text;
	public UILabel _gift_Button_Text;
	public UILabel _ready_Button_Text;

	public UILabel _title_Text;
	public UILabel _title_Explain_Text;
	public UILabel _allRank;
	public UILabel _grade_Rate;
	public UILabel _today_Usecount;
	public UILabel _useCount;
	
	public UILabel _possible_Monster;
	public UILabel _possible_Drop;
	/// <summary>
	/// Five fixed parents, one per drop slot; SettingData adds an ItemSlot under each in list
	/// order, so drops past the fifth are not shown.
	/// </summary>
	public GameObject _drop_item1;
	public GameObject _drop_item2;
	public GameObject _drop_item3;
	public GameObject _drop_item4;
	public GameObject _drop_item5;
	public CUIHint _cuihint;

	public UISprite _scrollbar;

	/// <summary>
	/// Set by SettingData and read by the gift and rank handlers at click time, so a click before
	/// SettingData sends whatever value the field holds.
	/// </summary>
	public int _levelID;

	/// <summary>
	/// Progress fraction stagerecord / BrokenNeedGrade stored by SettingData; the ready button
	/// blocks entry once it reaches 1.
	/// </summary>
	private float rate;

	public override void Initialize ()
	{
		_rank_Button_Text.text = Localization.Get("UI20751");
		_gift_Button_Text.text = Localization.Get("UI20752");
		_ready_Button_Text.text = Localization.Get("UI20753");

		_possible_Monster.text = Localization.Get("UI20749");
		_possible_Drop.text = Localization.Get("UI20750");

		_today_Usecount.text = Localization.Get("UI20755");
		_allRank.text = Localization.Get("UI20754");

		// Clearing before adding keeps a repeated Initialize from stacking a second handler on the
		// button.
		_gift_Btn.onClick.Clear();
		_gift_Btn.onClick.Add (new EventDelegate (delegate {

			Dictionary<string, object> jsonData = new Dictionary<string, object>();
			jsonData["levelID"] = _levelID;

			// The reply is a list. Element 0 is a dictionary with "State". On "OK", element 1 is
			// the gift list passed to UIGuildGiftRequest, and element 2 is a pair stored on
			// MainPlayer as gift item and count. "Not Join" marks the player as out of the guild,
			// "Lock Now" shows an alert, and any other state does nothing.
			CUIWebService.RequestWithConnectUI("guild/getlevelgift", MiniJSON.Json.Serialize(jsonData), true, true, delegate(CWebServiceResult result) {
				var resultitems = result.jsonValue.GetList();
				var resultDic = resultitems[0] as Dictionary<string,object>;
				if( Convert.ToString(resultDic["State"]) == "OK")
				{
					var items = resultitems[1] as List<object>;
					GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildGiftRequest",true,true,false,false);
					if(window != null)
					{
						UIGuildGiftRequest guildGiftRequest = window.GetComponent<UIGuildGiftRequest>();
						guildGiftRequest.SettingUI(items,_levelID);
					}
					// This runs outside the window null check, so the gift values are stored even
					// when the request window fails to open.
					var guildgift = resultitems[2] as List<object>;
					Singleton<MainPlayer>.Instance.guildgiftitem = Convert.ToString(guildgift[0]);
					Singleton<MainPlayer>.Instance.guildgiftcount = Convert.ToInt32(guildgift[1]);
				}
				else if(Convert.ToString(resultDic["State"]) == "Not Join")
				{
					Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					return;
				}
				else if(Convert.ToString(resultDic["State"]) == "Lock Now")
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
				}
			});
		}));

		_rank_Btn.onClick.Clear();
		_rank_Btn.onClick.Add (new EventDelegate (delegate {
			Dictionary<string, object> jsonData = new Dictionary<string, object>();
			jsonData["levelID"] = _levelID;
					
			// Only "Not Join" and "OK" are handled; on "OK", element 1 of the reply is the rank
			// list handed to UIGuildInstanceRank.
			CUIWebService.RequestWithConnectUI("guild/instancerank", MiniJSON.Json.Serialize(jsonData), true, true, delegate(CWebServiceResult result) {
			 	var resultitems = result.jsonValue.GetList();
			 	var resultDic = resultitems[0] as Dictionary<string,object>;
				if(Convert.ToString(resultDic["State"]) == "Not Join")
				{
					Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					return;
				}
				else if(Convert.ToString(resultDic["State"]) == "OK")
				{
					GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildInstanceRank",true,true,false,false);
					if(window != null)
					{
						UIGuildInstanceRank guildInstanceRank = window.GetComponent<UIGuildInstanceRank>();
						guildInstanceRank.SettingUI(resultitems[1] as List<object>);
					}
				}
			});

		}));
	}
	/// <summary>
	/// stagerecord is the grade reached on the level, and count is the number of entries already
	/// used. Both are captured by the ready button handler at the values passed here.
	/// </summary>
	public void SettingData(int _levelid, int stagerecord, int count)
	{
		_levelID = _levelid;
		// Runs when the window is destroyed and hides the hint if the level's hint flag has become
		// 1 by then; GuildInstanceHint is indexed by level ID.
		onSubDestroy.Add (delegate() {
			if(Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceHint[_levelid] == 1)
			{
				_cuihint.SetActiveType(false);
			}
		});
		// A flag of 1 always hides the hint; otherwise CheckHint decides whether it shows.
		if(Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceHint[_levelid] == 1)
		{
			_cuihint.SetActiveType(false);
		}
		else
		{
			bool ishint = false;
			ishint = Singleton<MainPlayer>.Instance.GuildInformation.CheckHint(_levelID);
			_cuihint.SetActiveType(ishint);
		}

		string greenlb = Singleton<CUIManager>.Instance.greenlb;

		// Entries left is LevelTime minus count; e.g. LevelTime 3 and count 1 give "2/3" with the
		// green prefix, while count 3 gives "0/3" with the red one.
		int usecount = CommonData.Instance.mLevelTable.GetValue<int>(_levelid,"LevelTime",0) - count;
		if(usecount <= 0)
		{
			greenlb = Singleton<CUIManager>.Instance.redlb;
		}
		_useCount.text = greenlb + Convert.ToString(usecount) + "/" + CommonData.Instance.mLevelTable.GetValue<string>(_levelid,"LevelTime",null);

		// Clamps the grade to BrokenNeedGrade so the label, fill bar and rate below never show
		// more than full.
		if(stagerecord > CommonData.Instance.mGuildLevelTable.GetValue<int>(_levelid,"BrokenNeedGrade",0))
		{
			stagerecord = CommonData.Instance.mGuildLevelTable.GetValue<int>(_levelid,"BrokenNeedGrade",0);
		}

		_grade_Rate.text = Convert.ToString( CommonData.Instance.mGuildLevelTable.GetValue<int>(_levelid,"BrokenNeedGrade",0) - stagerecord) + "/" 
			+ CommonData.Instance.mGuildLevelTable.GetValue<string>(_levelid,"BrokenNeedGrade",null);

		_levelID = _levelid;
		_title_Text.text = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(_levelid,"LevelNameID",null));
		_title_Explain_Text.text = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(_levelid,"DescriptionID",null));
		// E.g. stagerecord 30 and BrokenNeedGrade 100 give "30/100", a fill of 0.3 and a rate of
		// 0.3.
		_grade_Rate.text = Convert.ToString(stagerecord) + "/" + CommonData.Instance.mGuildLevelTable.GetValue<string>(_levelID,"BrokenNeedGrade",null);
		_scrollbar.fillAmount = (float)stagerecord/CommonData.Instance.mGuildLevelTable.GetValue<float>(_levelID,"BrokenNeedGrade",0);
		rate = (float)stagerecord/CommonData.Instance.mGuildLevelTable.GetValue<float>(_levelID,"BrokenNeedGrade",0);

		_ready_Btn.onClick.Clear();
		_ready_Btn.onClick.Add (new EventDelegate (delegate {

			// count is the value captured when SettingData ran, so entries used after the window
			// opened are not counted here.
			if(count >= CommonData.Instance.mLevelTable.GetValue<int>(_levelid,"LevelTime",0) )
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20777"));
				return;
			}


			// With a full bag a message box opens, and its button hides and then reopens the
			// backpack window.
			if(!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
			{
				Singleton<CUIManager>.Instance.ShowMessage(string.Empty,string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate {

					Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
					Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true,false);
				}));
				return;
			}
			// A cleared level (rate 1 after clamping) cannot be entered again from here.
			if(rate >= 1)
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20807"));
				return;
			}

			// The team group is set before the stamina check, so it changes even when entry is
			// then refused for lack of stamina.
			Singleton<BattleInfo>.Instance.teamGroupID = CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "Team",0);
            if ((long)Singleton<MainPlayer>.Instance.Stamina >= CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "StaminaCost", 0))
            {
                // Holds up to two entry limits from the level table, each added only when its type
                // column is positive. If both columns name the same type, Dictionary.Add throws.
                Dictionary<LevelLimitType, int> dictionaryLimit = new Dictionary<LevelLimitType, int>();
                if (CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "LevellimitType_01", 0) > 0)
                {
                    dictionaryLimit.Add((LevelLimitType)CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "LevellimitType_01", 0), CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "LevellimitSet_01", 0));
                }
                if (CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "LevellimitType_02", 0) > 0)
                {
                    dictionaryLimit.Add((LevelLimitType)CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "LevellimitType_02", 0), CommonData.Instance.mLevelTable.GetValue<int>(_levelid, "LevellimitSet_02", 0));
                }
                GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, true, false, false);
                if (window != null)
                {
                    UITeam team = window.GetComponent<UITeam>();
                    team.levelID = _levelid;
                    // Callbacks nest in order: team confirm, EnterInstance, TweenClose, then one
                    // quest record for this level's battle number and the scene switch.
                    team.Init(Singleton<BattleInfo>.Instance.teamGroupID, 0, delegate
                    {
                        Singleton<BattleInfo>.Instance.EnterInstance(_levelid, delegate
                        {
                            this.TweenClose(delegate
                            {
                                Singleton<MainPlayer>.Instance.QuestAddRecord(16, BattleInfo.getLevelBattleNumber(_levelid), 1);

                                Singleton<BattleInfo>.Instance.ToFightingScene(true);
                            });

                        }, true);
                    }, UITeam.UIType.EnterFight, dictionaryLimit);
                }
            }
			else
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20699"));
			}

		}));

		// The list can be longer than five; len caps the loop at the five fixed parents.
		List<string> dropitemlist = GetDropItemList(_levelid);

		int len = dropitemlist.Count;

		if(len > 5)
		{
			len = 5;
		}

		for(int i = 0; i < len; i++)
		{
			GameObject DropItem = null;

			switch(i)
			{
			case 0:
				DropItem = NGUITools.AddChild(_drop_item1, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
				break;
			case 1:
				DropItem = NGUITools.AddChild(_drop_item2, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
				break;
			case 2:
				DropItem = NGUITools.AddChild(_drop_item3, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
				break;
			case 3:
				DropItem = NGUITools.AddChild(_drop_item4, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
				break;
			case 4:
				DropItem = NGUITools.AddChild(_drop_item5, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
				break;
			}

			// Each drop is shown as an amount of 1, with the amount label blanked so no count
			// appears.
			Item temp = new Item(dropitemlist[i],1);
			ItemSlot itemSlot = DropItem.GetComponent<ItemSlot>();
			itemSlot.SetItem(temp,true,ItemSlotType.None,false);
			itemSlot.ItemAmount.text = string.Empty;
		}
	}

	/// <summary>
	/// Reads the level's GoldChestID and walks that drop's rows. For each item ID above 10 it
	/// builds the key itemID + "0" + DropMaxQuality; e.g. item 1203 with quality "4" gives
	/// "120304". Repeated keys are skipped and first-seen order is kept. A drop with no rows gives
	/// an empty list.
	/// </summary>
	public List<string> GetDropItemList(int levelID)
	{
		List<string> itemlist = new List<string> ();

		//Drop ItemList
		int dropID = CommonData.Instance.mLevelDrop.GetValue<int>(levelID, "GoldChestID",0);
		for (int i = 0, imax = CommonData.Instance.mDropTable.GetIDCount(dropID); i < imax;i++)
		{
			var quaility = CommonData.Instance.mDropTable.GetValue<string>(dropID, i, "DropMaxQuality",null);
			var itemID = CommonData.Instance.mDropTable.GetValue<int>(dropID, i, "Drop_ItemID", 0);
			if(itemID > 10 && (!itemlist.Contains(itemID.ToString() + "0" +  CommonData.Instance.mDropTable.GetValue<string>(dropID, i, "DropMaxQuality",null))))
			{
				itemlist.Add(itemID.ToString() + "0" + CommonData.Instance.mDropTable.GetValue<string>(dropID, i, "DropMaxQuality",null));
			}
		}

		return itemlist;
	}

	/// <summary>
	/// Same prefab path that UIGuildInstanceList uses to open this window.
	/// </summary>
	public override string GetPath ()
	{
		return "UILocal/Prefabs/Guild/UIGuildInstanceInfor";
	}
	public override bool OnUndo ()
	{
		OnClose ();
		return true;
	}
}
