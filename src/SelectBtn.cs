/*
 * Holds a button, its label and a stage ID; no logic.
 */
using UnityEngine;

public class SelectBtn : MonoBehaviour {

	public UIButton button;
	public UILabel label;
	public int StageID;
}
