/*
 * Inspector references for a reward row's labels, sprites and item grid; no logic.
 */
using UnityEngine;

public class RaidsRewardCtrl : MonoBehaviour {

	public UILabel levelCount;
	public UIWidget wigdet;
	public UILabel getExp;
	public UILabel getMoney;
	public UISprite background;
	public UISprite clearSprite;
	public UIGrid itemgrid;
}
