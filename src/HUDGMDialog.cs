/*
 * Empty MonoBehaviour with an explicit constructor that does nothing.
 */
using UnityEngine;

public class HUDGMDialog : MonoBehaviour {

	public HUDGMDialog()
	{
		
	}
}
