/*
 * Runs a guild arena matchmaking window. SettingUI fills in the player's rank, points, countdowns
 * and the top-three ranking, and Initialize wires the side buttons and the two hero pickers. The
 * enter button starts a search with a wait taken from a day-and-hour table. Update ticks the
 * labels and, once half that wait has passed, sends the chosen heroes to the server. On success
 * the opponent data is copied into the BattleInfo singleton, hero cooldown entries are updated,
 * and a coroutine enters the battle 1.4 seconds later. The flags startwait, canEnter, searchstate
 * and cannotcancel tie the buttons, Update and OnUndo together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class UIAramGuild : CUIWindow
{
	public UIButton _reward_Btn;

	public UIButton _rule_Btn;

	public UIButton _rank_Btn;

	public UIButton _log_Btn;

	public UIButton _store_Btn;

	public UIButton _Enter_Fight_Btn;

	public UIButton _CanCel_Fight_Btn;

	public UILabel _time_Label;

	public UILabel _rank_Name1;

	public UILabel _rank_Name2;

	public UILabel _rank_Name3;

	public UILabel _rank_Point1;

	public UILabel _rank_Point2;

	public UILabel _rank_Point3;

	public UILabel _my_Point;

	public UILabel _my_Rank;

	public UILabel _enemy_Level_Text;

	public UILabel _enemy_Name;

	public UILabel _enemy_Wait_Time;

	public UILabel _cheer_Time;

	public UISprite _guild_Icon1;

	public UISprite _guild_Icon2;

	public UISprite _guild_Icon3;

	public ChainUISpriteLabel _chainlabel;

	public UITexture _player_Icon1;

	public UITexture _player_Icon2;

	public UITexture _player_Icon3;

	public UITexture _enemy_Icon;

	public UIPanel _search_Panel;

	public UIPanel _hero_Panel1;

	public UIPanel _hero_Panel2;

	public GameObject _onSearchUI;

	public GameObject _enemy_UI;

	public GameObject _search_Text;

	public GameObject _cheer_Time_UI;

	public GameObject _get_Ranking1;

	public GameObject _get_Ranking2;

	public GameObject _get_Ranking3;

	public GameObject _no_Ranking1;

	public GameObject _no_Ranking2;

	public GameObject _no_Ranking3;

	public UIAramChoiceHero _choice1;

	public UIAramChoiceHero _choice2;

	public Animation _open_Door;

	/// <summary>
	/// Set from SettingUI, then replaced by the server's NowScore once an opponent is found, and
	/// copied into BattleInfo._mypoint.
	/// </summary>
	public int mypoint;

	/// <summary>
	/// True while no opponent has been found, which lets OnUndo close the window; the success
	/// response sets it false.
	/// </summary>
	private bool searchstate = true;

	/// <summary>
	/// Set only when SettingUI gets a positive season time; it turns on the countdown refresh in
	/// Update.
	/// </summary>
	private bool refreshtime;

	/// <summary>
	/// True from the enter click until the server answers or ResetSearch runs; it drives the wait
	/// label and the enter request in Update.
	/// </summary>
	private bool startwait;

	/// <summary>
	/// Latches once the enter request is sent, so Update sends it only once per search; ResetSearch
	/// clears it.
	/// </summary>
	private bool canEnter;

	private bool playAnimation;

	private int Hero1 = 1;

	private int Hero2;

	/// <summary>
	/// Seconds rolled by SearchWaitTime for the current search.
	/// </summary>
	private int waittime;

	private int keeptime;

	private int enterAramTime;

	/// <summary>
	/// Copied from whichever picker last fired its refresh callback; it decides where hero2 in the
	/// request comes from.
	/// </summary>
	private bool useMercenary;

	private bool cannotcancel;

	/// <summary>
	/// UTC instants; Update subtracts DateTime.UtcNow from them.
	/// </summary>
	private DateTime cheerTime;

	private DateTime endTime;

	/// <summary>
	/// Local time, matched against DateTime.Now in Update.
	/// </summary>
	private DateTime startwaittime;

	/// <summary>
	/// Prefix for Resources.Load of hero icon textures.
	/// </summary>
	private string resoursepath = "Texture/Icon/";

	public override string GetPath()
	{
		return "UILocal/Prefabs/PVP/UIAramGuild";
	}

	/// <summary>
	/// The season countdown shows only the Days, Hours and Minutes parts. The cheer countdown folds
	/// days into hours, so 1 day 3 h 5 min 9 s shows as "27:05:09".
	/// </summary>
	private void Update()
	{
		if (refreshtime)
		{
			TimeSpan timeSpan = endTime - DateTime.UtcNow;
			_time_Label.text = Localization.Get("UI20252").Replace("%day", Convert.ToString(timeSpan.Days)).Replace("%hour", Convert.ToString(timeSpan.Hours))
				.Replace("%min", Convert.ToString(timeSpan.Minutes));
			if (cheerTime > DateTime.UtcNow)
			{
				TimeSpan timeSpan2 = cheerTime - DateTime.UtcNow;
				int num = timeSpan2.Hours;
				if (timeSpan2.Days > 0)
				{
					num += timeSpan2.Days * 24;
				}
				string text = $"{num:D2}:{timeSpan2.Minutes:D2}:{timeSpan2.Seconds:D2}";
				_cheer_Time.text = text;
			}
			else
			{
				// The cheer UI is hidden here only while refreshtime is true.
				_cheer_Time_UI.gameObject.SetActiveSafe(isActived: false);
			}
		}
		if (!startwait)
		{
			return;
		}
		// Both values show as mm:ss from the Minutes and Seconds parts; a rolled wait of 75 shows
		// as "01:15".
		TimeSpan timeSpan3 = TimeSpan.FromSeconds(waittime);
		string arg = $"{timeSpan3.Minutes:D2}:{timeSpan3.Seconds:D2}";
		TimeSpan timeSpan4 = DateTime.Now - startwaittime;
		string arg2 = $"{timeSpan4.Minutes:D2}:{timeSpan4.Seconds:D2}";
		_enemy_Wait_Time.text = Localization.Get("UI20251").Replace("%search", arg2).Replace("%mytime", arg);
		// Runs once per search, as soon as the elapsed time reaches half the rolled wait; integer
		// division means a wait of 61 s fires at 30 s. canEnter keeps later frames from sending
		// the request again. Hiding the cancel button and setting cannotcancel here makes
		// back-navigation do nothing from this point on, unless the server answers with an error.
		if (timeSpan4.TotalSeconds >= (double)(waittime / 2) && !canEnter)
		{
			canEnter = true;
			_CanCel_Fight_Btn.gameObject.SetActiveSafe(isActived: false);
			cannotcancel = true;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["hero1"] = _choice1.getHero();
			dictionary["name"] = CommonData.Instance.GetSystemName();
			// With a mercenary, hero2 and the merency account come from BattleInfo and the second
			// picker's hero is not sent; otherwise merency is 0.
			if (useMercenary)
			{
				_ = _choice2.getHero();
				dictionary["hero2"] = Singleton<BattleInfo>.Instance.MercenaryHeroID;
				dictionary["merency"] = Singleton<BattleInfo>.Instance.MercenaryAccountID;
			}
			else
			{
				dictionary["hero2"] = _choice2.getHero();
				dictionary["merency"] = 0;
			}
			CUIWebService.RequestWithConnectUI("arena/enterGuildAram", MiniJSON.Json.Serialize(dictionary), isLockScreen: false, isCheckSum: true, delegate(WebService.CWebServiceResult result)
			{
				// Error code 8 shows a message whose confirm action reloads the mercenary list.
				// Any other positive code shows the server's msg. Both paths reset the search so
				// it can be started again.
				if (result.jsonValue.Get<int>("errorcode") == 8)
				{
					ResetSearch();
					Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20820"), new EventDelegate(delegate
					{
						Singleton<MainPlayer>.Instance.Mercenarys.LoadMercenary(string.Empty, null);
					}));
				}
				else
				{
					if (result.jsonValue.Get<int>("errorcode") > 0)
					{
						ResetSearch();
						Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"), null);
						return;
					}
					// Success path: it stops the search loop sound and the waiting, marks the
					// opponent as found so OnUndo no longer closes the window, and re-enables the
					// side buttons.
					Singleton<GameSoundManager>.Instance.StopSound("UI_AramRank_Search", "Sound/UI/", 0f);
					startwait = false;
					searchstate = false;
					BottonControl(state: true);
					_search_Text.SetActiveSafe(isActived: false);
					_enemy_UI.SetActiveSafe(isActived: true);
					Dictionary<string, object> map = result.jsonValue.GetMap();
					int iWinPoint = Convert.ToInt32(map["WinScore"]);
					int iLosePoint = Convert.ToInt32(map["LoseScore"]);
					mypoint = Convert.ToInt32(map["NowScore"]);
					int iEnemyLevel = Convert.ToInt32(map["Level"]);
					int iEnemyForce = Convert.ToInt32(map["Force"]);
					string text2 = Convert.ToString(map["Name"]);
					string text3 = Convert.ToString(CommonData.Instance.mHeroTable.GetValue<string>(Convert.ToInt32(map["Icon"]), "HeroDataCardIconName", null));
					string text4 = Convert.ToString(map["GuildName"]);
					string text5 = Convert.ToString(map["GuildIcon"]);
					string text6 = Convert.ToString(map["GuildFrame"]);
					// The response must hold at least two Team entries, because both indexes are
					// read directly.
					List<object> list = map["Team"] as List<object>;
					Hero hero = new Hero(list[0] as Dictionary<string, object>);
					Hero hero2 = new Hero(list[1] as Dictionary<string, object>);
					_enemy_Icon.mainTexture = Resources.Load(resoursepath + text3) as Texture;
					_enemy_Level_Text.text = Localization.Get("UI20250").Replace("%level", Convert.ToString(iEnemyLevel));
					_enemy_Name.text = text2;
					Singleton<BattleInfo>.Instance._heroForce = iEnemyForce;
					Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
					if (hero.m_iNowskin != 0)
					{
						hero.ChangeSKin(hero.m_iNowskin);
					}
					if (hero2.m_iNowskin != 0)
					{
						hero2.ChangeSKin(hero2.m_iNowskin);
					}
					Singleton<BattleInfo>.Instance.SetPvPOtherAttr(map["OthreAttr"] as Dictionary<string, object>);
					Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref hero);
					Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref hero2);
					// The opponent team is filled only after both heroes have their skins and the
					// extra PvP parameters applied.
					Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
					Singleton<BattleInfo>.Instance.PVPOpponentTeam.Add(hero);
					Singleton<BattleInfo>.Instance.PVPOpponentTeam.Add(hero2);
					_open_Door.enabled = true;
					_enemy_Name.gameObject.SetActiveSafe(isActived: true);
					_enemy_Wait_Time.gameObject.SetActiveSafe(isActived: false);
					Singleton<BattleInfo>.Instance._enemyIcon = text3;
					Singleton<BattleInfo>.Instance._enemyName = text2;
					Singleton<BattleInfo>.Instance._guildIcon = text5;
					Singleton<BattleInfo>.Instance._guildName = text4;
					Singleton<BattleInfo>.Instance._guildFrame = text6;
					Singleton<BattleInfo>.Instance._enemyLevel = iEnemyLevel;
					Singleton<BattleInfo>.Instance._winPoint = iWinPoint;
					Singleton<BattleInfo>.Instance._losePoint = iLosePoint;
					Singleton<BattleInfo>.Instance._aramType = 2;
					Singleton<BattleInfo>.Instance._mypoint = mypoint;
					// The first ID in GetIDList order that the player's level reaches sets the
					// difficulty. With IDs listed as 50, 30, 1, a level of 35 picks row 30. If the
					// level reaches no ID, the previous value is kept.
					foreach (int iD in CommonData.Instance.mAramDifficulty.GetIDList())
					{
						if (Singleton<MainPlayer>.Instance.Level >= iD)
						{
							Singleton<BattleInfo>.Instance.m_aramDifficulty = CommonData.Instance.mAramDifficulty.GetValue<int>(iD, "Difficulty", 0);
							break;
						}
					}
					// Same lookup keyed by the enemy's level.
					foreach (int iD2 in CommonData.Instance.mAramDifficulty.GetIDList())
					{
						if (iEnemyLevel >= iD2)
						{
							Singleton<BattleInfo>.Instance.e_aramDifficulty = CommonData.Instance.mAramDifficulty.GetValue<int>(iD2, "Difficulty", 0);
							break;
						}
					}
					if (Singleton<BattleInfo>.Instance.MercenaryAccountID != 0)
					{
						Singleton<BattleInfo>.Instance._mercenaryAccountName = Singleton<MainPlayer>.Instance.GuildInformation.FindMemberName(Singleton<BattleInfo>.Instance.MercenaryAccountID);
					}
					// Cooldown bookkeeping for the first hero. An existing entry gets its count
					// raised and UnLockTime moved to now plus getTotalSeconds. A new entry is
					// built with the ARAMHeroCD setting, which int.Parse throws on if it is not
					// numeric.
					if (Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict.ContainsKey(_choice1.getHero()))
					{
						int num2 = _choice1.getHero();
						Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict[num2].count++;
						long totalSeconds = Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict[num2].getTotalSeconds();
						Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict[num2].UnLockTime = DateTime.UtcNow.AddSeconds(totalSeconds);
					}
					else
					{
						int num3 = _choice1.getHero();
						AramHero value = new AramHero(num3, 0, 1, 1, int.Parse(CommonData.Instance.GetSetting("ARAMHeroCD")));
						Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict.Add(num3, value);
					}
					// The second hero is tracked only when one is set (0 means none) and
					// BattleInfo has no mercenary account.
					if (_choice2.getHero() != 0 && Singleton<BattleInfo>.Instance.MercenaryAccountID == 0)
					{
						if (Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict.ContainsKey(_choice2.getHero()))
						{
							int num4 = _choice2.getHero();
							Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict[num4].count++;
							long totalSeconds2 = Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict[num4].getTotalSeconds();
							Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict[num4].UnLockTime = DateTime.UtcNow.AddSeconds(totalSeconds2);
						}
						else
						{
							int num5 = _choice2.getHero();
							AramHero value2 = new AramHero(num5, 0, 1, 1, int.Parse(CommonData.Instance.GetSetting("ARAMHeroCD")));
							Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict.Add(num5, value2);
						}
					}
					// It is started by name so that OnUndo can stop it by the same name.
					StartCoroutine("timestop");
				}
			});
		}
	}

	private IEnumerator timestop()
	{
		yield return new WaitForSeconds(1.4f);
		// The team group is set before EnterARAM runs.
		Singleton<BattleInfo>.Instance.teamGroupID = 5;
		Singleton<BattleInfo>.Instance.EnterARAM();
	}

	// Ends a search, from the cancel button or a refused enter request, so another can start.
	private void ResetSearch()
	{
		Singleton<GameSoundManager>.Instance.StopSound("UI_AramRank_Search", "Sound/UI/", 0f);
		_onSearchUI.SetActiveSafe(isActived: false);
		// This brings back the cancel button that Update hid when the request went out.
		_CanCel_Fight_Btn.gameObject.SetActiveSafe(isActived: true);
		Singleton<CUIManager>.Instance.ShowTopZshift();
		canEnter = false;
		cannotcancel = false;
		startwait = false;
		// Setting searchstate back to true lets the back action close the window again.
		searchstate = true;
	}

	/// <summary>
	/// Picker callback that spreads the first picker's list over both pickers: entry 0 goes to
	/// picker 1 and entry 1 to picker 2. Entries past the second are ignored. With fewer than two
	/// entries, picker 2 goes back to its choice UI, and an empty list changes picker 1 not at all.
	/// </summary>
	private void RefreshChoice1()
	{
		bool flag = false;
		useMercenary = _choice1.isMerceny;
		for (int i = 0; i < _choice1.m_HeroList.Count; i++)
		{
			if (i == 0)
			{
				_choice1.SetHero(_choice1.m_HeroList[0]);
			}
			if (i == 1)
			{
				flag = true;
				_choice2.SetHero(_choice1.m_HeroList[1]);
			}
		}
		if (!flag)
		{
			_choice2.SetChoiceUI();
		}
	}

	/// <summary>
	/// Same as RefreshChoice1, but it reads picker 2's list and mercenary flag.
	/// </summary>
	private void RefreshChoice2()
	{
		bool flag = false;
		useMercenary = _choice2.isMerceny;
		for (int i = 0; i < _choice2.m_HeroList.Count; i++)
		{
			if (i == 0)
			{
				_choice1.SetHero(_choice2.m_HeroList[0]);
			}
			if (i == 1)
			{
				flag = true;
				_choice2.SetHero(_choice2.m_HeroList[1]);
			}
		}
		if (!flag)
		{
			_choice2.SetChoiceUI();
		}
	}

	/// <summary>
	/// Toggles only the colliders, so the buttons stay visible but do or do not take clicks.
	/// </summary>
	private void BottonControl(bool state)
	{
		_reward_Btn.collider.enabled = state;
		_rule_Btn.collider.enabled = state;
		_rank_Btn.collider.enabled = state;
		_log_Btn.collider.enabled = state;
		_store_Btn.collider.enabled = state;
	}

	/// <summary>
	/// The rank r, the points p and the log are captured by the click handlers below. t and ct are
	/// seconds until the season end and the cheer end. A rank of 0 shows a fixed text instead of a
	/// number, and a rank above 99999, such as 123456, is scaled to 0.85.
	/// </summary>
	public void SettingUI(int r, int p, int t, int ct, List<object> log)
	{
		if (!Singleton<MainPlayer>.Instance.GuildInformation.CheckMyState())
		{
		}
		mypoint = p;
		// cheerTime is set even when ct is 0; it then already lies in the past, so Update hides
		// the cheer UI.
		cheerTime = DateTime.UtcNow.AddSeconds(ct);
		if (r != 0)
		{
			_my_Rank.gameObject.SetActiveSafe(isActived: false);
			_chainlabel.SetText(Convert.ToString(r));
			if (r > 99999)
			{
				_chainlabel.gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
			}
		}
		else
		{
			_my_Rank.gameObject.SetActiveSafe(isActived: true);
			_chainlabel.SetText(string.Empty);
			_my_Rank.text = Localization.Get("UI20255");
		}
		_my_Point.text = Localization.Get("UI20239").Replace("%point", Convert.ToString(p));
		setRanking();
		if (ct > 0)
		{
			_cheer_Time_UI.gameObject.SetActiveSafe(isActived: true);
		}
		// With no time left, the label shows static text and no countdown runs.
		if (t > 0)
		{
			refreshtime = true;
			endTime = DateTime.UtcNow.AddSeconds(Convert.ToInt32(t));
		}
		else
		{
			_time_Label.text = Localization.Get("UI20240");
		}
		// Listeners are appended, so each further call to SettingUI adds another handler to these
		// buttons.
		_log_Btn.onClick.Add(new EventDelegate(delegate
		{
			GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIPVPLog", true, false, false, false);
			if (gameObject != null)
			{
				UIPVPLog componment = gameObject.GetComponent<UIPVPLog>();
				componment.Init(log, Localization.Get("UI20237"));
			}
		}));
		_reward_Btn.onClick.Add(new EventDelegate(delegate
		{
			GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIAramReward", true, false, false, false);
			if (gameObject != null)
			{
				UIAramReward componment = gameObject.GetComponent<UIAramReward>();
				componment.Init(UIAramReward.UIType.Guild);
			}
		}));
		_rule_Btn.onClick.Add(new EventDelegate(delegate
		{
			GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIAramRule", true, true, false, false);
			if (gameObject != null)
			{
				UIAramRule componment = gameObject.GetComponent<UIAramRule>();
				componment.SettingUI(-1, p, r);
			}
		}));
	}

	public override void Initialize()
	{
		_enemy_UI.SetActiveSafe(isActived: false);
		_onSearchUI.SetActiveSafe(isActived: false);
		_open_Door.enabled = false;
		_enemy_Wait_Time.gameObject.SetActiveSafe(isActived: false);
		_enemy_Name.gameObject.SetActiveSafe(isActived: false);
		// The search panel is drawn above the hero panels, which are drawn above the window's own
		// depth.
		_search_Panel.depth = Depth + 2;
		_hero_Panel1.depth = Depth + 1;
		_hero_Panel2.depth = Depth + 1;
		_Enter_Fight_Btn.onClick.Add(new EventDelegate(delegate
		{
			// A search starts only when picker 1 reports its selection as usable; otherwise an
			// alert is shown.
			if (_choice1.CheckUseing())
			{
				Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_AramRank_Search", 0f, true);
				Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_AramRank_Open", 0f, false);
				_search_Text.SetActiveSafe(isActived: true);
				_onSearchUI.SetActiveSafe(isActived: true);
				// The wait is rolled and the start stamped in local time before startwait lets
				// Update act on them.
				waittime = SearchWaitTime();
				startwaittime = DateTime.Now;
				startwait = true;
				searchstate = true;
				Singleton<CUIManager>.Instance.HideTopZshift();
				_enemy_Wait_Time.gameObject.SetActiveSafe(isActived: true);
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20253"));
			}
		}));
		_CanCel_Fight_Btn.onClick.Add(new EventDelegate(ResetSearch));
		_store_Btn.onClick.Add(new EventDelegate(delegate
		{
			GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShop", true, true, false, false);
			if (gameObject != null)
			{
				UIShop componment = gameObject.GetComponent<UIShop>();
				componment.Init(3);
			}
		}));
		_rank_Btn.onClick.Add(new EventDelegate(delegate
		{
			// The ranking window opens from the callback, after GetRanking completes.
			Singleton<MainPlayer>.Instance.GetRanking(1, true, true, delegate
			{
				GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Ranking/UIRanking", true, true, false, false);
			}, string.Empty);
		}));
		// Both pickers share the GuildARAM team slot and report back through the redistribution
		// callbacks above.
		_choice1.Init(RefreshChoice1, UseTeamIndex.GuildARAM);
		_choice2.Init(RefreshChoice2, UseTeamIndex.GuildARAM);
	}

	/// <summary>
	/// DayOfWeek converts to 0 for Sunday through 6 for Saturday. The first row whose Day matches
	/// and whose half-open [StartHour, EndHour) range holds the local hour wins, and Unity's int
	/// Random.Range excludes MaxSec. A Wednesday 19:xx against a row with Day 3, 18–22 and 20–40 s
	/// gives 20 to 39. If no row matches, the wait is 60.
	/// </summary>
	private int SearchWaitTime()
	{
		int num = Convert.ToInt32(DateTime.Now.DayOfWeek);
		int hour = DateTime.Now.Hour;
		int result = 60;
		foreach (int iD in CommonData.Instance.mAramWaitTable.GetIDList())
		{
			if (CommonData.Instance.mAramWaitTable.GetValue<int>(iD, "Day", 0) == num && hour >= CommonData.Instance.mAramWaitTable.GetValue<int>(iD, "StartHour", 0) && hour < CommonData.Instance.mAramWaitTable.GetValue<int>(iD, "EndHour", 0))
			{
				int value = CommonData.Instance.mAramWaitTable.GetValue<int>(iD, "MinSec", 0);
				int value2 = CommonData.Instance.mAramWaitTable.GetValue<int>(iD, "MaxSec", 0);
				result = UnityEngine.Random.Range(value, value2);
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Fills the three ranking slots from entries 0 to 2, so aramGuildRanking needs at least three
	/// items. A non-null entry must be a dictionary holding Name, Score, Icon and Frame. A null
	/// entry shows the slot's empty placeholder.
	/// </summary>
	private void setRanking()
	{
		if (Singleton<MainPlayer>.Instance.aramManger.aramGuildRanking[0] != null)
		{
			Dictionary<string, object> dictionary = Singleton<MainPlayer>.Instance.aramManger.aramGuildRanking[0] as Dictionary<string, object>;
			_rank_Name1.text = Convert.ToString(Convert.ToString(dictionary["Name"]));
			_rank_Point1.text = Convert.ToString(Convert.ToString(dictionary["Score"]));
			_player_Icon1.mainTexture = Resources.Load(resoursepath + Convert.ToString(Convert.ToString(dictionary["Icon"]))) as Texture;
			_guild_Icon1.spriteName = Convert.ToString(dictionary["Frame"]);
			_get_Ranking1.SetActiveSafe(isActived: true);
			_no_Ranking1.SetActiveSafe(isActived: false);
		}
		else
		{
			_get_Ranking1.SetActiveSafe(isActived: false);
			_no_Ranking1.SetActiveSafe(isActived: true);
		}
		if (Singleton<MainPlayer>.Instance.aramManger.aramGuildRanking[1] != null)
		{
			Dictionary<string, object> dictionary2 = Singleton<MainPlayer>.Instance.aramManger.aramGuildRanking[1] as Dictionary<string, object>;
			_rank_Name2.text = Convert.ToString(Convert.ToString(dictionary2["Name"]));
			_rank_Point2.text = Convert.ToString(Convert.ToString(dictionary2["Score"]));
			_player_Icon2.mainTexture = Resources.Load(resoursepath + Convert.ToString(Convert.ToString(dictionary2["Icon"]))) as Texture;
			_guild_Icon2.spriteName = Convert.ToString(dictionary2["Frame"]);
			_get_Ranking2.SetActiveSafe(isActived: true);
			_no_Ranking2.SetActiveSafe(isActived: false);
		}
		else
		{
			_get_Ranking2.SetActiveSafe(isActived: false);
			_no_Ranking2.SetActiveSafe(isActived: true);
		}
		if (Singleton<MainPlayer>.Instance.aramManger.aramGuildRanking[2] != null)
		{
			Dictionary<string, object> dictionary3 = Singleton<MainPlayer>.Instance.aramManger.aramGuildRanking[2] as Dictionary<string, object>;
			_rank_Name3.text = Convert.ToString(Convert.ToString(dictionary3["Name"]));
			_rank_Point3.text = Convert.ToString(Convert.ToString(dictionary3["Score"]));
			_player_Icon3.mainTexture = Resources.Load(resoursepath + Convert.ToString(Convert.ToString(dictionary3["Icon"]))) as Texture;
			_guild_Icon3.spriteName = Convert.ToString(dictionary3["Frame"]);
			_get_Ranking3.SetActiveSafe(isActived: true);
			_no_Ranking3.SetActiveSafe(isActived: false);
		}
		else
		{
			_get_Ranking3.SetActiveSafe(isActived: false);
			_no_Ranking3.SetActiveSafe(isActived: true);
		}
	}

	/// <summary>
	/// Returns true in every case. The search sound stops first, even when closing is blocked.
	/// After the enter request goes out, nothing else happens. While no opponent has been found,
	/// including mid-search, the window closes without ResetSearch. Between a found opponent and a
	/// reset, the window stays open.
	/// </summary>
	public override bool OnUndo()
	{
		Singleton<GameSoundManager>.Instance.StopSound("UI_AramRank_Search", "Sound/UI/", 0f);
		if (cannotcancel)
		{
			return true;
		}
		if (searchstate)
		{
			StopCoroutine("timestop");
			OnClose();
		}
		return true;
	}
}
