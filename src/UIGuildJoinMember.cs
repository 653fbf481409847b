/*
 * Drives one applicant row: it shows the applicant and sends an accept or reject to
 * guild/updatejoinlist. It then reports back through the _kill, _killone and _addmember callbacks
 * that the list window assigns. Setting must run before the buttons are used, since it stores the
 * account, guild and row number that the requests and callbacks read. The reply is a list whose
 * first entry holds State; on some states the rest of the list stays in _data for the window to
 * read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WebService;
using MiniJSON;

public class UIGuildJoinMember : MonoBehaviour 
{
	public UIButton _sure_Btn;
	public UIButton _canel_Btn;

	public UILabel _name;
	public UILabel _level;
	public UILabel _sure_Btn_Text;
	public UILabel _canel_Btn_Text;

	public UITexture _icon;

	public GameObject _child;
	
	public Action _kill;
	public Action _killone;
	public Action _addmember;

	public GuildMember _memberdata;

	private int _guildid;
	public int accountid;
	/// <summary>
	/// Row position in the window's applicant list; _killone removes this index.
	/// </summary>
	public int number;
	
	/// <summary>
	/// Replaced by each server reply and read by the window's _kill handler.
	/// </summary>
	public List<object> _data = new List<object>();

	private string resoursepath = "Texture/Icon/";

	void Start()
	{
		_sure_Btn_Text.text = Localization.Get("UI20627");
		_canel_Btn_Text.text = Localization.Get("UI20628");
	}

	public void Setting(string name , int level , string icon , int guildid , int account, int num)
	{
		accountid = account; 
		number = num;

		_name.text = name;
		_level.text = Convert.ToString(level);
		_guildid = guildid;

		// The icon value arrives as a number string and is mapped to a texture name under
		// resoursepath.
		icon = CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(icon));
		
		_icon.mainTexture = Resources.Load (resoursepath + icon) as Texture;

		_sure_Btn.onClick.Clear();
		_sure_Btn.onClick.Add(new EventDelegate(() => 
        {
			var args = new Dictionary<string, object>();
			args["guildid"] = _guildid;
			args["accountid"] = accountid;
			// State 0 accepts the applicant; the reject button sends 1.
			args["state"] = 0;

			CUIWebService.RequestWithConnectUI(
                "guild/updatejoinlist",
                Json.Serialize(args),
                true,
                true,
                (result) =>
                {
                    _data = result.jsonValue.GetList();
                    var dict = _data[0] as Dictionary<string, object>;
                    
                    if(Convert.ToString(dict["State"]) == "OK")
                    {
						// Once the status entry is removed, the last entry is the new member and
						// the rest is the updated applicant list; for example, [status, A, B,
						// member] leaves _data as [A, B].
						_data.Remove(_data[0]);

						_memberdata = new GuildMember(_data[_data.Count - 1] as Dictionary<string, object>);

						_data.Remove(_data[_data.Count - 1]);  
						// The list is rebuilt before the member is added.
						_kill();
						_addmember();
                    }
                    else if(Convert.ToString(dict["State"]) == "Power Error")
                    {
						for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++) {
							if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
							{
								Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state = 2;
								break;
							}
						}
						
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
                    }
					else if(Convert.ToString(dict["State"]) == "Not Join")
					{
						Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					}
					else if(Convert.ToString(dict["State"]) == "Already in")
					{
						// Handled like an accept, but only this row is removed instead of swapping
						// in the returned list.
						_data.Remove(_data[0]);
					
						_memberdata = new GuildMember(_data[_data.Count - 1] as Dictionary<string, object>);
					
						_data.Remove(_data[_data.Count - 1]); 
						_killone();
						_addmember();
					}
					else if(Convert.ToString(dict["State"]) == "In Other")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20730"));
						// On In Other, the row is dropped after the alert, and no member is added.
						_data.Remove(_data[0]);
						_killone();
					}
					else if(Convert.ToString(dict["State"]) == "Too Many")
					{
						// Too Many only shows an alert; the row stays.
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20651"));
					}
                });
		}));

		_canel_Btn.onClick.Clear();
		_canel_Btn.onClick.Add(new EventDelegate(() => 
		{
			var args = new Dictionary<string, object>();
			args["guildid"] = _guildid;
			args["accountid"] = accountid;
			args["state"] = 1;
			
			CUIWebService.RequestWithConnectUI(
				"guild/updatejoinlist",
				Json.Serialize(args),
				true,
				true,
				(result) =>
				{
					_data = result.jsonValue.GetList();
					var dict = _data[0] as Dictionary<string, object>;
					
					if(Convert.ToString(dict["State"]) == "OK")
					{
						// A reject leaves the remaining list in _data for _kill, and nothing is
						// added.
						_data.Remove(_data[0]);  
						_kill();
					}
					else if(Convert.ToString(dict["State"]) == "Power Error")
					{
						for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++) {
							if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
							{
								Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state = 2;
								break;
							}
						}

						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
					}
					else if(Convert.ToString(dict["State"]) == "Not Join")
					{
						Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					}
					else if(Convert.ToString(dict["State"]) == "Already in")
					{
						_data.Remove(_data[0]);
						
						_memberdata = new GuildMember(_data[_data.Count - 1] as Dictionary<string, object>);
						
						_data.Remove(_data[_data.Count - 1]); 
						_killone();
						_addmember();
					}
					else if(Convert.ToString(dict["State"]) == "In Other")
					{
						_data.Remove(_data[0]);
						_killone();
					}
				});
		}));
	}
}
