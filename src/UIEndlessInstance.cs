/*
 * Drives the endless-tower screen. It lists every row of the endless level table as a vertical
 * wrap grid, scrolls a SpringPanel to the player's current floor, and sends taps on a floor to a
 * team-select and battle flow. Progress lives on the MainPlayer singleton (endlessLevel,
 * endlessoldLevel, bestendlesslevel, endlesscount, endlessbuycount, Gem). datalist is a snapshot
 * that GetLevelList builds from that state, so each path that changes progress rebuilds datalist
 * and then refreshes the grid. Server calls for reset, buying attempts, claiming a floor reward,
 * jumping to the record and the guild ranking change local state only after an "OK" state, mostly
 * once the reward dialog closes. settingUI(type) is the shared refresh: after a short delay it
 * re-inits the grid and chooses how to scroll and animate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using System.Linq;
using Game;

/// <summary>
/// CUIWindow subclass. Initialize wires every button handler once, and OnUndo handles the back
/// action by closing open sub-panels before the window itself.
/// </summary>
public class UIEndlessInstance : CUIWindow {
  
	public UIButton _rule_Btn;
	public UIButton _rule_Close_Btn;
	public UIButton _reward1_Btn;
	public UIButton _reward2_Btn;
	public UIButton _reward3_Btn;
	public UIButton _reward_confirm_Btn;
	public UIButton _reset_Btn;
	public UIButton _fast_Btn;
	public UIButton _reward_Btn;
	public UILabel _resetandbuy;
	public UILabel _rule_Text;
	public UILabel _normal_Text;
	public UILabel _sliver_Text;
	public UILabel _gold_Text;
	public UILabel _reward_rule_Text;
	public UILabel _reward_score;
	public UISprite _left1;
	public UISprite _left2;
	public UISprite _right1;
	public UISprite _right2;
	/// <summary>
	/// Scroll spring whose target y comes from a floor index as index * 136 - 857. Each move
	/// disables it, sets the target and strength, then re-enables it to start the move.
	/// </summary>
	public SpringPanel sp;
	public UITexture AnimationIcon;
	public GameObject _rule_UI;
	public GameObject reward_UI;
	public GameObject _normalreward_up;
	public GameObject _normalreward_open;
	public GameObject _sliverreward_up;
	public GameObject _sliverreward_open;
	public GameObject _goldreward_up;
	public GameObject _goldreward_open;
	public GameObject _animation_UI;
	public Animation _animation;
	public UIWrapContent _grid;
	public UIScrollView _scrollview;
	public UIPanel up1;
	public UIPanel up2;
	public UIPanel up3;
	public UIPanel up4;
	/// <summary>
	/// Slot scripts switched together: setAction(false) while a scroll or animation runs, and
	/// setAction(true) when it finishes.
	/// </summary>
	public List<EndlessInstanceSlot> uislot = new List<EndlessInstanceSlot>();
	/// <summary>
	/// Grid rows from GetLevelList. Index 0 and the last index are padding rows, and the rest
	/// follow the level table order. Each row holds LevelID, Number, Record, the three reward IDs
	/// and a Clear state.
	/// </summary>
	List<Dictionary<string, int>> datalist = new List<Dictionary<string, int>>();
	int nowlevel;
	string Iconresoursepath = "Texture/Icon/";
	/// <summary>
	/// _rule_open and reward_open record which sub-panel is visible, so OnUndo can close it before
	/// closing the window.
	/// </summary>
	bool _rule_open;
	bool reward_open;
	/// <summary>
	/// Counts the extra sound plays that playsound makes during the jump to the record floor.
	/// </summary>
	int soundcount;
	/// <summary>
	/// While true, tapping a floor reopens the jump-to-record dialog instead of starting a fight.
	/// It is left true only when that dialog's confirm found too few gems.
	/// </summary>
	bool _gotocheck;

	/// <summary>
	/// Waits until the end of the frame before resetting the scroll view, so the reset sees the
	/// layout built during that frame.
	/// </summary>
	IEnumerator timestop2()
	{
		yield return new WaitForEndOfFrame();
		_scrollview.ResetPosition();
	}

	public override void Initialize()
	{
		// Shows the player's own icon on the animation object, loaded from Resources by path.
		AnimationIcon.mainTexture = Resources.Load(Iconresoursepath + Singleton<MainPlayer>.Instance.GetIcon()) as Texture;
		nowlevel = Singleton<MainPlayer>.Instance.endlessLevel;
		// Clamps the level to the table size, e.g. a stored level of 55 against a 50-row table
		// gives 50.
		if(nowlevel > CommonData.Instance.mEndlessLevelTable.Count()){nowlevel = CommonData.Instance.mEndlessLevelTable.Count();}
		_animation_UI.SetActiveSafe(false);
		reward_UI.SetActiveSafe(false);

		_rule_UI.SetActiveSafe(false);
		// Stacks the four sub-panels directly above this window's depth, with up4 on top. Each
		// slot also gets Depth + 4.
		up1.depth = Depth + 1;
		up2.depth = Depth + 2;
		up3.depth = Depth + 3;
		up4.depth = Depth + 4;

		Singleton<CUIManager>.Instance.SetSoftClipSfx(this.up3, this, true, this.up3);

		datalist = GetLevelList();
		int count = Singleton<MainPlayer>.Instance.endlesscount;
		// With zero attempts left, the label gets the text used when the button will buy an
		// attempt. Otherwise it gets the reset text.
		if(count <= 0)
		{
			_resetandbuy.text = Localization.Get("UI250016");
		}else{
			_resetandbuy.text = Localization.Get("UI250022");
		}


		_rule_Text.text = Localization.Get("UI250002").Replace("%number",Convert.ToString(count));

		// The grid has the table rows plus two padding rows, and each side sprite grows 136 per
		// row. For example, 30 floors gives 32 * 136 = 4352.
		_left1.height = 136 * datalist.Count();
		_left2.height = 136 * datalist.Count();
		_right1.height = 136 * datalist.Count();
		_right2.height = 136 * datalist.Count();
		
		_rule_Btn.onClick.Add(new EventDelegate(delegate () {
			_rule_UI.SetActiveSafe(true);
			_rule_open = true;
		}));
		_rule_Close_Btn.onClick.Add(new EventDelegate(delegate () {
			_rule_UI.SetActiveSafe(false);
			_rule_open = false;
		}));
		// The wrap grid uses indices 0 down to -(rows-1) (see minIndex and maxIndex in timestop3),
		// so Abs turns them into datalist positions. For example, index -3 shows datalist[3].
		// Items past the end of the list stay hidden.
		_grid.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			go.SetActiveSafe(false);
			EndlessInstanceSlot _script = go.GetComponent<EndlessInstanceSlot>();			
			if(index == 0){index = 0;}else{index = Mathf.Abs(index);}
			if(datalist.Count > index)
			{
				go.SetActiveSafe(true);
				Dictionary<string, int> levelDataDict = datalist[index];
				// Each slot receives its Clear state, level ID and floor number. It also gets
				// PlayeFight, OpenRewardUI and buyEndlessCount as callbacks.
				_script.SettingUI(levelDataDict["Clear"], levelDataDict["LevelID"], PlayeFight, levelDataDict["Number"],Depth + 4, OpenRewardUI,buyEndlessCount);
			}
		};

		
		// With no attempts left the button buys one. Otherwise it asks for confirmation and resets
		// the run.
		_reset_Btn.onClick.Add(new EventDelegate(delegate () {
			if(Singleton<MainPlayer>.Instance.endlesscount <= 0)
			{
				BuyInstanceCount();
			}else{
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250023"), new EventDelegate(() => {
				   ResetInstance();
			    }), null, null);
			}
		}));
		_fast_Btn.onClick.Add(new EventDelegate(delegate () {
			OnFastClick();
		}));

		_reward_Btn.onClick.Add(new EventDelegate(delegate () {
			
			// Ranking needs a guild. guildid 0 is checked locally before the request, and the
			// server can still answer "No Guild".
			if(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0)
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI250031"));
				return;
			}
			CUIWebService.RequestWithConnectUI("fighting/getendlessrank", "{}", true, true, (WebService.CWebServiceResult result) =>
			{
				Dictionary<string, object> results = result.jsonValue.GetMap();
				if(Convert.ToString(results["State"]) == "OK")
				{
					GameObject uiobject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UIEndlessReward");
					if(uiobject != null)
					{
						UIEndlessReward script = uiobject.GetComponent<UIEndlessReward>();
						// The response's time is a seconds offset added to the server clock,
						// giving the reward window an absolute DateTime.
						script.settingUI(results["data"] as List<object>,Convert.ToInt32(results["my"]),Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt64(results["time"])),Convert.ToInt32(results["rank"]),Convert.ToInt32(results["score"]));
					}		
				}
				else{
					if (Convert.ToString(results["State"]) == "No Guild")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI250031"));
					}
					else if (Convert.ToString(results["State"]) == "Ranking")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20256"));
					}
					else
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("Error"));
					}
				}
				
			});

		}));
	}
	/// <summary>
	/// Runs after the server accepts a purchase. It sets the attempts to exactly 1 rather than
	/// adding, refreshes the labels and grid, and deducts the price locally. The price is read at
	/// the new endlessbuycount, which matches the row BuyInstanceCount showed as endlessbuycount +
	/// 1 before the increment. For example, buycount 2 shows row 3, then buycount becomes 3 and row
	/// 3 is charged.
	/// </summary>
	void buyEndlessCount()
	{
		Singleton<MainPlayer>.Instance.endlesscount = 1;
		Singleton<MainPlayer>.Instance.endlessbuycount +=  1;
		int count = Singleton<MainPlayer>.Instance.endlesscount;
		if(count <= 0)
		{
			_resetandbuy.text = Localization.Get("UI250016");
		}else{
			_resetandbuy.text = Localization.Get("UI250022");
		}
		_rule_Text.text = Localization.Get("UI250002").Replace("%number",Convert.ToString(count));
		datalist.Clear();
		datalist = GetLevelList();
		// Sets the grid range from 0 down to -(rows-1), matching the negative indices handled in
		// onInitializeItem.
		_grid.minIndex = 0 - datalist.Count() + 1;
		_grid.maxIndex = 0;
		settingUI(0);
		Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eEndlessLevel);
		int nextcost = CommonData.Instance.mEndlessBuyCountTable.GetValue<int>(Singleton<MainPlayer>.Instance.endlessbuycount, "Cost", 0);
		Singleton<MainPlayer>.Instance.Gem = Singleton<MainPlayer>.Instance.Gem -  Convert.ToUInt32(nextcost);
		
		if(Singleton<MainPlayer>.Instance.fnUpdateUI != null)
		{
			Singleton<MainPlayer>.Instance.fnUpdateUI();
		}
	}
	/// <summary>
	/// Shared refresh entry point. The work runs in timestop3 after 0.1 s, so state a caller sets
	/// right after this call is in place when the scroll target is read. Type 0 is a plain refresh,
	/// 1 animates from endlessoldLevel to a new level, 2 scrolls without a callback, 3 scrolls and
	/// re-enables slots, and 4 offers the jump to the record.
	/// </summary>
	public void settingUI(int _type)
	{
		StartCoroutine(timestop3(_type));
	}
	IEnumerator timestop3(int _type)
	{
		yield return new WaitForSeconds(0.1f);
		// Re-inits the grid from the current datalist before any scrolling, so rows show the
		// latest Clear states.
		_grid.minIndex = 0 - datalist.Count() + 1;
		_grid.maxIndex = 0;
		_grid.Init();
		_scrollview.ResetPosition();
		if(_type == 0)
		{
			// Below the top floor, scrolls to the current floor and enables the slots when the
			// spring stops. At the top, no scroll happens here.
			if (Singleton<MainPlayer>.Instance.endlessLevel < CommonData.Instance.mEndlessLevelTable.Count())
			{
				this.TweenToNow(delegate
				{
					for (int i = 0; i < this.uislot.Count; i++)
					{
						this.uislot[i].setAction(true);
					}
				}, Singleton<MainPlayer>.Instance.endlessLevel);
			}

			// A reset run (level 0) with a saved record and attempts left only clears the jump
			// flag. Any other case below the top floor sets the same scroll and callback again.
			if(Singleton<MainPlayer>.Instance.endlessLevel == 0 && Singleton<MainPlayer>.Instance.bestendlesslevel != 0 && Singleton<MainPlayer>.Instance.endlesscount != 0)
			{
				int gotocount = Singleton<MainPlayer>.Instance.bestendlesslevel + 1;
				if(Singleton<MainPlayer>.Instance.bestendlesslevel >= CommonData.Instance.mEndlessLevelTable.Count())
				{
					gotocount = Singleton<MainPlayer>.Instance.bestendlesslevel;
				}
				_gotocheck = false;
			}else if (Singleton<MainPlayer>.Instance.endlessLevel < CommonData.Instance.mEndlessLevelTable.Count())
			{
				this.TweenToNow(delegate
				{
					for (int i = 0; i < this.uislot.Count; i++)
					{
						this.uislot[i].setAction(true);
					}
				}, Singleton<MainPlayer>.Instance.endlessLevel);
			}
		}else if(_type == 1){
			// Clamps endlessLevel so the scroll target never passes the last floor. It then locks
			// the slots while the spring moves to the previously shown floor. Only if the level
			// differs does timestop play the climb animation toward the new one.
			if(Singleton<MainPlayer>.Instance.endlessLevel + 1 > CommonData.Instance.mEndlessLevelTable.Count()){Singleton<MainPlayer>.Instance.endlessLevel = CommonData.Instance.mEndlessLevelTable.Count();}
				for (int i = 0; i < this.uislot.Count; i++)
					{
						this.uislot[i].setAction(false);
					}
			TweenToNow(delegate{
				if(Singleton<MainPlayer>.Instance.endlessoldLevel != Singleton<MainPlayer>.Instance.endlessLevel)
				{
					StartCoroutine(timestop());
				}
			}, Singleton<MainPlayer>.Instance.endlessoldLevel);

		}else if(_type == 2){
			// Scroll target clamped to the table size. No onFinished is set here, so the slots
			// stay as the caller left them.
			if(Singleton<MainPlayer>.Instance.endlessLevel < CommonData.Instance.mEndlessLevelTable.Count())
			{
				TweenToNow(null,Singleton<MainPlayer>.Instance.endlessLevel);	
			}else{
				TweenToNow(null,CommonData.Instance.mEndlessLevelTable.Count());	
			}
			
		}else if(_type == 3){
			// At the top floor the target is one row lower (endlessLevel - 1). Both branches
			// enable the slots when the spring stops.
			if(Singleton<MainPlayer>.Instance.endlessLevel < CommonData.Instance.mEndlessLevelTable.Count())
			{
				TweenToNow(delegate
				{
					for (int i = 0; i < this.uislot.Count; i++)
					{
						this.uislot[i].setAction(true);
					}
				}, Singleton<MainPlayer>.Instance.endlessLevel);
			}else{
				TweenToNow(delegate
				{
					for (int i = 0; i < this.uislot.Count; i++)
					{
						this.uislot[i].setAction(true);
					}
				}, Singleton<MainPlayer>.Instance.endlessLevel - 1);
			}
		}else if(_type == 4){
			// The floor offered by the jump is one past the record, capped at the record when the
			// record already reaches the last row. For example, a record of 12 of 40 offers 13,
			// and 40 of 40 offers 40.
			int gotocount = Singleton<MainPlayer>.Instance.bestendlesslevel + 1;
				if(Singleton<MainPlayer>.Instance.bestendlesslevel >= CommonData.Instance.mEndlessLevelTable.Count())
				{
					gotocount = Singleton<MainPlayer>.Instance.bestendlesslevel;
				}
			_gotocheck = false;
				 Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250012").Replace("%gem",Convert.ToString(CommonData.Instance.GetSetting("EndlessGotoRecordCost"))).Replace("%number",Convert.ToString(gotocount)), new EventDelegate(() => {
				   // The flag is set on confirm and cleared after the reward panel opens. The
				   // early return on too few gems leaves it set, so the next floor tap in
				   // PlayeFight asks again.
				   _gotocheck = true;
				   if(Convert.ToUInt32(CommonData.Instance.GetSetting("EndlessGotoRecordCost")) > Singleton<MainPlayer>.Instance.Gem)
				   {
					   Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
					   return;
				   }
				   
				   // Opens the reward panel in mode 1, where chest prices cover every reward floor
				   // up to the record.
				   OpenRewardUI(1);
				   
				   _gotocheck = false;
			    }), new EventDelegate(() => {
			    	_gotocheck = false;
			    }), null);
		}
		// The fast-jump button shows only at floor 0 with a saved record, the same condition
		// OnFastClick checks.
		if(Singleton<MainPlayer>.Instance.endlessLevel > 0 || Singleton<MainPlayer>.Instance.bestendlesslevel == 0)
		{
			_fast_Btn.gameObject.SetActiveSafe(false);
		}else{
			_fast_Btn.gameObject.SetActiveSafe(true);
		}
	}

	/// <summary>
	/// Half a second after the return scroll, plays the hero out and in animations in sequence.
	/// NewRecordPlay then moves the view to the new floor.
	/// </summary>
	IEnumerator timestop()
	{
		yield return new WaitForSeconds(0.5f);
		_animation_UI.SetActiveSafe(true);
		StartCoroutine(_animation.PlayWithOptionsCrossFade("UI_endless_hero_out", delegate{
			StartCoroutine(_animation.PlayWithOptionsCrossFade("UI_endless_hero_in01", delegate{
				NewRecordPlay();
			}));
		}));
	}
	/// <summary>
	/// Moves the spring to floor count: target y = count * 136 - 857, e.g. floor 5 gives -177.
	/// Strength 30 makes this move faster than the 5 used for the record and new-floor moves. A
	/// null callback leaves the spring's existing onFinished unchanged.
	/// </summary>
	void TweenToNow(System.Action _callback = null,int count = 0)
	{
		this.sp.enabled = false;
		this.sp.target = new Vector3(0f,count * 136 - 857,0f);
		this.sp.strength = 30f;
		this.sp.enabled = true;
		if (_callback != null)
		{
			this.sp.onFinished = delegate ()
			{
				_callback();
			};
		}
	}

	/// <summary>
	/// Finishes the level-change animation. It rebuilds datalist and the grid, hides the animation
	/// object and springs slowly to endlessLevel. When the spring stops, it marks endlessoldLevel
	/// as caught up, enables the slots, and swaps onFinished for an empty delegate so later spring
	/// stops don't rerun this.
	/// </summary>
	void NewRecordPlay()
	{
		
		Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_EndlessInstance_Down");
		datalist.Clear();
		datalist = GetLevelList();
		for (int i = 0; i < this.uislot.Count; i++)
					{
						this.uislot[i].setActionLock(false);
					}
					_grid.Reset();
					this.sp.enabled = false;
					_animation_UI.SetActiveSafe(false);
					this.sp.target = new Vector3(0f,Singleton<MainPlayer>.Instance.endlessLevel * 136 - 857,0f);
					this.sp.strength = 5f;
					this.sp.enabled = true;
					this.sp.onFinished = delegate ()
					{
						Singleton<MainPlayer>.Instance.endlessoldLevel = Singleton<MainPlayer>.Instance.endlessLevel;
						for (int i = 0; i < this.uislot.Count; i++)
						{
							this.uislot[i].setAction(true);
						}
						this.sp.onFinished = delegate(){};
					};
	}
	/// <summary>
	/// Scrolls to the record floor after a jump, using recordcount - 1 as the target while the
	/// sound loop plays alongside. When the spring stops, it plays the hero arrival, then rebuilds
	/// datalist and the grid, re-enables the slots, updates the hint and clears onFinished.
	/// </summary>
	void GotoRecord()
	{	
		int recordcount = Singleton<MainPlayer>.Instance.bestendlesslevel + 1;
				if(Singleton<MainPlayer>.Instance.bestendlesslevel >= CommonData.Instance.mEndlessLevelTable.Count())
				{
					recordcount = Singleton<MainPlayer>.Instance.bestendlesslevel;
				}
		soundcount = 0;
		Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_EndlessInstance_Down");
		StartCoroutine(playsound());
		this.sp.enabled = false;
		this.sp.target = new Vector3(0f,(recordcount - 1) * 136 - 857,0f);
		this.sp.strength = 5f;
		this.sp.enabled = true;
		this.sp.onFinished = delegate ()
		{
			StartCoroutine(_animation.PlayWithOptionsCrossFade("UI_endless_hero_in02", delegate{
				_animation_UI.SetActiveSafe(false);
				datalist.Clear();
				datalist = GetLevelList();
				for (int i = 0; i < this.uislot.Count; i++)
				{
					this.uislot[i].setAction(true);
				}
				_grid.ResetAll();
				Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eEndlessLevel);
				this.sp.onFinished = delegate(){};
			}));
		};
		
	}

	/// <summary>
	/// Plays one extra down sound every 0.1 s until soundcount reaches bestendlesslevel / 2, using
	/// integer division. For example, a record of 9 gives 4 extra sounds after the one in
	/// GotoRecord, and a record of 1 gives none.
	/// </summary>
	IEnumerator playsound()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.1f);
			if(soundcount >= Singleton<MainPlayer>.Instance.bestendlesslevel / 2){break;}
			Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_EndlessInstance_Down");
			soundcount++;	
		}
	}

	/// <summary>
	/// Fight callback handed to each slot. While _gotocheck is set, it repeats the jump-to-record
	/// offer instead of fighting. At floor 0 with a saved record, it asks for confirmation before
	/// calling gofight.
	/// </summary>
	void PlayeFight(int levelID)
	{
		if(_gotocheck)
		{
			int gotocount = Singleton<MainPlayer>.Instance.bestendlesslevel + 1;
				if(Singleton<MainPlayer>.Instance.bestendlesslevel >= CommonData.Instance.mEndlessLevelTable.Count())
				{
					gotocount = Singleton<MainPlayer>.Instance.bestendlesslevel;
				}
				 Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250012").Replace("%gem",Convert.ToString(CommonData.Instance.GetSetting("EndlessGotoRecordCost"))).Replace("%number",Convert.ToString(gotocount)), new EventDelegate(() => {
				   _gotocheck = true;
				   if(Convert.ToUInt32(CommonData.Instance.GetSetting("EndlessGotoRecordCost")) > Singleton<MainPlayer>.Instance.Gem)
				   {
					   Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
					   return;
				   }
				   
				   OpenRewardUI(1);
				   
				   _gotocheck = false;
			    }), new EventDelegate(() => {
			    	_gotocheck = false;
			    }), null);
			return;
		}

		if(Singleton<MainPlayer>.Instance.endlessLevel == 0 && Singleton<MainPlayer>.Instance.bestendlesslevel != 0)
		{
			Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250038"), new EventDelegate(() => {
			    gofight(levelID);
		    }), null, null);
		}else{
			gofight(levelID);
		}
	}
	/// <summary>
	/// Sets the battle team group from the level row and checks stamina against StaminaCost. It
	/// collects up to two level limits (each type column above 0, mapped to its set value) and
	/// opens the team window. The team window's confirm enters the instance. Once entered, the
	/// callback records quest progress, marks the battle as Unlimited and loads the fight scene.
	/// </summary>
	void gofight(int levelID)
	{
		Singleton<BattleInfo>.Instance.teamGroupID = CommonData.Instance.mLevelTable.GetValue<int>(levelID,"Team",0);
		if(Singleton<MainPlayer>.Instance.Stamina >= CommonData.Instance.mLevelTable.GetValue<int>(levelID,"StaminaCost",0))
		{
			Dictionary<LevelLimitType,int> levellimittype = new Dictionary<LevelLimitType,int>();
			
			if(CommonData.Instance.mLevelTable.GetValue<int>(levelID,"LevellimitType_01",0) > 0)
			{
				levellimittype.Add((LevelLimitType)CommonData.Instance.mLevelTable.GetValue<int>(levelID,"LevellimitType_01",0),CommonData.Instance.mLevelTable.GetValue<int>(levelID,"LevellimitSet_01",0));
			}
			if(CommonData.Instance.mLevelTable.GetValue<int>(levelID,"LevellimitType_02",0) > 0)
			{
				levellimittype.Add((LevelLimitType)CommonData.Instance.mLevelTable.GetValue<int>(levelID,"LevellimitType_02",0),CommonData.Instance.mLevelTable.GetValue<int>(levelID,"LevellimitSet_02",0));
			}

			GameObject uiObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam");
			if(uiObject != null)
			{
				
				UITeam script = uiObject.GetComponent<UITeam>() as UITeam;
				script.levelID = levelID;
				script.Init(Singleton<BattleInfo>.Instance.teamGroupID,CommonData.Instance.mLevelTable.GetValue<int>(levelID,"LevelCharPower",0),delegate { 
					Singleton<BattleInfo>.Instance.EnterInstance(levelID, delegate {
						Singleton<MainPlayer>.Instance.QuestAddRecord((int) QuestTargetType.TargetType_16, BattleInfo.getLevelBattleNumber(levelID), 1);
						Singleton<BattleInfo>.Instance.BattleType = BattleType.Unlimited;
	          			Singleton<BattleInfo>.Instance.ToFightingScene();
						}
					, true);
	        	},UITeam.UIType.EnterFight,levellimittype);
			}

		}else{
			Singleton<CUIManager>.Instance.ShowAlertMessage("UI20017");
		}
	}
	/// <summary>
	/// Shows the chest panel for mode _type: 0 for the next floor's reward, 1 for the jump to the
	/// record. Click lists are cleared first so repeated opens don't stack handlers. The three
	/// chests pass click 0, 1 and 2 to GetReward.
	/// </summary>
	void OpenRewardUI(int _type = 0)
	{
		
		reward_UI.SetActiveSafe(true);
		reward_open = true;
		_reward1_Btn.onClick.Clear();
		_reward2_Btn.onClick.Clear();
		_reward3_Btn.onClick.Clear();
		_reward_confirm_Btn.onClick.Clear();
		refreshRewardUI(_type);

		_reward1_Btn.onClick.Add(new EventDelegate(delegate () {
			GetReward(0,_type);
		}));
		_reward2_Btn.onClick.Add(new EventDelegate(delegate () {
			GetReward(1,_type);
		}));
		_reward3_Btn.onClick.Add(new EventDelegate(delegate () {
			GetReward(2,_type);
		}));
		// The confirm handler asks first, then posts setendlessreward. On OK it advances one floor
		// and updates the record when the new floor's row, matched by its EndlessLevel column, has
		// RecordLevel 1.
		_reward_confirm_Btn.onClick.Add(new EventDelegate(delegate () {
			//submit
			Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250009"), new EventDelegate(() => {
			   CUIWebService.RequestWithConnectUI("fighting/setendlessreward", "{}", true, true, (WebService.CWebServiceResult result) =>
				{
					Dictionary<string, object> results = result.jsonValue.GetMap();
					if(Convert.ToString(results["State"]) == "OK")
					{
						
						Singleton<MainPlayer>.Instance.endlessLevel +=1;
						Singleton<MainPlayer>.Instance.endlessoldLevel = Singleton<MainPlayer>.Instance.endlessLevel;
						foreach(int key in CommonData.Instance.mEndlessLevelTable.GetIDList())
						{
							if(CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"EndlessLevel",0) == Singleton<MainPlayer>.Instance.endlessLevel && CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"RecordLevel",0) == 1)
							{
								Singleton<MainPlayer>.Instance.bestendlesslevel = Singleton<MainPlayer>.Instance.endlessLevel;
							}
						}
						reward_UI.SetActiveSafe(false);
						reward_open = false;
						datalist.Clear();
						datalist = GetLevelList();
						_grid.ResetAll();
						_scrollview.ResetPosition();
					}else{
						Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
					}
				});
		    }), null, null);
		}));
	}
	/// <summary>
	/// Resets all three chests to closed and hides confirm, then counts reward floors (LevelID 0)
	/// up to the record. The loop stops at the first row whose Number exceeds bestendlesslevel, and
	/// padding rows carry LevelID -1, so they never count. Mode 0 shows the flat silver and gold
	/// prices and the next floor's GainScore. Mode 1 multiplies the prices by the count and shows
	/// the summed score; for example, 3 reward floors at a silver price of 20 show 60.
	/// </summary>
	void refreshRewardUI(int _type)
	{
		_normalreward_up.SetActiveSafe(true);
		_sliverreward_up.SetActiveSafe(true);
		_goldreward_up.SetActiveSafe(true);
		_normalreward_open.SetActiveSafe(false);
		_sliverreward_open.SetActiveSafe(false);
		_goldreward_open.SetActiveSafe(false);
		_reward_confirm_Btn.gameObject.SetActiveSafe(false);
		int count = 0;
		int countscore = 0;
		foreach(Dictionary<string, int> datadict in datalist)
		{
			if(datadict["Number"] > Singleton<MainPlayer>.Instance.bestendlesslevel) { break; }
			if(datadict["LevelID"] == 0)
			{
				count +=1;
				countscore += CommonData.Instance.mEndlessLevelTable.GetValue<int>(datadict["Number"],"GainScore",0);
			}
			
			
		}
		if(_type == 0)
		{
			_sliver_Text.text = Convert.ToString(Convert.ToInt32(CommonData.Instance.GetSetting("EndlessSliverRewardCost")));
			_gold_Text.text = Convert.ToString(Convert.ToInt32(CommonData.Instance.GetSetting("EndlessGoldRewardCost")));
			_reward_rule_Text.text = Localization.Get("UI250015");
			_reward_score.text = CommonData.Instance.mEndlessLevelTable.GetValue<string>(Singleton<MainPlayer>.Instance.endlessLevel + 1,"GainScore",null);		
		}else{
			_sliver_Text.text = Convert.ToString(count * Convert.ToInt32(CommonData.Instance.GetSetting("EndlessSliverRewardCost")));
			_gold_Text.text = Convert.ToString(count * Convert.ToInt32(CommonData.Instance.GetSetting("EndlessGoldRewardCost")));
			_reward_rule_Text.text = Localization.Get("UI250014");
			_reward_score.text = Convert.ToString(countscore);
		}
	}

	/// <summary>
	/// Works out a chest's gem price and asks before claiming. Click 0 is the normal chest, priced
	/// 0; clicks 1 and 2 use the silver and gold settings. Mode 0 goes to _getreward, which checks
	/// gems. Mode 1 recounts reward floors up to the record as refreshRewardUI does, checks gems
	/// itself and goes to _gotorecord.
	/// </summary>
	void GetReward(int click,int _type)
	{
		uint cost = 0;
		if(_type == 0)
		{	if(click == 1)
			{
				cost = Convert.ToUInt32(CommonData.Instance.GetSetting("EndlessSliverRewardCost"));
			}else if (click == 2){
				cost = Convert.ToUInt32(CommonData.Instance.GetSetting("EndlessGoldRewardCost"));
			}
			// A zero price uses the free-claim text; any other price uses the text showing the gem
			// amount.
			if(cost == 0)
			{
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250019"), new EventDelegate(() => {
				   _getreward(cost,click);
			    }), null, null);
			}else{
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250010").Replace("%gem",Convert.ToString(cost)), new EventDelegate(() => {
				   _getreward(cost,click);
			    }), null, null);
			}		
		}else if(_type == 1){
			int count = 0;
			int gem = 0;
			if(click == 1)
			{
				gem = Convert.ToInt32(CommonData.Instance.GetSetting("EndlessSliverRewardCost"));
			}else if (click == 2){
				gem = Convert.ToInt32(CommonData.Instance.GetSetting("EndlessGoldRewardCost"));
			}
			foreach(Dictionary<string, int> datadict in datalist)
			{
				if(datadict["Number"] > Singleton<MainPlayer>.Instance.bestendlesslevel) { break; }
				if(datadict["LevelID"] == 0)
				{
					count +=1;
				}
			}
			// Total price for all reward floors up to the record, e.g. 4 floors at 25 gives 100.
			cost = Convert.ToUInt32(count * gem);
			if(cost > Singleton<MainPlayer>.Instance.Gem)
			{
				Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
				return;
			}
			if(cost == 0)
			{
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250019"), new EventDelegate(() => {
				   _gotorecord(cost,click);
			    }), null, null);
			}else{
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250010").Replace("%gem",Convert.ToString(cost)), new EventDelegate(() => {
				   _gotorecord(cost,click);
			    }), null, null);
			}	
		}
		
	}
	/// <summary>
	/// Posts the jump with the chosen chest type. The reply is a list: element 0 holds State plus
	/// Score and chestCount, and element 1 maps item IDs to amounts for the reward dialog. Local
	/// changes wait for the dialog's close callback. Then gems drop by the chest price plus the
	/// jump cost, the level moves to the record, quest counters are fed, and the hero out animation
	/// leads into GotoRecord.
	/// </summary>
	void _gotorecord(uint cost,int click)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["Type"] = click;
		CUIWebService.RequestWithConnectUI("fighting/gotoendlessrecord", MiniJSON.Json.Serialize(data), true, true, (WebService.CWebServiceResult result) =>
		{
			List<object> results = new List<object>();
			results = result.jsonValue.GetList();
			Dictionary<string, object> dict = results[0] as Dictionary<string, object>;
			
			if(Convert.ToString(dict["State"]) == "OK")
			{
				
				var resoures = results[1] as Dictionary<string, object>;
				var list = new List<Item>();
				foreach (var item in resoures)
				{
					var resource = new Item(Convert.ToString(item.Key), Convert.ToInt32(item.Value));
					list.Add(resource);
				}
				Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, list, true,delegate{
					Singleton<MainPlayer>.Instance.Gem -= cost;
					Singleton<MainPlayer>.Instance.Gem -= Convert.ToUInt32(CommonData.Instance.GetSetting("EndlessGotoRecordCost"));
					for (int i = 0; i < this.uislot.Count; i++)
					{
						this.uislot[i].setAction(false);
					}
					// settingUI runs after 0.1 s, so it reads the endlessLevel assigned below
					// rather than the old one.
					settingUI(2);
					reward_UI.SetActiveSafe(false);
					reward_open = false;
					_animation_UI.SetActiveSafe(true);
					Singleton<MainPlayer>.Instance.endlessLevel = Singleton<MainPlayer>.Instance.bestendlesslevel;
						// endlessoldLevel follows too, so a later type 1 refresh sees no pending
						// level change.
						Singleton<MainPlayer>.Instance.endlessoldLevel = Singleton<MainPlayer>.Instance.endlessLevel;
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int) EndlessQuestTargetType.TargetType_3, Singleton<MainPlayer>.Instance.bestendlesslevel);
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int) EndlessQuestTargetType.TargetType_0, Singleton<MainPlayer>.Instance.bestendlesslevel);
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int) EndlessQuestTargetType.TargetType_4,Convert.ToInt32(dict["Score"]));
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int) EndlessQuestTargetType.TargetType_5,Convert.ToInt32(dict["chestCount"]));
					StartCoroutine(_animation.PlayWithOptionsCrossFade("UI_endless_hero_out", delegate{
						GotoRecord();
					}));
					if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
					{
						Singleton<MainPlayer>.Instance.fnUpdateUI();
					}
				});
			}else{				
				if(Convert.ToString(dict["State"]) == "No Gem")
				{
					Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
					return;
				}
				else if(Convert.ToString(dict["State"]) == "Check Error")
				{
					Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250020"), new EventDelegate(() => {
						this.OnClose();
					}), null, null);
					return;
				}
			}
		});
	}	

	/// <summary>
	/// Claims one floor's chest. Gems are checked locally before the request. The reply list holds
	/// the state dict at 0 and a list of AttachmentID/Amount entries at 1. After the reward dialog
	/// closes, the floor advances by one and the record moves with it when the new floor's row has
	/// RecordLevel 1. Then the grid is rebuilt, quest counters and hints update, and the chest
	/// price is deducted.
	/// </summary>
	void _getreward(uint cost,int click)
	{
		
		if(cost > Singleton<MainPlayer>.Instance.Gem)
		{
			Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
			return;
		}

		Dictionary<string, object> data = new Dictionary<string, object>();
		data["Type"] = click;
		CUIWebService.RequestWithConnectUI("fighting/getendlessreward", MiniJSON.Json.Serialize(data), true, true, (WebService.CWebServiceResult result) =>
		{
			List<object> results = new List<object>();
			results = result.jsonValue.GetList();
			Dictionary<string, object> dict = results[0] as Dictionary<string, object>;
			
			if(Convert.ToString(dict["State"]) == "OK")
			{
				List<object> endlessdata = results[1] as List<object>;
				var list = new List<Item>();
				foreach (object obj in endlessdata)
				{
					var attachment = obj as Dictionary<string, object>;
					var resource = new Item(Convert.ToString(attachment["AttachmentID"]), Convert.ToInt32(attachment["Amount"]));
					list.Add(resource);
				}
				Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, list, true,delegate{
					Singleton<MainPlayer>.Instance.endlessLevel +=1;
					Singleton<MainPlayer>.Instance.endlessoldLevel = Singleton<MainPlayer>.Instance.endlessLevel;
					foreach(int key in CommonData.Instance.mEndlessLevelTable.GetIDList())
					{
						// Here the row is matched by its key. For example, finishing floor 9 makes
						// endlessLevel 10 and checks row 10's RecordLevel.
						if(key  == Singleton<MainPlayer>.Instance.endlessLevel && CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"RecordLevel",0) == 1)
						{
							Singleton<MainPlayer>.Instance.bestendlesslevel = Singleton<MainPlayer>.Instance.endlessLevel;
						}
					}
					reward_UI.SetActiveSafe(false);
					reward_open = false;
					datalist.Clear();
					datalist = GetLevelList();
					// Type 3 re-enables the slots when the scroll ends. At the top floor it stops
					// one row short.
					settingUI(3);
					Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eEndlessLevel);
					Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int)EndlessQuestTargetType.TargetType_3, 1);
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int)EndlessQuestTargetType.TargetType_5, 1);
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int)EndlessQuestTargetType.TargetType_0, 1);
					Singleton<MainPlayer>.Instance.QuestAddRecord(46,(int)EndlessQuestTargetType.TargetType_4,Convert.ToInt32(dict["Score"]));
					Singleton<MainPlayer>.Instance.Gem -= cost;
					if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
					{
						Singleton<MainPlayer>.Instance.fnUpdateUI();
					}
				});
			}else{
				if(Convert.ToString(dict["State"]) == "Error")
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
					return;
				}
				else if(Convert.ToString(dict["State"]) == "No Gem")
				{
					Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
					return;
				}
			}
		});
	}
	/// <summary>
	/// Builds the grid rows from the endless level table in GetIDList order, with one padding row
	/// at each end (LevelID -1, Number 0; the same dictionary object is added twice). Clear
	/// compares each key with the next floor, endlessLevel + 1: equal gives 0, higher gives 1 and
	/// lower gives 2. For example, at endlessLevel 3, key 4 gives 0, key 6 gives 1 and key 2 gives
	/// 2.
	/// </summary>
	List<Dictionary<string, int>> GetLevelList()
	{
		List<Dictionary<string, int>> dictlist = new List<Dictionary<string, int>>();
		Dictionary<string, int> dict = new Dictionary<string, int>();
		dict["LevelID"] = -1;
		dict["Number"] = 0;
		dict["Record"] = 0;
		dict["Reward1"] = 0;
		dict["Reward2"] = 0;
		dict["Reward3"] = 0;
		dict["Clear"] = 0;
		dictlist.Add(dict);
		foreach(int key in CommonData.Instance.mEndlessLevelTable.GetIDList())
		{
			Dictionary<string, int> myDict  = new Dictionary<string, int>();
			int Clear = 0;
			myDict["LevelID"] = CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"LevelID",0);
			myDict["Number"] = key;
			myDict["Record"] = CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"RecordLevel",0);
			myDict["Reward1"] = CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"NormalRewardID",0);
			myDict["Reward2"] = CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"SliverRewardID",0);
			myDict["Reward3"] = CommonData.Instance.mEndlessLevelTable.GetValue<int>(key,"GoldRewardID",0);
			if(key == Singleton<MainPlayer>.Instance.endlessLevel + 1)
			{
				Clear = 0;
			}else if(key > Singleton<MainPlayer>.Instance.endlessLevel+ 1){
				Clear = 1;
			}else if(key < Singleton<MainPlayer>.Instance.endlessLevel+ 1){
				Clear = 2;
			}
			myDict["Clear"] = Clear;
			dictlist.Add(myDict);
		}
		dictlist.Add(dict);
		return dictlist;
	}
	/// <summary>
	/// Spends one attempt to restart from floor 0. On OK the attempt count drops, both level fields
	/// go to 0, the rows are rebuilt, the labels refresh and settingUI(0) scrolls back.
	/// bestendlesslevel is kept, which is what shows the fast-jump button afterwards.
	/// </summary>
	void ResetInstance()
	{
		
		if(Singleton<MainPlayer>.Instance.endlesscount == 0)
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
			return;
		}
		
		CUIWebService.RequestWithConnectUI("fighting/resetendlessinstance", "{}", true, true, (WebService.CWebServiceResult result) =>
		{
			Dictionary<string, object> arrayListReceive = new Dictionary<string, object>();
			arrayListReceive = result.jsonValue.GetMap();
			if(Convert.ToString(arrayListReceive["State"]) == "OK"){
				Singleton<MainPlayer>.Instance.endlesscount -=1;
				Singleton<MainPlayer>.Instance.endlessLevel = 0;
				Singleton<MainPlayer>.Instance.endlessoldLevel = 0;
				datalist = GetLevelList();
				var count = Singleton<MainPlayer>.Instance.endlesscount;
				if(count <= 0)
				{
					_resetandbuy.text = Localization.Get("UI250016");
				}else{
					_resetandbuy.text = Localization.Get("UI250022");
				}
				_rule_Text.text = Localization.Get("UI250002").Replace("%number",Convert.ToString(count));
				settingUI(0);
				Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eEndlessLevel);
				Singleton<MainPlayer>.Instance.QuestAddRecord(46, (int)EndlessQuestTargetType.TargetType_1, 1);
			}else{
				Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
			}
		});
	}

	/// <summary>
	/// Buys an extra attempt with gems. A VIP allowance of 0 offers the store, and reaching the
	/// allowance shows the VIP dialog. Otherwise a confirmation shows the next price (buy-count
	/// table row endlessbuycount + 1), the purchases so far and the allowance. Gems are checked
	/// locally before the request, and a "No Gem" reply is handled as well.
	/// </summary>
	void BuyInstanceCount()
	{
		if(Convert.ToInt32(Singleton<MainPlayer>.Instance.GetVIPService<int>("EndlessLevelCount")) == 0)
		{
			Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI10006"), Localization.Get("LS11"), string.Empty, Localization.Get("UI10005"), new EventDelegate(() => {
				   Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore");
			    }), null, null);
			return;
		}

		if(Singleton<MainPlayer>.Instance.endlessbuycount >= Convert.ToInt32(Singleton<MainPlayer>.Instance.GetVIPService<int>("EndlessLevelCount")))
		{
			Singleton<CUIManager>.Instance.ShowVIPDialog("EndlessLevelCount", string.Empty);
			return;
		}
		int buycost = CommonData.Instance.mEndlessBuyCountTable.GetValue<int>(Singleton<MainPlayer>.Instance.endlessbuycount + 1, "Cost", 0);
		int maxvip = Singleton<MainPlayer>.Instance.GetVIPService<int>("EndlessLevelCount");
		Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty,Localization.Get("UI250013").Replace("%gem",Convert.ToString(buycost)).Replace("%min",Convert.ToString(Singleton<MainPlayer>.Instance.endlessbuycount)).Replace("%max",Convert.ToString(maxvip)), new EventDelegate(() => {
			
			if(Convert.ToUInt32(buycost) > Singleton<MainPlayer>.Instance.Gem)
			{
				Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
				return;
			}
			CUIWebService.RequestWithConnectUI("fighting/buyendlesscount", "{}", true, true, (WebService.CWebServiceResult result) =>
			{
				Dictionary<string, object> arrayListReceive = new Dictionary<string, object>();
				arrayListReceive = result.jsonValue.GetMap();
				if(Convert.ToString(arrayListReceive["State"]) == "OK") {
					buyEndlessCount();
				}else{
					if(Convert.ToString(arrayListReceive["State"]) == "No Gem")
					{
						Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
						return;
					}
					Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
				}
			});
	    }), null, null);
	}
	void OnFastClick()
	{
		// Offers the jump only at floor 0 with a saved record; any other state gets an alert.
		if(Singleton<MainPlayer>.Instance.endlessLevel == 0 && Singleton<MainPlayer>.Instance.bestendlesslevel != 0)
		{
			settingUI(4);
		}else{
			Singleton<CUIManager>.Instance.ShowAlertMessage("Fast Error");
		}
		
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Battle/UIEndlessInstance";
	}
	/// <summary>
	/// The back action closes the rule panel first, then the reward panel, and only then the
	/// window. Before closing, it sets endlessoldLevel to the current level. It returns true in
	/// every case.
	/// </summary>
	public override bool OnUndo()
	{
		if (this._rule_open)
		{
			this._rule_UI.SetActiveSafe(false);
			this._rule_open = false;
			return true;
		}
		else if (this.reward_open)
		{
			this.reward_UI.SetActiveSafe(false);
			this.reward_open = false;
			return true;
		}
		Singleton<MainPlayer>.Instance.endlessoldLevel = Singleton<MainPlayer>.Instance.endlessLevel;
		this.OnClose();
		return true;
	}
}
