/*
 * Shows one mercenary hero entry: Setting fills the hero icon, name and coin price and toggles the
 * in-use and limit markers, and a click on the icon runs HeroClick, which checks the player's
 * coins and then calls the owner's _getCost and _choice callbacks.
 */
using UnityEngine;

public class UITeamMercenary:MonoBehaviour{
	public UILoadCommon _load;
	UIHeroIcon _icon;
	public GameObject _use;
	public GameObject _select;
	public GameObject _limit;
	public UILabel _name;
	public UILabel _coin;
	public UILabel _use_text;
	public UILabel _limit_text;
	
	public System.Action _choice;
	public System.Action _getCost;
	
	public int _thisaccount;
	public int _thishero;
	public bool _open;
	public Hero _herodata;
	public string _accountName;
	public uint cost = 0;
	public void Setting(Hero h, string c, string n, int use, int accountid, string level, bool limit, int type, bool aram)
	{
		_herodata = h;
		_accountName = n;
		// c is shown as the coin text and parsed into cost, so a non-numeric or negative string
		// throws here.
		cost = System.Convert.ToUInt32(c);
		_use_text.text = Localization.Get("UI20112");
		_limit_text.text = Localization.Get("UI20113");
		h.m_iLevel = int.Parse(level);
		if(_icon == null){
			_icon = _load.goUI.GetComponent<UIHeroIcon>();
		}
		_thisaccount = accountid;
		_thishero =  h.m_iHeroID;
		_icon.ClearEvent();
		_icon.Init(h, ()=>{ HeroClick(Singleton<CUIManager>.Instance.LastWindow());}, UIHeroIcon.Type.eNormal);
		_icon.SetMercenary(true);
		_name.text = n;
		_coin.text = c;
		
		// The in-use marker shows only when use is 1, type is 0 and limit is false.
		if(use == 1 && type == 0){
			_use.SetActiveSafe(true);
			if(limit){
				_use.SetActiveSafe(false);
			}
		}else{
			_use.SetActiveSafe(false);
		}
		
		_icon.SetType(UIHeroIcon.Type.eNormal);
		_select.SetActiveSafe(false);
		_limit.SetActiveSafe(limit);
	}
	public void HeroClick(CUIWindow window){
		if(Singleton<MainPlayer>.Instance.Coin<cost){
			Singleton<CUIManager>.Instance.ShowNoCoinDialog(window);
			return;
		}
		// _open is cleared before _choice runs, so the icon takes the selected look only if
		// _choice sets _open back to true.
		_getCost();
		_open = false;
		_choice();
		if(_open){
			_icon.SetType(UIHeroIcon.Type.eSelect);
		}
	}
	
	public void CancelSelect(){
		_icon.SetType(UIHeroIcon.Type.eNormal);
	}
	
	public void SetSelectText(string text)
	{
		if(_icon != null){
			_icon.SetSelectText(text);
		}
	}
}
