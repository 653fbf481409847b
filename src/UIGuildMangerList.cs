/*
 * Fills one row of a guild member list with name, level, hero icon, a points or count line,
 * last-online text and a localized state label, and wires the row's main button to the setmember
 * callback. On the local player's own row, the name, level and icon come from MainPlayer instead
 * of the arguments. Setting can be called again on a reused row, because it clears earlier click
 * listeners before adding its own.
 */
using UnityEngine;
using System;

public class UIGuildMangerList : MonoBehaviour {

	public UIButton _main_Btn;  
	public UILabel _name;
	public UILabel _level;
	public UILabel _state;
	public UILabel _yesterday_Active;
	public UILabel _last_Online;
	public UITexture _icon;
	public UISprite _rank;
	
	private string resoursepath = "Texture/Icon/";
	public System.Action setmember;
	public int _number = new int();
	
	public void Setting(string name, int level, string icon, int accountid, int state, int i, string active, DateTime t, int buttontype, int count)
	{
		// A span of one day or more shows whole days. Anything shorter shows t's clock time. For
		// example, t 30 hours ago gives Days = 1, so "%t" becomes "1", and t 5 hours ago at 09:05
		// gives "09:05".
		var time = DateTime.Now - t;
		string TimeShow = string.Empty;
		
		if(time.Days >= 1)
		{
			TimeShow = Localization.Get("UI20221").Replace("%t", time.Days.ToString());
		}
		else
		{
			// Formats t itself, not the elapsed span, with hour and minute padded to two digits.
			string ttime = string.Format("{0:D2}:{01:D2}", t.Hour, t.Minute);
			TimeShow = Localization.Get("UI20681").Replace("%time", ttime);
		}
		
		_last_Online.text = TimeShow;
		
		if(accountid == MainPlayer.Instance.AccountID)
		{
			this._name.text = MainPlayer.Instance.Username;
			this._level.text = Convert.ToString(MainPlayer.Instance.Level);
			
			// The own row ignores the icon argument. It maps MainPlayer's hero id to an icon name
			// and loads it from Resources under Texture/Icon/.
			icon = CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(MainPlayer.Instance.IconHero));
			_icon.mainTexture = Resources.Load(resoursepath+icon) as Texture;	
		}
		else
		{            
 			this._name.text = name;
			this._level.text = Convert.ToString(level);
			
			// The icon argument must be a numeric hero id string, or Convert.ToInt32 throws.
			icon = CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(icon));
			_icon.mainTexture = Resources.Load(resoursepath+icon) as Texture;			
		}
		
		_number = i;
		
        // A buttontype of 4 or less shows the active points text, and a higher one shows count.
        if (buttontype <= 4)
        {
            _yesterday_Active.text = Localization.Get("UI20680").Replace("%point", active);
        }
        else
        { 
            _yesterday_Active.text = Localization.Get("UI20791").Replace("%number", Convert.ToString(count));
        }
            
		
		// The own row's button is always disabled; other rows enable it only when state is
		// nonzero.
		if(accountid == MainPlayer.Instance.AccountID)
		{
			_main_Btn.enabled = false;
		}
		else
		{
			// 공회历史记录disable执行
			if(state == 0)
			{
				this._main_Btn.enabled = false;
			}
			else
			{
				this._main_Btn.enabled = true;
			}
		}
		
		// A state outside 0 to 2 leaves the label text from an earlier Setting call unchanged.
		if(state == 0)
		{
			this._state.text = Localization.Get("UI20631");
		}
		else if(state == 1)
		{
			this._state.text = Localization.Get("UI20632");
		}
		else if(state == 2)
		{	
			this._state.text = Localization.Get("UI20633");
		}
		
		// 이벤트 등록
		_main_Btn.onClick.Clear();
		
		// The lambda reads setmember when clicked, so a callback assigned after Setting is still
		// the one invoked.
		_main_Btn.onClick.Add(new EventDelegate(()=>{
			setmember();	
		}));
	}
}
