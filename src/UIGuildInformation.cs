/*
 * Shows one guild entry in a list and sends a join request for it when its button is clicked.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class UIGuildInformation : MonoBehaviour 
{	//項目的點擊事件
	public UILabel _log_Number;
	public UILabel _log_Post, _log_Name, _log_Level;
	public UISprite _log_Icon;
	public UIButton _join_Btn;
	public UILabel _join_Btn_Text;
	public int guildid;
	Dictionary<string, object> guilddata = new Dictionary<string, object>();
	
	public void Start ()
	{
		_join_Btn.onClick.Add(new EventDelegate(delegate() {
			
			Dictionary<string, object> postData = new Dictionary<string, object>();
			postData ["guild"] = guildid;	
			
			// guildid is read at click time, so it is the id last passed to setting; the reply's
			// GuildName goes to the UIGuild on window, which is then closed.
			CUIWebService.RequestWithConnectUI("guild/joinguild", Json.Serialize(postData),true, true, delegate(WebService.CWebServiceResult result) {
				guilddata = result.jsonValue.GetMap();
				var Guilddata = window.GetComponent<UIGuild>();
				Guilddata.ResetInformation(guildid,Convert.ToString(guilddata["GuildName"]));
				Guilddata.OnClose();
				
			});
		}));
	}
	/// <summary>
	/// 進入公會資訊
	/// </summary>
	/// <param name="id">Guildid</param>
	/// <param name="number">Number</param>
	/// <param name="post">Message</param>
	/// <param name="name">Name</param>
	/// <param name="level">Level</param>
    public void setting(int id,string number, string post, string name, string level,string btn,string icon)
	{
		guildid = id;
		// The member count is shown against a fixed cap of 50.
		_log_Number.text = number + "/50";
		_log_Post.text = post;
		_log_Name.text = name;
		_log_Level.text = "戰隊最低需要" + level;
		_join_Btn_Text.text = btn;
		_log_Icon.spriteName = icon;
	}
	public GameObject window,window2;
}
