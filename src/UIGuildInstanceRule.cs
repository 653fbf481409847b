/*
 * Static window showing the guild instance rules title and body text from localization; undo
 * closes it.
 */
using UnityEngine;

public class UIGuildInstanceRule : CUIWindow {

	public UILabel _main_Text;
	public UILabel _title;
	
	public override void Initialize ()
	{
		_main_Text.text = Localization.Get("UI20761");
		_title.text = Localization.Get("UI20762");
	}
	public override string GetPath ()
	{
		return "UILocal/Prefabs/Guild/UIGuildInstanceRule";
	}
	public override bool OnUndo ()
	{
		OnClose ();
		return true;
	}
}
