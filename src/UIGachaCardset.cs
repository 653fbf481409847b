/*
 * Holds references to ten card GameObjects set in the inspector; it has no logic of its own.
 */
using UnityEngine;

public class UIGachaCardset : MonoBehaviour {


	public GameObject card1;
	public GameObject card2;
	public GameObject card3;
	public GameObject card4;
	
	public GameObject card5;
	public GameObject card6;
	public GameObject card7;
	public GameObject card8;
	
	public GameObject card9;
	public GameObject card10;

}
