/*
 * Drives one guild entry in a guild browser and its join button. SetUI fills the row and wires the
 * click, which first checks local cooldowns in CheckTime and then the player's level before
 * posting to guild/joinguild. The reply's first entry is either guild data or a status string
 * under GuildID. CheckState shows the matching message and only lets unknown values through as a
 * successful join. On success, the player's guild and member list are replaced, and the _close and
 * _open callbacks swap views once mercenaries reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class UIGuildList : MonoBehaviour 
{
	public UIButton _join_Btn;

	public UILabel _guild_Name;
	public UILabel _guild_Post;
	public UILabel _guild_Number;
	public UILabel _guild_Level;
	public UILabel _guild_Join_Btn;
	
	public UITexture _guild_Icon;

	public UISprite _guild_Rank;

	/// <summary>
	/// _close, _open and _changestate must be set before a join reply arrives; _value is optional.
	/// </summary>
	public Action _close;
	public Action _open;
	public Action _value;
	public Action _changestate;
	
	public int _number;
	public int _guildID;
	
	public string _searchguild;

	public Dictionary<string , object> guilddata = new Dictionary<string , object>();

	private string resoursepath = "Texture/Icon/";

	public void SetUI(string guildname , string guildpost , int guildnumber , int guildlevel , string button ,
	                  string pic , int id , string buttonicon , int state , int number ,string guildrank)
	{
		_number = number;
		_guildID = id;

		_guild_Number.text = Localization.Get("UI20640").Replace("%number" , Convert.ToString(guildnumber));
		_guild_Post.text = guildpost;
		_guild_Name.text = guildname ;
		_guild_Level.text = Localization.Get("UI20643") + guildlevel;

		_guild_Join_Btn.text = button ;
		
		_guild_Icon.mainTexture = Resources.Load (resoursepath + pic) as Texture;

		_guild_Rank.spriteName = guildrank;

		var _button = _join_Btn.GetComponentInChildren<UISprite>();

		// State 1 marks a request already sent: the button gets a fixed sprite and label and loses
		// its collider, so it can't be clicked.
		if(state == 1)
		{
			_button.spriteName = "ID_button_p03a";
			_join_Btn.collider.enabled = false;
			_guild_Join_Btn.text = Localization.Get("UI20723") ;
		}
		else
		{
			_button.spriteName = buttonicon;
			_join_Btn.collider.enabled = true;
			_guild_Join_Btn.text = button ;
		}

		_join_Btn.onClick.Clear();

		_join_Btn.onClick.Add(new EventDelegate(() => 
		{
			// CheckTime shows the remaining wait itself, so the click just stops here.
			if(CheckTime(Convert.ToInt32(_guildID)))
			{
				return;
			}

			if(Singleton<MainPlayer>.Instance.Level < guildlevel )
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20691"));
				return;
			}

			var args = new Dictionary<string, object>();
			
			// When _value is set, it is called first, and the request sends _searchguild instead
			// of the row's ID.
			if(_value != null)
			{
				_value();
				args["guild"] = _searchguild;
			}
			else
			{
				args["guild"] = _guildID;
			}

			CUIWebService.RequestWithConnectUI(
				"guild/joinguild", 
				Json.Serialize(args),
				true,
				true,
				(result) =>
			{
				var dict = result.jsonValue.GetList();
				
				guilddata = dict[0] as Dictionary<string , object> ; 
				
				// CheckState has already shown any failure message.
				if(CheckState(guilddata))
				{
					Singleton<MainPlayer>.Instance.GuildInformation.CheckTalkHint(null);

					Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild(guilddata);
					
					// Every entry after the guild data is a member record; the member list is
					// cleared and refilled from them.
					dict.Remove(dict[0]);
					
					Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Clear();
					
					for (int i = 0; i < dict.Count; i++) {
						GuildMember memberdata = new GuildMember(dict[i] as Dictionary<string , object>);
						Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Add(memberdata);
					}

					// Views swap only after mercenaries reload, with the guide paused around the
					// swap.
					Singleton<MainPlayer>.Instance.Mercenarys.LoadMercenary(string.Empty , () => {
						Singleton<NewGuide>.Instance.Pause();
						_close();
						_open();
						Singleton<NewGuide>.Instance.useActive();
					});

					Singleton<MainPlayer>.Instance.GuildInformation.GetGuildInstanceList(()=>{
						Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuild);
						Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildInstance);
						Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
						
						// The eSubBotContronl hint is only refreshed when a lobby exists and
						// ShowMenu2 is off.
						if(UILobby.Instance != null)
						{
							if(!UILobby.Instance.ShowMenu2)
							{
								Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eSubBotContronl);
							}
						}
					});
				}
			});
		}));
	}

	private bool CheckState(Dictionary<string , object> dict)
	{
		// The GuildID field doubles as the status; any value not listed below counts as success.
		var state = Convert.ToString(dict["GuildID"]);

		if(state == "Too Many")
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20651"));
			return false;
		}
		else if(state == "Should Wait")
		{
			Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("OK"), string.Empty, Localization.Get("UI20650"), null);

			// Puts the button into the same disabled state that SetUI uses for state 1, and tells
			// the owner through _changestate.
			var _button = _join_Btn.GetComponentInChildren<UISprite>();
			_button.spriteName = "ID_button_p03a";
			_join_Btn.collider.enabled = false;
			_guild_Join_Btn.text = Localization.Get("UI20723") ;

			_changestate();
			return false;
		}
		else if(state == "Can Not Join")
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20638"));
			return false;
		}
		else if(state == "Level Limit")
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20691"));
			return false;
		}
		else if(state == "Time Limit")
		{
			if(dict.ContainsKey("Time"))
			{
				// Days are shown separately because Hours wraps at 24. For example, 93784 seconds
				// give 1 day and 02:03:04 with UI20693, while 5400 seconds give 01:30:00 with
				// UI20692. Without a Time key, no message appears.
				var timespan = TimeSpan.FromSeconds(Convert.ToInt32(dict["Time"]));
				string newstring = string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);

				if(timespan.Days >= 1)
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20693").Replace("%day" ,
					            Convert.ToString(timespan.Days)).Replace("%time" , Convert.ToString(newstring)));
				}
				else
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20692").Replace("%time" , 
					            Convert.ToString(newstring)));
				}
			}

			return false;
		}
		else if(state == "Guild Not Have")
		{
			Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("OK"), string.Empty, Localization.Get("UI20816"), null);
			return false;
		}
		else if(state == "Have In")
		{
			Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("OK"), string.Empty, Localization.Get("UI20817"), null);
			return false;
		}
		else if(state == "Error")
		{
			Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("OK"), string.Empty, Localization.Get("UI20652"), null);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns true, after showing the wait, when a join is blocked locally; all deadlines are
	/// compared with UtcNow.
	/// </summary>
	private bool CheckTime (int guildid)
	{
		// With guildcount at zero or below, only weekguild matters, and a deadline equal to now
		// still blocks.
		if(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildcount <= 0)
		{
			if(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.weekguild < System.DateTime.UtcNow)
			{
				return false;
			}
			else
			{
				var timespan = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.weekguild - System.DateTime.UtcNow;

				ShowWaitTime(timespan);

				return true;
			}
		}
		else
		{
			// Otherwise, backoldguild blocks only a return to OldGuildID, and joinguild blocks any
			// guild.
			if( Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.backoldguild > System.DateTime.UtcNow &&
				Singleton<MainPlayer>.Instance.OldGuildID == guildid)
			{
				var timespan = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.backoldguild - System.DateTime.UtcNow;

				ShowWaitTime(timespan);

				return true;
			}
			else if( Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.joinguild > System.DateTime.UtcNow)
			{
				var timespan = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.joinguild - System.DateTime.UtcNow;

				ShowWaitTime(timespan);
					
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Uses the same formatting as the Time Limit reply: D2 fields for hours, minutes and seconds,
	/// plus a day count from one day up.
	/// </summary>
	private void ShowWaitTime(System.TimeSpan timespan)
	{
		string newstring = string.Format("{0:D2}:{1:D2}:{2:D2}", timespan.Hours, timespan.Minutes, timespan.Seconds);

		if(timespan.Days >= 1)
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20693").Replace("%day" , 
			                                                                                    Convert.ToString(timespan.Days)).Replace("%time" , Convert.ToString(newstring)));
		}
		else
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20692").Replace("%time" , 
			                                                                                    Convert.ToString(newstring)));
		}
	}
}
