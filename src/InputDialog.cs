/*
 * Provides a text-input dialog whose OK and Cancel buttons both only close it, while OnUndo
 * returns true without closing.
 */
using UnityEngine;

public class InputDialog : CUIWindow
{
	public UIButton CancelBtn;
	public UIButton OKBtn;

	public UILabel Tietle;
    public UILabel OKText;
	public UILabel CancelText;
    public UIInput InputText;

    public override void  Initialize()
	{
		CancelBtn.onClick.Add( new EventDelegate( OnClose ) );
		OKBtn.onClick.Add( new EventDelegate( OnClose ) );
	}
	
	public override string GetPath ()
	{
		return "UILocal/Prefabs/InputDialog";
	}
	
	public override bool OnUndo ()
	{
		return true;
	}
}
