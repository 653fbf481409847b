/*
 * Inspector references for a scroll parent and two buttons; no logic.
 */
using UnityEngine;

public class RaidsExAdd : MonoBehaviour {
	public GameObject Scrollprent;
	public UIButton AgainBtn;
	public UIButton OKBtn;
}
