/*
 * Fills one guild member row from a member dictionary: it shows the member name and binds the hero
 * icon so a click refreshes that hero's power and opens the hero detail window.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGuildAllMercenary : MonoBehaviour {
  	public UILabel _playername;
	public UIHeroIcon _heroicon;
	public UILoadCommon _load;
	public int _test;
	public bool ismy=true;
	
	public void Setting(Dictionary<string, object> dict){
		_playername.text=System.Convert.ToString(dict["MemberName"]);
		Hero tempherodata = dict["Hero"] as Hero;

		// ismy is false for the local player's own entry and true for everyone else; the click
		// handler reads it later as UIHeroData.Init's fourth argument.
		if(System.Convert.ToInt32(dict ["AccountID"])==Singleton<MainPlayer>.Instance.AccountID){
			ismy=false;
		}else{
			ismy=true;
		}
		_heroicon = _load.goUI.GetComponent<UIHeroIcon>();
		if (_heroicon != null){
			_heroicon.ClearEvent();
			_heroicon.Init (tempherodata, delegate() {
				tempherodata.RefreshPower();
                GameObject HeroInfo = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroData", true, false, false, true);
                UIHeroData _herodata = HeroInfo.GetComponent<UIHeroData>();
                _herodata.Init (tempherodata, null, false , ismy, false);					
			}, UIHeroIcon.Type.eNormal);
		}
	}
}
