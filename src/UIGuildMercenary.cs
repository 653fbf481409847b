/*
 * Guild mercenary window with three tabs (own mercenaries, guild mercenaries, explanation), of
 * which SwitchUI keeps exactly one panel and one highlight visible. Initialize reads the player's
 * mercenary dictionary, sets both scroll panels one depth above the window, opens the own tab,
 * fills the labels and hooks the tab buttons. The own tab builds one row per VIP slot the first
 * time it opens. The guild tab rebuilds memberlist each time by joining guild mercenaries with
 * guild members, then feeds it to a wrap content three entries per row. Own-tab rows call
 * RefreshUI to update the count label.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGuildMercenary : CUIWindow {
	public UIButton _myMerceny_Btn;
	public UIButton _guildMerceny_Btn;
	public UIButton _explainMerceny_Btn;
	public UILabel _myMerceny_Btn_text;
	public UILabel _guildMerceny_Btn_text;
	public UILabel _explainMerceny_Btn_text;
	
	public UILabel _merceny_Count;
	public UILabel _merceny_Title;
	public UILabel _merceny_Explain;
	public UIScrollView _mymerceny_ScrollView;
	public UIScrollView _guildmerceny_ScrollView;
	public UIGrid _mymerceny_Grid;
	public UIWrapContent _guildmerceny_Grid;
	
	public GameObject _active_Btn1;
	public GameObject _active_Btn2;
	public GameObject _active_Btn3;
	public GameObject _myMerceny_UI;
	public GameObject _guildMerceny_UI;
	public GameObject _explainMerceny_UI;
	
	public GameObject _merceny_Prefab;
	
	/// <summary>
	/// Keyed by slot index; CreateMyMercenyUI looks up slots 0 to the VIP maximum in it.
	/// </summary>
	Dictionary<int, Mercenary> mymercenary = new Dictionary<int, Mercenary>();
	/// <summary>
	/// Each entry holds AccountID, MemberName, Hero and HeroID, and the wrap content reads it by
	/// flat index.
	/// </summary>
	List<Dictionary<string,object>> memberlist = new List<Dictionary<string, object>>();
	
	public override void Initialize()
	{ 
		mymercenary = MainPlayer.Instance.Mercenarys.MercenaryList;
		
		this._active_Btn1.SetActiveSafe(false);
		this._active_Btn2.SetActiveSafe(false);
		this._active_Btn3.SetActiveSafe(false);
		
		UIPanel _mymercenypanel = _mymerceny_ScrollView.GetComponent<UIPanel>();
		// One above the window's depth, so the scrolled contents draw over the window panel.
		_mymercenypanel.depth = this.Depth + 1;
		
		UIPanel _guildmercenypanel = _guildmerceny_ScrollView.GetComponent<UIPanel>();
		_guildmercenypanel.depth = this.Depth + 1;
		
		SwitchUI(_myMerceny_UI);
		
		// Shows the current mercenary count against the VIP maximum from "MercenaryCount".
		_merceny_Count.text = Localization.Get("UI20706").Replace("%number", Convert.ToString(MainPlayer.Instance.Mercenarys.MercenaryList.Count)).Replace("%max", Convert.ToString(MainPlayer.Instance.GetVIPService<int>("MercenaryCount")));
		_merceny_Title.text = Localization.Get("UI20605");
		_merceny_Explain.text = Localization.Get("UI20707");
		_myMerceny_Btn_text.text = Localization.Get("UI20703");
		_guildMerceny_Btn_text.text = Localization.Get("UI20704");
		_explainMerceny_Btn_text.text = Localization.Get("UI20705");
		
		_myMerceny_Btn.onClick.Add(new EventDelegate(()=>{
			SwitchUI(_myMerceny_UI);
		}));
		
		_guildMerceny_Btn.onClick.Add(new EventDelegate(()=>{
			SwitchUI(_guildMerceny_UI);
		}));
		
		_explainMerceny_Btn.onClick.Add(new EventDelegate(()=>{
			SwitchUI(_explainMerceny_UI);
		}));
	}
	
	/// <summary>
	/// Hides all panels and highlights before showing the chosen pair. Own-tab rows are created
	/// only while the grid has no children, so returning to the tab keeps them; the guild tab is
	/// rebuilt on every switch.
	/// </summary>
	private void SwitchUI(GameObject ui)
	{
		this._myMerceny_UI.SetActiveSafe(false);
		this._guildMerceny_UI.SetActiveSafe(false);
		this._explainMerceny_UI.SetActiveSafe(false);
		
		this._active_Btn1.SetActiveSafe(false);
		this._active_Btn2.SetActiveSafe(false);
		this._active_Btn3.SetActiveSafe(false);
		
		ui.SetActiveSafe(true);
		
		if(ui == _myMerceny_UI)
		{
			this._active_Btn1.SetActiveSafe(true);
			
			if(_mymerceny_Grid.GetChildList().Count == 0)
			{
				CreateMyMercenyUI();
			}
		}
		else if(ui == _guildMerceny_UI)
		{
			var guildlist = MainPlayer.Instance.Mercenarys.GuildMercenaryList;
			
			CreateMemberDict(guildlist);
			CreateAllMercenary();
				
			this._active_Btn2.SetActiveSafe(true);
		}
		else if(ui == _explainMerceny_UI)
		{
			this._active_Btn3.SetActiveSafe(true);
		}
	}
	
	// 내 용병
	private void CreateMyMercenyUI()
	{
		// One row per slot from 0 up to the VIP maximum. For example, a maximum of 3 with keys {0,
		// 2} gives a filled row, an empty row, then a filled row.
		var _mercenycount = MainPlayer.Instance.GetVIPService<int>("MercenaryCount");
		
		for(int i = 0; i < _mercenycount; i++)
		{
			if(mymercenary.ContainsKey(i))
			{
				// 용병이 있을 경우
				GameObject heros = NGUITools.AddChild(_mymerceny_Grid.gameObject, _merceny_Prefab);
				UIGuildMercenymy tem = heros.GetComponent<UIGuildMercenymy>();
				tem.SettingHave(mymercenary[i], i, true); 
                tem._refreshUI = () =>
                {
                    this.RefreshUI();
                };
				
				heros.SetActiveSafe(true);
			}
			else
			{
				// 용병이 없을 경우
				GameObject heros = NGUITools.AddChild(_mymerceny_Grid.gameObject, _merceny_Prefab);
				UIGuildMercenymy tem = heros.GetComponent<UIGuildMercenymy>();
				tem.SettingNotHave(i);
                tem._refreshUI = () =>
                {
                    this.RefreshUI();
                };
				heros.SetActiveSafe(true);
			}
		}
		
		// Lays out the children just added to the grid.
		_mymerceny_Grid.Reposition();
	}
	
	// 길드 용병
	private void CreateAllMercenary()
	{
		// Three entries per row, so up to 6 fit in two rows without scrolling.
		var listCount = memberlist.Count;
		
		if(listCount <= 6)
		{
			_guildmerceny_ScrollView.enabled = false;
		}
		else
		{
			_guildmerceny_ScrollView.enabled = true;
		}
		
		// Rows use indices 0 down to minIndex. For example, 7 entries give -2, so rows start at 0,
		// 3 and 6, and the last row shows one cell.
		_guildmerceny_Grid.minIndex = 0 - (listCount / 3);
		_guildmerceny_Grid.maxIndex = 0;
		
		_guildmerceny_Grid.onInitializeItem = (go, Wrap, index) =>
			{
				List<UIGuildAllMercenary> ctrl = new List<UIGuildAllMercenary>(); 
				// The row prefab must have children named "0", "1" and "2", each carrying
				// UIGuildAllMercenary.
				ctrl.Add(go.transform.FindChild("0").GetComponent<UIGuildAllMercenary>()); 
				ctrl.Add(go.transform.FindChild("1").GetComponent<UIGuildAllMercenary>()); 
				ctrl.Add(go.transform.FindChild("2").GetComponent<UIGuildAllMercenary>()); 
				
				int i = 0;
				
				// Indices are zero or negative, so the absolute value gives the row's first entry:
				// index -1 starts at 3.
				i = Mathf.Abs(index * 3);
				
				// 1
				if(listCount > i && memberlist.Count >= 1)
				{
					ctrl[0].gameObject.SetActiveSafe(true);
					ctrl[0].Setting(memberlist[i]);
				}
				else
				{
					ctrl[0].gameObject.SetActiveSafe(false);
				}
				// 2
				if(listCount > (i + 1) && memberlist.Count >= 2)
				{
					ctrl[1].gameObject.SetActiveSafe(true);
					ctrl[1].Setting(memberlist[i + 1]);
				}
				else
				{
					ctrl[1].gameObject.SetActiveSafe(false);
				}
				// 3
				if(listCount > (i + 2) && memberlist.Count >= 3)
				{
					ctrl[2].gameObject.SetActiveSafe(true);
					ctrl[2].Setting(memberlist[i + 2]);
				}
				else
				{
					ctrl[2].gameObject.SetActiveSafe(false);
				}
			};
		
		// Reset makes the wrap content call onInitializeItem again for its rows, using the handler
		// just set.
		_guildmerceny_Grid.Reset();
	}
	
	/// <summary>
	/// Each guild mercenary whose account matches a guild member (after Convert.ToInt32) adds one
	/// entry. A mercenary with no matching member is skipped, and break keeps only the first match.
	/// </summary>
	private void CreateMemberDict(List<GuildMercenary> guildlist)
	{
		memberlist.Clear();
		
		for(int i = 0; i < guildlist.Count; i++)
		{
			for(int j = 0; j < MainPlayer.Instance.GuildInformation.GuildMemberList.Count; j++)
			{
				if(Convert.ToInt32(MainPlayer.Instance.GuildInformation.GuildMemberList[j].account) == guildlist[i].m_iAccountID)
				{
					Dictionary<string, object> _dict = new Dictionary<string, object>();
					_dict.Add("AccountID", guildlist[i].m_iAccountID);
					_dict.Add("MemberName", Convert.ToString(MainPlayer.Instance.GuildInformation.GuildMemberList[j].name));
					_dict.Add("Hero", guildlist[i].m_Hero);
					_dict.Add("HeroID", guildlist[i].m_Hero.m_iHeroID);
					
					memberlist.Add(_dict);
					
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Updates only the count label; the rows are not rebuilt.
	/// </summary>
	private void RefreshUI()
	{
		_merceny_Count.text = Localization.Get("UI20706").Replace("%number", Convert.ToString(MainPlayer.Instance.Mercenarys.MercenaryList.Count)).Replace("%max", Convert.ToString(MainPlayer.Instance.GetVIPService<int>("MercenaryCount")));
	}
	
	public override string GetPath()
	{ 
		return "UILocal/Prefabs/Guild/UIGuildMercenary";
	}
	
	/// <summary>
	/// Closes the window and returns true.
	/// </summary>
	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
