/*
 * Fills one guild member row with level, name, head icon and a localized label for state. The
 * button shows only for other members whose level is not below the player's, and a click invokes
 * respect. On the player's own row, MainPlayer data replaces the passed level, name and icon.
 */
using UnityEngine;
using System;

public class UIGuildMember : MonoBehaviour {

	public UIButton _god_Btn;
	public UILabel Level;
	public UILabel Name;
	public UILabel Power;
	public UILabel God_Btn_Label;
	
	public HeadIcon _headicon;

	private string resoursepath = "Texture/Icon/";
	public System.Action respect;
	public System.Action manager_option;
	
	/// <summary>
	/// Keeps the row's account id for reading after Setting.
	/// </summary>
	public int _accountid = new int();
	
	public void Settings(int id, string lv, string name, string icon, int state)
	{
		this._accountid = id;
		
		if(id == MainPlayer.Instance.AccountID)
		{
			this.Level.text = Convert.ToString(MainPlayer.Instance.Level);
			this.Name.text = MainPlayer.Instance.Username;
			
			
			icon = CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(MainPlayer.Instance.IconHero));
            _headicon.Init(icon);
		}
		else
		{ 
			// icon must parse as an integer hero id before it is mapped to an icon name.
			icon = CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(icon));
            _headicon.Init(icon);
			
			this.Level.text = lv;
			this.Name.text = name;
		}
		
		// 로컬라이징 
		if(state == 0)
		{
			this.Power.text = Localization.Get("UI20631");
		}
		else if(state == 1)
		{
			this.Power.text = Localization.Get("UI20632");
		}
		else if(state == 2)
		{	
			this.Power.text = Localization.Get("UI20633");
		}
		
		if(id == MainPlayer.Instance.AccountID)
		{
			_god_Btn.gameObject.SetActiveSafe(false);
		}
		else
		{ 
			// lv must be an integer string. For example, a target at level 30 with the player at
			// 35 hides the button, and 35 against 35 shows it.
			var target_level = Convert.ToInt32(lv);
			var my_level = Convert.ToInt32(MainPlayer.Instance.Level);
			
			if(target_level < my_level)
			{
				_god_Btn.gameObject.SetActiveSafe(false);
			}
			else
			{
				God_Btn_Label.text = Localization.Get("UI20609");
				_god_Btn.gameObject.SetActiveSafe(true);
			}
		}
		
		// 이벤트 등록
		_god_Btn.onClick.Clear();
		_god_Btn.onClick.Add(new EventDelegate(()=>{
			respect();	
		}));
	}
}
