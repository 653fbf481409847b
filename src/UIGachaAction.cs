/*
 * Holds an inspector-set Animation and effect object; it has no behavior.
 */
using UnityEngine;

public class UIGachaAction : MonoBehaviour {

	public Animation cryaction;
	public GameObject sfx;
}
