/*
 * Moves this element from the point translateMethod returns toward the fixed screen point `to` as
 * t runs from 0 to 1, with t scaled by the pause controller's time speed. Play restarts the run;
 * after t passes 1, onFinished fires and the component disables itself.
 */
using System;

public class WorldToScreenPointLerp : WorldToScreenPoint
{
	public UnityEngine.Vector2 to;
	public float t;
	public Action onFinished;

	private bool childActive;

	private void Awake()
	{
		// Stays idle until Play enables it.
		base.enabled = false;
	}
	
	public override void LateUpdate()
	{
		if(t > 1.0f)
		{
			if (onFinished != null)
				onFinished();
			
			enabled = false;
			return;
		}
		t += UnityEngine.Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
		
		UnityEngine.Vector2 to = (UnityEngine.Vector2)translateMethod(worldPoint + offset1);
		// Children are hidden while the projected point equals HUDGameUI.OutScreenPos.
		SetChildActive(HUDGameUI.OutScreenPos.x != to.x || HUDGameUI.OutScreenPos.y != to.y);
		
		if(!childActive)
			return;

		UnityEngine.Vector2 pos = UnityEngine.Vector2.Lerp(to, this.to, t);
		UnityEngine.Vector3 v = UnityEngine.Vector3.zero;
		v.x = pos.x + offset2.x;
		v.y = pos.y + offset2.y;
		v.z = offset2.z;
		transform.localPosition = v;
	}

	public void Play()
	{
		t = .0f;
		enabled = true;
	}

	void SetChildActive(bool value)
	{
		// Skips touching children when the state is unchanged.
		if(childActive == value)
			return;

		childActive = value;
		for(int i=0; i<transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(value);
	}
}
