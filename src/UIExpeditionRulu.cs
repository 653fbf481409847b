/*
 * Close button and undo both call OnClose, then the optional onClose callback; Initialize puts
 * panel p one depth above the window.
 */
using UnityEngine;

public class UIExpeditionRulu : CUIWindow {

	public UIButton closeBtn;
	public System.Action onClose;

	public UIPanel p;
	public override void Initialize ()
	{
		closeBtn.onClick.Add (new EventDelegate (() => {
			OnUndo();
		}));

		p.depth = this.Depth + 1;
	}

	public override string GetPath ()
	{
		return "UILocal/Prefabs/Expedition/UIExpedition";
	}

	public override bool OnUndo()
	{
		OnClose();
		if (onClose != null) {
			onClose();
		}
		return true;
	}

}
