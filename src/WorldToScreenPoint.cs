/*
 * Each late update, places this transform at translateMethod(worldPoint + offset1) plus offset2.
 * OnEnable does this immediately only once a delegate is set.
 */
using UnityEngine;

public class WorldToScreenPoint : MonoBehaviour 
{
	public delegate Vector3 Del(Vector3 v);
	public Vector3 worldPoint;
	public Vector3 offset1;
	public Vector3 offset2;

	public Del translateMethod;

	public virtual void LateUpdate() 
	{
		this.transform.localPosition = translateMethod.Invoke(this.worldPoint + offset1) + offset2;
	}

	void OnEnable ()
	{
		if (this.translateMethod == null)
			return;
		this.LateUpdate ();
	}
}
