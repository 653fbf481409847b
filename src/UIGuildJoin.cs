/*
 * Runs the guild applicant window: it lists pending join requests, lets the player reject all of
 * them at once, and reacts as each row accepts or rejects one. SetUI stores the applicant list and
 * builds the rows through MakeJoinList, which gives every row three callbacks. The row invokes
 * these after its server reply, and each one rebuilds the rows from the shared _joinlist. Overlay
 * objects switch between an empty notice, a guild-full notice and no overlay, based on the list
 * size and the member cap from the GuildLevelMember setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGuildJoin : CUIWindow 
{
	public UIButton _join_Close_Btn;
	public UIButton _join_Allcancel_Btn;

	public UILabel _join_Title;
	public UILabel _join_Member_Text;
	public UILabel _join_People_Max;
	public UILabel _join_Cancel_Title;

	public UIScrollView _scrollView;
	public UIWrapContent _grid;

	public UILabel _nopeople_Text;
	public GameObject _peopleMax;
	
	public GameObject _nopeople_UI;
	public GameObject _nopeople_UI2;
	
	private List<object> _joinlist = new List<object>();

	/// <summary>
	/// Invoked after an applicant is accepted, with _addmemberdata already set to the new member's
	/// record.
	/// </summary>
	public Action _add_memberlist;
	public GuildMember _addmemberdata;

	public override void Initialize ()
	{
		var panel = _scrollView.GetComponent<UIPanel>();
		panel.depth = Depth + 1;
		
		// The empty/full overlay panel sits one level above the scroll panel so it draws over the
		// rows.
		var nopanel = _nopeople_UI.GetComponent<UIPanel>();
		nopanel.depth = panel.depth + 1;

		_nopeople_UI.SetActiveSafe(true);
		_nopeople_Text.gameObject.SetActiveSafe(false);
		_peopleMax.SetActiveSafe(false);
		_nopeople_UI2.SetActiveSafe(false);
		
		_join_Title.text = Localization.Get("UI20618");
		_join_Cancel_Title.text = Localization.Get("UI20728");

		_join_Close_Btn.onClick.Clear();
		_join_Close_Btn.onClick.Add(new EventDelegate(() => 
		{
			OnClose();
		} ));

		_join_Allcancel_Btn.onClick.Clear();
		_join_Allcancel_Btn.onClick.Add(new EventDelegate(() => 
        {
			 // Rejects every pending request in one call; the reply's State decides the outcome.
			 CUIWebService.RequestWithConnectUI(
			  "guild/allcanceljoinlist",
			  "{}",
			  true,
			  true,
			  (result) =>
			  {
				    Dictionary<string, object> dict = result.jsonValue.GetMap(); 

			        if(Convert.ToString(dict["State"]) == "Not Join")
			        {
						Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					}
					else if(Convert.ToString(dict["State"]) == "Power Error")
					{
						// On a permission error, the player's own entry in the member list gets
						// state 2 before the window closes.
						for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++) {
							if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
							{
								Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state = 2;
								break;
							}
						}

						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
						OnClose();
					}
					else if(Convert.ToString(dict["State"]) == "OK")
					{
						// Clearing and rebuilding shows the empty-list notice.
						_joinlist.Clear();
						MakeJoinList();
					}
			  });
		}));
	}

	public void SetUI(List<object> data)
	{ 
		// The caller's list is kept by reference, so rows removed later also leave that list.
		_joinlist = data;
		_join_Member_Text.text = Localization.Get("UI20624").Replace("%number" , Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count)).Replace("%max" , CommonData.Instance.GetSetting("GuildLevelMember")) ;

		MakeJoinList();
	}

	private void MakeJoinList()
	{
		// Indices run from 0 down to -(Count-1), and Mathf.Abs turns them into list positions; for
		// example, 4 applicants give indices -3..0 and rows 3..0.
		_grid.minIndex = -_joinlist.Count() + 1;
		_grid.maxIndex = 0;
		
		_grid.onInitializeItem =  (go, Wrap, index) =>
		{
			var ctrl = go.GetComponent<UIGuildJoinMember>();
			
			var tempindex = 0;
			
			if(index !=0)
			{
				tempindex = Mathf.Abs(index);
			}
			
			if(_joinlist.Count <= tempindex)
			{
				ctrl._child.SetActiveSafe(false);
				return;
			}
			
			ctrl._child.SetActiveSafe(true);
			
			var dict = _joinlist[tempindex] as Dictionary<string, object>;
			
			object value = null;
			
			// A missing AccountID or Level converts from null to 0.
			dict.TryGetValue("AccountID" , out value);
			var id = Convert.ToInt32(value);
			
			dict.TryGetValue("Level" , out value);
			var level = Convert.ToInt32(value);
			
			dict.TryGetValue("Name" , out value);
			var name = value.ToString();
			
			dict.TryGetValue("Icon" , out value);
			var icon = value.ToString();

			// tempindex is passed as the row's number, so _killone removes exactly this entry.
			ctrl.Setting(name , level , icon , Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid , id, tempindex);

			ctrl._kill = () => 
			{
				// Takes over the list the row received from the server, which already lacks the
				// handled applicant.
				_joinlist = ctrl._data;

				if (_joinlist.Count == 0)
				{
					_nopeople_UI.SetActiveSafe(true);
					_nopeople_Text.gameObject.SetActiveSafe(true);
					_peopleMax.SetActiveSafe(false);
					_nopeople_Text.text = Localization.Get("UI20625");
				}

				MakeJoinList();
				
				// After the rebuild, the grid is re-sorted and the scroll view is moved back to
				// its start.
				_grid.SortBasedOnScrollMovement();
				_scrollView.ResetPosition();
				_grid.Reset();
			};

			ctrl._killone = () => 
			{
				// Removes only this row, for replies that carry no fresh applicant list.
				_joinlist.RemoveAt(ctrl.number);

				if (_joinlist.Count == 0)
				{
					_nopeople_UI.SetActiveSafe(true);
					_nopeople_Text.gameObject.SetActiveSafe(true);
					_peopleMax.SetActiveSafe(false);
					_nopeople_Text.text = Localization.Get("UI20625");
				}

				MakeJoinList();
				
				_grid.SortBasedOnScrollMovement();
				_scrollView.ResetPosition();
				_grid.Reset();
			};

			ctrl._addmember = () =>
			{
				Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.membercount 
					= Convert.ToInt32(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.membercount) + 1;

				// Adds 1 to the member count in the label because GuildMemberList is not changed
				// before this text is built.
				_join_Member_Text.text = Localization.Get("UI20624").Replace("%number" , Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count + 1)).Replace("%max" , CommonData.Instance.GetSetting("GuildLevelMember")) ;

				_addmemberdata = ctrl._memberdata;
				_add_memberlist();

				// Checked after _add_memberlist, so the cap sees whatever that callback did to
				// GuildMemberList.
				if(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count >= Convert.ToInt32(CommonData.Instance.GetSetting("GuildLevelMember")))
				{
					_nopeople_UI.SetActiveSafe(true);
					_nopeople_UI2.SetActiveSafe(false);

					_peopleMax.SetActiveSafe(true);
					_join_People_Max.text = Localization.Get("UI20626");
					_nopeople_Text.text = Localization.Get("UI20625");
				}
			};
		};
		
		if (_joinlist.Count == 0) 
		{
			_nopeople_UI.SetActiveSafe(true);
			_nopeople_UI2.SetActiveSafe(true);

			_nopeople_Text.gameObject.SetActiveSafe(true);
			_peopleMax.SetActiveSafe(false);
			_nopeople_Text.text = Localization.Get("UI20625");
		}
		else
		{
			// A full guild shows the cap notice even with applicants waiting.
			if(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count >= Convert.ToInt32(CommonData.Instance.GetSetting("GuildLevelMember")))
			{
				_peopleMax.SetActiveSafe(true);
				_nopeople_UI.SetActiveSafe(true);
				_nopeople_UI2.SetActiveSafe(false);
				
				_join_People_Max.text = Localization.Get("UI20626");
				_nopeople_Text.text = Localization.Get("UI20625");
			}
			else if(_joinlist.Count >= 1)
			{
				_nopeople_UI.SetActiveSafe(false);
			}
		}
		
		// Scrolling is only enabled from 5 applicants up.
		if (_joinlist.Count < 5) 
		{
			_scrollView.enabled = false;
		}
		else
		{
			_scrollView.enabled = true;
		}

		_grid.Reset();
	}
	
	public override string GetPath ()
	{
		return "UILocal/Prefabs/Guild/UIGuildJoin";
	}	
	
	public override bool OnUndo()
	{	
		OnClose();
		return true;
	}
}
