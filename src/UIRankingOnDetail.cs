/*
 * Shows one ranking row in a popup: head icon, name, level, guild, rank, score and up to three
 * heroes. The ranking list calls SetPlayer and SetHero after ShowWindow. buttomnum is the
 * sub-entry key that picks the rank and score titles from mRankTitleTable. Initialize wires
 * Btn_Broad to close the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class UIRankingOnDetail : CUIWindow
{
	private GameObject self;

	public HeadIcon m_HeadIcon;
	public UILabel L_PlayerLevel;
	public UILabel L_PlayerName;
	public UILabel L_GuildName;
	public UILabel L_Score;
	public UILabel L_Scoring;
	public UILabel L_Rank;
	public UILabel L_Ranking;
	public UIButton Btn_Broad;

	public List<Hero> _HeroData;
	public List<UIHeroIcon> _HeroList = new List<UIHeroIcon>();

	public void SetPlayer(RankBlock _block , int buttomnum)
	{
		// An empty icon name becomes "0" so Convert.ToInt32 gets a number. This changes the passed
		// block itself.
		if(_block.m_IconName == string.Empty)
		{
			_block.m_IconName = "0";
		}
		m_HeadIcon.Init(HeadIcon.IconType.Hero,Convert.ToInt32(_block.m_IconName));
		L_PlayerName.text = _block.m_sPlayerName;
		L_PlayerLevel.text = _block.m_iPlayerLevel.ToString();
		SetRank(_block.m_iRank , buttomnum);
		SetScore(_block.m_iScore , buttomnum);
		SetGuild(_block.GuildName);
	}
	public void SetGuild(string GuildName)
	{
		L_GuildName.text = Localization.Get("UI140002") + GuildName;
	}
	public void SetScore(int Score , int buttomnum)
	{
		// A zero score hides both score labels, but their text is still set below.
		if(Score == 0)
		{
			L_Scoring.gameObject.SetActiveSafe(false);
			L_Score.gameObject.SetActiveSafe(false);
		}
		L_Score.text = Localization.Get(CommonData.Instance.mRankTitleTable.GetValue<string>(buttomnum , "ScoreTitle"));
		L_Scoring.text = Score.ToString();
		// The value label is placed just right of its title. Example: a title at x = -100 with
		// width 80 puts the value at x = -20.
		L_Scoring.transform.localPosition = new Vector3(L_Score.transform.localPosition.x + L_Score.width , L_Score.transform.localPosition.y);
	}
	public void SetRank(int rank , int buttomnum)
	{
		L_Rank.text = Localization.Get(CommonData.Instance.mRankTitleTable.GetValue<string>(buttomnum , "RankTitle"));
		// "%rank" in the localized text is replaced with the rank number.
		L_Ranking.text = Localization.Get("UI140001").Replace("%rank" , rank.ToString());
		L_Ranking.transform.localPosition = new Vector3(L_Rank.transform.localPosition.x + L_Rank.width , L_Rank.transform.localPosition.y);
	}
	/// <summary>
	/// All slots are switched off first. A null hero leaves its slot hidden.
	/// </summary>
	public void SetHero(Hero _hero1 , Hero _hero2 , Hero _hero3)
	{
		
		// The list is rebuilt on each call and holds only the non-null heroes, in slot order. Each
		// hero's power is refreshed before its icon is set, and clicking the icon opens UIHeroData
		// for that hero.
		_HeroData = new List<Hero>();
		foreach(UIHeroIcon _icon in _HeroList)
		{
			_icon.gameObject.SetActive(false);
		}
		if(_hero1 != null)
		{
			_hero1.RefreshPower();
			_HeroData.Add(_hero1);
			_HeroList[0].gameObject.SetActive(true);
			_HeroList[0].Init(_hero1, delegate() {
				GameObject o = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroData",true,false,false,true);
				UIHeroData _uihero = o.GetComponent<UIHeroData>();
				_uihero.Init(_hero1, null, false,true,true);
			}, UIHeroIcon.Type.eNormal);
		}
		if(_hero2 != null)
		{
			_hero2.RefreshPower();
			_HeroData.Add(_hero2);
			_HeroList[1].gameObject.SetActive(true);
			_HeroList[1].Init(_hero2, delegate() {
				GameObject o = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroData",true,false,false,true);
				UIHeroData _uihero = o.GetComponent<UIHeroData>();
				_uihero.Init(_hero2, null, false,true,true);
			}, UIHeroIcon.Type.eNormal);
		}
		if(_hero3 != null)
		{
			_hero3.RefreshPower();
			_HeroData.Add(_hero3);
			_HeroList[2].gameObject.SetActive(true);
			_HeroList[2].Init(_hero3, delegate() {
				GameObject o = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroData",true,false,false,true);
				UIHeroData _uihero = o.GetComponent<UIHeroData>();
				_uihero.Init(_hero3, null, false,true,true);
			}, UIHeroIcon.Type.eNormal);
		}
	}
	public override void Initialize()
	{
		Btn_Broad.onClick.Clear();
		Btn_Broad.onClick.Add(new EventDelegate(()=>{
			OnUndo();
				}
		));
	}
	public override string GetPath()
	{
		return "UILocal/Prefabs/Ranking/UIRankingOnDetail";
	}
	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
