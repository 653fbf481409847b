/*
 * One hero cell in the picker for filling a mercenary slot. Setting stores the hero, marks it as
 * in use when any of the player's mercenaries has the same hero id, and adds a hero icon under
 * _icon_Father; only a hero not in use gets the click handler. A click opens a confirm dialog.
 * Confirming posts _slot and the hero id to guild/addmercenary, and an OK reply records quest
 * progress, adds the new Mercenary under _slot and invokes _addMercenary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGuildMercenaryHero : MonoBehaviour {

	public UILabel _use_Text;
	
	public GameObject _have_Use;
	public Mercenary _merhero;
	public System.Action _addMercenary;
	public GameObject _icon_Father;
	public Hero _hero;
	
	public int heroid = new int();
	
	private string resoursepath = "Texture/Icon/";
	public int _slot = new int();  
	
	public void Setting(Hero heroInfor)
	{
		this._hero = heroInfor;
		
		var match = false;
		
		this.heroid = heroInfor.m_iHeroID;
		
		// 로컬라이징 텍스트 표시
		_use_Text.text = Localization.Get("UI20714");
		
		foreach(var merheros in MainPlayer.Instance.Mercenarys.MercenaryList)
		{
			if(merheros.Value.m_iHeroID == heroInfor.m_iHeroID)
			{
				match = true;
				break;
			}
		}
		
		if(match) 
		{
			_have_Use.SetActiveSafe(true);
			 
			UIHeroIcon tem = NGUITools.AddChild(_icon_Father, Resources.Load ("UILocal/Common/HeroIcon") as GameObject).GetComponent<UIHeroIcon>();
			tem.Init(_hero, null);				
		}
		else
		{
			_have_Use.SetActiveSafe(false);
			
			UIHeroIcon tem = NGUITools.AddChild(_icon_Father, Resources.Load ("UILocal/Common/HeroIcon") as GameObject).GetComponent<UIHeroIcon>();
			// Only a hero not yet in use gets onclick, so a hero already in use cannot be placed
			// again from this cell.
			tem.Init(_hero, new System.Action(onclick));
		}
		
		this.gameObject.SetActiveSafe(true);
	}
	
	private void onclick()
	{ 
		Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20790"), new EventDelegate(()=>{
			
			var body = new Dictionary<string, object>();
			// _slot is read when confirm is pressed, so the value set on the cell after Setting is
			// the one sent.
			body["slot"] = _slot;
			body["id"] = _hero.m_iHeroID;
			
			CUIWebService.RequestWithConnectUI("guild/addmercenary", MiniJSON.Json.Serialize(body), true, true, new System.Action<WebService.CWebServiceResult> ((result)=>{
				
				var map = result.jsonValue.GetMap();
				
				// A reply without State changes nothing.
				if(map.ContainsKey("State"))
				{							
					if(Convert.ToString(map["State"]) == "OK")
					{
						// 성공 
						var Mercenary = map["Mercenary"] as Dictionary<string, object>;
						
						// HeroData arrives as a JSON string inside the reply and is deserialized a
						// second time into a Hero.
						var hero = new Hero(MiniJSON.Json.Deserialize(Convert.ToString(Mercenary["HeroData"])) as Dictionary<string, object>);
						
						// 용병 사용 퀘스트 리스트갱신
						// This version's quests count a mercenary's use as the use of system 12, as
						// BattleInfo records a hired one.
						MainPlayer.Instance.QuestAddRecord((int)QuestType.UseSystem, 12, 1);
						// 길드는 용병사용도 카운트 되므로 추가
						MainPlayer.Instance.QuestAddRecord(33, 12, 1);
						
						// 용병내 리스트에 추가
						_merhero = new Mercenary(_hero.m_iHeroID, 0, _slot, DateTime.UtcNow, hero);
						// Dictionary.Add throws if _slot already holds a mercenary.
						MainPlayer.Instance.Mercenarys.MercenaryList.Add(_slot, _merhero);
						
						// Invoked after _merhero is set, so the listening window can read it.
						_addMercenary();
					}
					else
					{
						// 맹 용병 정보가 없는거 확인했으니깐 초기화
						MainPlayer.Instance.GuildInformation.NotInGuild();
					}
				}
			}), null);
		}), null, null); 
	}
}
