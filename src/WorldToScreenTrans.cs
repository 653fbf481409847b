using UnityEngine;
/// <summary>
/// World to screen trans.
/// </summary>
public class WorldToScreenTrans : WorldToScreenPoint {
	public Transform trans;
	
	public override void LateUpdate ()
	{
		// Copied before the base projection each frame so the marker follows trans.
		worldPoint = trans.position;
 		base.LateUpdate ();
	}
}
