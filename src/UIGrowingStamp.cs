/*
 * Fills up to four stamp slots from the player's growing-stamp record, and plays a grow-in or
 * grow-out animation on a slot's grandparent object when its tween button is clicked. SetUI hides
 * slots that have no record and hands itself to each filled slot as updateUI, so a slot can ask
 * the window to refresh. nowStamp remembers which button is currently expanded.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGrowingStamp : CUIWindow {

	public UIPanel panel;
	public UIButton RuluBtn;

	UIButton nowStamp;

	public List<UIStamp> StampSlot = new List<UIStamp>();
	public float anieenX = -322;

	public override void Initialize ()
	{
		SetUI ();
		if (panel != null) {
			panel.depth = this.Depth + 1;
			CUIManager.Instance.SetSoftClipSfx (panel, this);
		}
	}

	public void SetUI()
	{
		for (int i = 0, j = StampSlot.Count; i < j; ++i)
		{
			bool result = false;
			// Only indices 0 to 3 are looked up, so slot 4 and beyond are always hidden whatever
			// the record holds.
			if (i < 4 && Singleton<MainPlayer>.Instance.growingStampRecord.record.ContainsKey(i))
			{
				var stamp = Singleton<MainPlayer>.Instance.growingStampRecord.record[i];
				StampSlot[i].updateUI = SetUI;
				StampSlot[i].Init (stamp);
				// Clearing first keeps repeated SetUI calls from stacking duplicate OnTween
				// handlers.
				StampSlot[i].tweenBtn.onClick.Clear ();
				StampSlot[i].tweenBtn.onClick.Add (new EventDelegate (OnTween));
				result = true;
			}
			if (!result)
			{
				StampSlot[i].gameObject.SetActiveSafe (false);
			}
		}
	}

	void OnTween()
	{
		if (nowStamp == null) {
			var obj = UIButton.current.gameObject;
			var ani = obj.transform.parent.parent.GetComponent<Animation> ();
			StartCoroutine (ani.PlayWithOptions ("UI_growing_in"));
			nowStamp = UIButton.current;
		} else if (nowStamp == UIButton.current) {
			var obj = UIButton.current.gameObject;
			var ani = obj.transform.parent.parent.GetComponent<Animation> ();
			StartCoroutine (ani.PlayWithOptions ("UI_growing_out"));
			nowStamp = null;
		} else {
			var obj = nowStamp.gameObject;
			var ani = obj.transform.parent.parent.GetComponent<Animation> ();
			StartCoroutine (ani.PlayWithOptions ("UI_growing_out"));

			var obj2 = UIButton.current.gameObject;
			var ani2 = obj2.transform.parent.parent.GetComponent<Animation> ();
			StartCoroutine (ani2.PlayWithOptions ("UI_growing_in"));
			nowStamp = UIButton.current;
		}
	}

	public override string GetPath ()
	{
		return "UILocal/Prefabs/GrowingStamp/UIGrowingStamp";
	}

	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
