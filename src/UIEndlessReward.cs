/*
 * Shows an endless-mode reward window with the top three guild slots, the player's guild rank and
 * score, and a countdown to the close time. A caller passes ranking data to settingUI. It fills
 * the three podium slots through getMyGuildData, picks the rank display and stores the close time.
 * Update then redraws the days, hours and minutes left, each frame, against server time.
 * Initialize wires the two buttons to open the reward and ranking windows.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIEndlessReward : CUIWindow {

	#region UIs
	public UIButton _reward_Btn;
	public UIButton _rank_Btn;
	public UILabel _guild_score;
	public UILabel _guild_rank;
	public UILabel _my_score;
	public UILabel _closetime_Text;
	public UILabel	_rank_Name1;
	public UILabel  _rank_Name2;
	public UILabel	_rank_Name3;
	public UILabel _rank_Point1;
	public UILabel _rank_Point2;
	public UILabel _rank_Point3;
	public UISprite  _guild_Frame1;
	public UISprite  _guild_Frame2;
	public UISprite  _guild_Frame3;
	public UITexture _guild_Icon1;
	public UITexture _guild_Icon2;
	public UITexture _guild_Icon3;
	public GameObject _myrank_No;
	public GameObject _myrank_One;
	public GameObject _myrank_Two;
	public GameObject _myrank_Three;
	public GameObject _rankui1;
	public GameObject _norank1;
	public GameObject _rankui2;
	public GameObject _norank2;
	public GameObject _rankui3;
	public GameObject _norank3;


	#endregion

	#region Data

	private int guild_score;
	private int guild_rank;
	/// <summary>
	/// Until settingUI replaces it, the countdown runs only while server time is earlier than the
	/// local time when the window was created.
	/// </summary>
	private DateTime _closetime = DateTime.Now;
	private string resoursepath = "Texture/Icon/";

	#endregion

	#region Unity

	void Update () {
		// Once server time reaches _closetime the label stops updating and keeps its last text.
		if(Singleton<Main>.Instance.ServerTime < _closetime)
		{
			TimeSpan timespan = _closetime - Singleton<Main>.Instance.ServerTime;
			// With 1 day, 3 hours and 20 minutes left, %day becomes 1, %hour 3 and %min 20;
			// seconds are dropped.
			_closetime_Text.text = Localization.Get("UI250032").Replace("%day", Convert.ToString (timespan.Days)).Replace("%hour", Convert.ToString (timespan.Hours)).Replace("%min", Convert.ToString (timespan.Minutes));

		}
	}

	#endregion

	#region override
	public override void Initialize ()
	{
				// Opens the reward window in its endless variant; Init is skipped if ShowWindow
				// returns null.
				_reward_Btn.onClick.Add (new EventDelegate (delegate() {
			GameObject aramwindow =  Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIAramReward", true, false, false, false);
			if (aramwindow != null)
			{
				UIAramReward ui = aramwindow.GetComponent<UIAramReward>();
				ui.Init(UIAramReward.UIType.Endless);
			}
			
		}));
		_rank_Btn.onClick.Add (new EventDelegate (delegate() {
			// The ranking window opens inside the callback given to GetRanking rather than right
			// away.
			Singleton<MainPlayer>.Instance.GetRanking(1, true, true, () => {
				GameObject obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Ranking/UIRanking", true, true, false, false);
			}, string.Empty);

		}));


	}

	public override string GetPath ()
	{
		return "UILocal/Prefabs/Battle/UIEndlessReward";
	}

	public override bool OnUndo ()
	{
		// Back or undo closes this window and returns true.
		OnClose ();
		return true;
	}
	#endregion

	/// <summary>
	/// Rank 0 shows _myrank_No, ranks 1 to 3 show the matching badge, and any other rank, such as
	/// 7, shows the label with "7".
	/// </summary>
	public void settingUI(List<object> datalist, int myscore, DateTime closetime, int rank, int guildscore)
	{
		// All rank displays are hidden first, so a repeated call leaves only one of them visible.
		GameObjectExtensions.SetActiveSafe (_myrank_No, false);
		GameObjectExtensions.SetActiveSafe (_myrank_One, false);
		GameObjectExtensions.SetActiveSafe (_myrank_Two, false);
		GameObjectExtensions.SetActiveSafe (_myrank_Three, false);
		GameObjectExtensions.SetActiveSafe (_guild_rank.gameObject, false);


		// The podium slots come from datalist alone and do not depend on the rank argument.
		getMyGuildData (datalist);
		guild_rank = rank;
		guild_score = guildscore;

		if (guild_rank == 0) {
			GameObjectExtensions.SetActiveSafe (_myrank_No, true);
		}else
		{
			switch(guild_rank)
			{
			case 1:

				GameObjectExtensions.SetActiveSafe (_myrank_One, true);
				break;
			case 2:

				GameObjectExtensions.SetActiveSafe (_myrank_Two, true);
				break;
			case 3:

				GameObjectExtensions.SetActiveSafe (_myrank_Three, true);
				break;
			default:

				GameObjectExtensions.SetActiveSafe (_guild_rank.gameObject, true);
				_guild_rank.text = Convert.ToString (guild_rank);
				break;
			}
		}

		_my_score.text = Convert.ToString (myscore);
		_guild_score.text = Convert.ToString (guild_score);
		// Storing the close time here is what drives Update's countdown.
		_closetime = closetime;



	}

	public void getMyGuildData(List<object> data)
	{
		// Every slot is reset to its no-rank state first, so a rank missing from the data stays
		// shown as empty.
		GameObjectExtensions.SetActiveSafe (_rankui1, false);
		GameObjectExtensions.SetActiveSafe (_rankui2, false);
		GameObjectExtensions.SetActiveSafe (_rankui3, false);
		GameObjectExtensions.SetActiveSafe (_norank1, true);
		GameObjectExtensions.SetActiveSafe (_norank2, true);
		GameObjectExtensions.SetActiveSafe (_norank3, true);

		foreach (var item in data) 
		{
			// Each item is read as a dictionary with Rank, Name, Score, Icon and Frame keys. Ranks
			// outside 1 to 3 are ignored, and a later item with the same rank overwrites an
			// earlier one.
			Dictionary<string, object> guild = item as Dictionary<string, object>;
			if(Convert.ToInt32(guild["Rank"])==1)
			{
				GameObjectExtensions.SetActiveSafe (_rankui1, true);
				GameObjectExtensions.SetActiveSafe (_norank1, false);
				_rank_Name1.text = Convert.ToString (guild ["Name"]);
				// The guild's score replaces %point in the localized text.
				_rank_Point1.text = Localization.Get ("UI250037").Replace ("%point", Convert.ToString (guild ["Score"]));
				// An icon value of "g01" loads "Texture/Icon/g01" from Resources.
				_guild_Icon1.mainTexture = Resources.Load (string.Concat(resoursepath, Convert.ToString(Convert.ToString (guild ["Icon"])))) as Texture;
				_guild_Frame1.spriteName = Convert.ToString (guild ["Frame"]);

			}else if(Convert.ToInt32(guild["Rank"])==2)
			{
				GameObjectExtensions.SetActiveSafe (_rankui2, true);
				GameObjectExtensions.SetActiveSafe (_norank2, false);
				_rank_Name2.text = Convert.ToString (guild ["Name"]);
				_rank_Point2.text = Localization.Get ("UI250037").Replace ("%point", Convert.ToString (guild ["Score"]));
				_guild_Icon2.mainTexture = Resources.Load (string.Concat(resoursepath, Convert.ToString(Convert.ToString (guild ["Icon"])))) as Texture;
				_guild_Frame2.spriteName = Convert.ToString (guild ["Frame"]);
			}else if(Convert.ToInt32(guild["Rank"])==3)
			{
				GameObjectExtensions.SetActiveSafe (_rankui3, true);
				GameObjectExtensions.SetActiveSafe (_norank3, false);
				_rank_Name3.text = Convert.ToString (guild ["Name"]);
				_rank_Point3.text = Localization.Get ("UI250037").Replace ("%point", Convert.ToString (guild ["Score"]));
				_guild_Icon3.mainTexture = Resources.Load (string.Concat(resoursepath, Convert.ToString(Convert.ToString (guild ["Icon"])))) as Texture;
				_guild_Frame3.spriteName = Convert.ToString (guild ["Frame"]);
			}
		}
	}
}
